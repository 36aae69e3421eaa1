using System;

namespace Syromex.iTunes
{
    /// <summary>
    /// Album class
    /// </summary>
    public class Album:IItem
    {
        NodeContainer data;
        Endian endian;
        /// <summary>
        /// Properties
        /// </summary>
        private PropertyCollection properties;

        /// <summary>
        /// Load a album from node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="endian"></param>
        /// <param name="headLength"></param>
        internal Album(INode node,Endian endian, int headLength)
        {
            // Set first, because every header accessor reads it.
            this.endian = endian;
            // The node must be an "haim" container.
            data = iTunesLibrary.ConvertNodeContainer(node, "haim");
            properties = new PropertyCollection(data, endian);
        }

        /// <summary>
        /// 由iTunes Library 自动创建
        /// </summary>
        /// <param name="id"></param>
        /// <param name="persistentId"></param>
        /// <param name="trackPid"></param>
        /// <param name="name">Album name</param>
        /// <param name="endian">Endian</param>
        /// <param name="artist">artist name(Same as album artist ,future it is usefull?)</param>
        /// <param name="artist2">Also artist name(future it is usefull?)</param>
        /// <param name="feedUrl">RSS URL(if this album is a subscription play list)</param>
        /// <param name="headLength">Head Data length</param>
        internal Album(int id, ulong persistentId,ulong trackPid, String name, Endian endian,
            String artist, String artist2, String feedUrl, int headLength)
        {
            this.endian = endian;
            // The header starts zeroed, so Kind, Rating and Type read as 0 until set; a Kind of 0
            // reads as Unknown.
            byte[] buffer = new byte[headLength];
            data = new NodeContainer("haim", buffer);
            // The collection must exist before Name, Artist, Artist2 and FeedURL are set below.
            this.properties = new PropertyCollection(data, endian);
           
            this.Id = id;
            this.Name = name;
            this.PId = persistentId;
            this.TrackPid = trackPid;
            this.Artist = artist;
            this.Artist2 = artist2;
            this.FeedURL = feedUrl;
        }

        /// <summary>
        /// Child node counts
        /// </summary>
        public int ChildCount
        {
            get
            {
                return EndianAwareBinaryReader.ReadInt32(this.data.Header, 0, endian);
            }
            private set
            {
                EndianAwareBinaryWriter.WriteInt(this.data.Header, 0, value, endian);
            }
        }

        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 4, endian); }
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 4, value, endian); }
        }

        /// <summary>
        /// The PID with hex format as iTunes shows
        /// </summary>
        public String PersistentID
        {
            get { return PId.ToString("X"); }
        }

        /// <summary>
        /// Persistent id(as field ID)
        /// </summary>
        public ulong PId
        {
            get { return EndianAwareBinaryReader.ReadUInt64(this.data.Header, 8, endian); }
            private set { EndianAwareBinaryWriter.Write(this.data.Header, 8, (ulong)value, endian); }
        }

        /// <summary>
        /// Album Kind
        /// </summary>
        public AlbumKind Kind
        {
            get
            {
                // Only 0x02, 0x03 and 0x06 are recognised; every other byte reads as Unknown.
                byte n = data.Header[16];
                switch (n)
                {
                    case 0x02: return AlbumKind.Normal;
                    case 0x03: return AlbumKind.PodcastSubscription;
                    case 0x06: return AlbumKind.iTunesUSubscription;
                    default: return AlbumKind.Unknown;
                }
            }
            set
            {
                // Stores the enum's numeric value as-is, so only values that match the codes above
                // read back as the same kind.
                data.Header[16] = (byte)value;
            }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        public byte Unknown0x1F
        {
            get
            {
                return data.Header[17];
            }
            set
            {
                data.Header[17] = value;
            }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        public Int16 Unknown0x20
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 18, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 18, value, endian); }
        }

        /// <summary>
        /// A <see cref="Track"/> belong to this album
        /// </summary>
        public ulong TrackPid
        {
            // The 64-bit pid takes bytes 20 to 27, the same width as a track's Pid.
            get { return EndianAwareBinaryReader.ReadUInt64(this.data.Header, 20, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 20, value, endian); }
        }

        /// <summary>
        /// Rating
        /// </summary>
        public byte Rating
        {
            get
            {
                // Rating and Type are single raw bytes at 28 and 29.
                return data.Header[28];
            }
            set
            {
                data.Header[28] = value;
            }
        }

        /// <summary>
        /// Type
        /// </summary>
        public byte Type
        {
            get
            {
                return data.Header[29];
            }
            set
            {
                data.Header[29] = value;
            }
        }

        /// <summary>
        /// Album name
        /// </summary>
        public string Name
        {
            get
            {
                // Album nodes store their name under HohmKind.AlbumName, not the track Album kind.
                return properties.GetStringValue(HohmKind.AlbumName);
            }
            set
            {
                properties.SafeSetStringValue(HohmKind.AlbumName, value);
            }
        }

        /// <summary>
        /// Album arist
        /// </summary>
        public string Artist
        {
            get
            {
                return properties.GetStringValue(HohmKind.AlbumNodeArtist);
            }
            set
            {
                // A track's AlbumId setter copies this value into the track's AlbumArtist.
                properties.SafeSetStringValue(HohmKind.AlbumNodeArtist, value);
            }
        }

        /// <summary>
        /// Album arist2
        /// </summary>
        public string Artist2
        {
            get
            {
                return properties.GetStringValue(HohmKind.AlbumNodeArtist2);
            }
            set
            {
                // A track's AlbumId setter copies this value into the track's Artist.
                properties.SafeSetStringValue(HohmKind.AlbumNodeArtist2, value);
            }
        }

        /// <summary>
        /// RSS/Atom Feed URL
        /// </summary>
        public String FeedURL
        {
            get
            {
                return properties.GetStringValue(HohmKind.AlbumFeedURL);
            }
            set
            {
                properties.SafeSetStringValue(HohmKind.AlbumFeedURL, value);
            }
        }

        /// <summary>
        /// Album node data
        /// </summary>
        public INode Data
        {
            get { return data; }
        }

        /// <summary>
        /// Hohm container
        /// </summary>
        public PropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
