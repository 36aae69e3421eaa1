using System;

namespace Syromex.iTunes
{
    /// <summary>
    /// Artist item
    /// </summary>
    public class Artist : IItem
    {
        NodeContainer data;
        PropertyCollection properties;
        Endian endian;

        /// <summary>
        /// Load a artist
        /// </summary>
        /// <param name="node">source item</param>
        /// <param name="endian">Endian</param>
        /// <param name="headlength">Head length</param>
        public Artist(INode node, Endian endian, int headlength)
        {
            // Set first, because every header accessor reads it.
            this.endian = endian;
            // The node must be an "hiim" container.
            data = iTunesLibrary.ConvertNodeContainer(node, "hiim");
            properties = new PropertyCollection(data, endian);
        }

        /// <summary>
        /// 由iTunes Library 自动创建
        /// </summary>
        /// <param name="id"></param>
        /// <param name="persistentId"></param>
        /// <param name="name">Artist name</param>
        /// <param name="endian">Data endian</param>
        /// <param name="headlength">Head Data length</param>
        internal Artist(int id, ulong persistentId, String name, Endian endian,int headlength)
        {
            this.endian = endian;
            // The header starts zeroed; only id, persistent id and type are filled in below.
            byte[] buffer = new byte[headlength];
            data = new NodeContainer("hiim", buffer);
            properties = new PropertyCollection(data, endian);
            this.Id = id;
            this.PId = persistentId;
            this.Name = name;
            // 0x02 marks a plain artist entry.
            this.Type = 0x02;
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
        /// Artist id
        /// </summary>
        public int Id
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 4, endian); }
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 4, value, endian); }
        }

        /// <summary>
        /// Persistent id(as a field id)
        /// </summary>
        public ulong PId
        {
            // The 64-bit persistent id takes bytes 8 to 15, right after the 32-bit id.
            get { return EndianAwareBinaryReader.ReadUInt64(this.data.Header, 8, endian); }
            private set { EndianAwareBinaryWriter.Write(this.data.Header, 8, (ulong)value, endian); }
        }

        /// <summary>
        /// The PID with hex format as iTunes shows
        /// </summary>
        public String PersistentID
        {
            get { return PId.ToString("X"); }
        }

        /// <summary>
        /// Artist type
        /// 0x02 is Artist,0x04 is Album  by singed or not
        /// signed 0x03  0x05
        /// </summary>
        public byte Type
        {
            get
            {
                // A single raw byte at offset 16.
                return data.Header[16];
            }
            private set
            {
                data.Header[16] = value;
            }
        }

        /// <summary>
        /// Artist name(If this artist id based on a album then this is album name)
        /// </summary>
        public string Name
        {
            get
            {
                // Stored under HohmKind.ArtisName, the key used for artist nodes.
                return properties.GetStringValue(HohmKind.ArtisName);
            }
            set
            {
                properties.SafeSetStringValue(HohmKind.ArtisName, value);
            }
        }

        /// <summary>
        /// Artist internal data
        /// </summary>
        public INode Data
        {
            get { return data; }
        }

        /// <summary>
        /// A properties
        /// </summary>
        public PropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
