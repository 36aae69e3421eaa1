using System;
using System.Collections;
using System.IO;
using System.Text;
using Syromex.iTunes;

namespace Syromex.iTunes
{

    /// <summary>
    /// Track in iTunes Media Library
    /// </summary>
    public class Track : IItem
    {

        /// <summary>
        /// Target iTunes media node
        /// </summary>
        NodeContainer data;

        /// <summary>
        /// HOHM nodes manager
        /// </summary>
        private PropertyCollection properties;

        /// <summary>
        /// The owner <see cref="iTunesLibrary"/> object
        /// </summary>
        internal iTunesLibrary owner;

        /// <summary>
        /// Initial or a new Track object from existing node
        /// </summary>
        /// <param name="node">Target node</param>
        /// <param name="endian">Endian</param>
        /// <param name="headLength">Head length</param>
        internal Track(INode node, Endian endian, int headLength)
            : this(endian)
        {
            // The node must be an "htim" container; the header is then read and written in place
            // through this object.
            data = iTunesLibrary.ConvertNodeContainer(node, "htim");
            // Properties must exist before the loop below, because its message reads Id and Name.
            properties = new PropertyCollection(data, endian);
            // Every child must be a hohm node; the first one that is not is reported with this
            // track's Id and Name.
            foreach (INode i in data.Children)
            {
                NodeHelper.AssetHohmType(
                    string.Format("Media Id:{0} Name:{1} `s Child",
                    this.Id, this.Name), i, endian);
            }
        }

        /// <summary>
        /// Current codes endian.
        /// </summary>
        private Endian endian = Endian.Big;

        /// <summary>
        /// Initial a private Track object
        /// </summary>
        /// <param name="endian">Endian</param>
        private Track(Endian endian)
        {
            // Runs first in every chained constructor, so all header accessors below use the
            // caller's byte order.
            this.endian = endian;
        }

        /// <summary>
        /// New track for a podcast item.
        /// </summary>
        /// <param name="id">Track ID</param>
        /// <param name="pid">Track persistent song ID</param>
        /// <param name="name">Track name</param>
        /// <param name="endian">Codes endian</param>
        /// <param name="podcastURL">Podcast feed URL</param>
        /// <param name="location">Track location</param>
        /// <param name="mediaKind">Media kind</param>
        /// <param name="headLength">Track head data length</param>
        internal Track(int id, UInt64 pid, String name, Endian endian, String podcastURL,
            String location, int mediaKind, int headLength)
            : this(endian)
        {
            // The header starts zeroed at the requested length, so every field not set below reads
            // as zero.
            byte[] buffer = new byte[headLength];
            data = new NodeContainer("htim", buffer);
            // The collection must exist before Name and SetProperty are used below.
            properties = new PropertyCollection(data, endian);
            // The header must already be headLength bytes long, or these fixed-offset writes fall
            // outside it.
            this.Id = id;
            this.Pid = pid;
            this.MediaKind = mediaKind;
            this.Name = name;
            SetProperty(TrackPropertyKind.FeedURL, podcastURL);
            SetProperty(TrackPropertyKind.Location, location);
            // A track made here is always marked visible.
            this.Visible = true;
        }

        /// <summary>
        /// New track with a file.
        /// Please create it through the <see cref="iTunesLibrary"/>,
        /// this will add to collection and get a id for this track.
        /// </summary>
        /// <param name="id">Track ID</param>
        /// <param name="pid">Track persistent song ID</param>
        /// <param name="name">Track name</param>
        /// <param name="endian">Codes endian</param>
        /// <param name="path">Absolute track path of the local file</param>
        /// <param name="size">File size(byte)</param>
        /// <param name="totalTime">Duration of the track in ms</param>
        /// <param name="bitRate">Bit rate</param>
        /// <param name="sampleRate">Sample rate(Hz)</param>
        /// <param name="year">Track year</param>
        /// <param name="mediaKind">Media kind</param>
        /// <param name="headLength">Track head data length</param>
        internal Track(int id, UInt64 pid, String name, Endian endian, String path,
            int size, int totalTime, Int16 bitRate, int sampleRate, short year, int mediaKind, int headLength)
            : this(endian)
        {
            // The header starts zeroed, so unknown fields and counters not set below stay zero.
            byte[] buffer = new byte[headLength];
            data = new NodeContainer("htim", buffer);
            properties = new PropertyCollection(data, endian);
            this.Id = id;
            this.MediaKind = mediaKind;
            this.Pid = pid;
            this.Name = name;
            // Sets both the Path and the Location properties; a null or empty path sets neither.
            this.Path = path;
            // Both dates get the same moment of creation, in local time.
            this.DateModified = DateTime.Now;
            this.DateAdded = DateTime.Now;
            this.Size = size;
            this.TotalTime = totalTime;
            this.Bitrate = bitRate;
            this.SampleRate = sampleRate;
            this.Year = year;
            this.Visible = true;

            // The file type is the upper-cased extension plus a trailing space, so "song.mp3"
            // gives "MP3 ", four ASCII bytes for the Fucc field.
            string extName = System.IO.Path.GetExtension(path).TrimStart('.').ToUpper() + " ";
            this.Fucc = extName;
        }

        #region Write Header Data

        /// <summary>
        /// Write data to track header
        /// </summary>
        /// <param name="srcOffset">Write header data offset</param>
        /// <param name="buffer">Target</param>
        /// <param name="offset">Buffer offset</param>
        /// <param name="length">Actually length</param>
        [Obsolete()]
        public void WriteHeaderData(int srcOffset, byte[] buffer, int offset, int length)
        {
            // The stream wraps the existing header array, so writes land in it directly and cannot
            // grow it; writing past its end fails.
            MemoryStream ms = new MemoryStream(this.data.Header, 0, this.data.Header.Length, true, true);
            try
            {
                // srcOffset is a byte position inside the header, not inside the source buffer.
                ms.Position = srcOffset;
                ms.Write(buffer, offset, length);
                this.data.Header = ms.GetBuffer();
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }

        /// <summary>
        /// Read data from track header
        /// </summary>
        /// <param name="srcOffset">Start offset to read</param>
        /// <param name="buffer">Target</param>
        /// <param name="offset">Buffer array index</param>
        /// <param name="length">Actually length</param>
        [Obsolete()]
        public void ReadHeaderData(int srcOffset, byte[] buffer, int offset, int length)
        {
            // The stream only reads the header; the header array itself is never changed here.
            MemoryStream ms = new MemoryStream(this.data.Header);
            try
            {
                ms.Position = srcOffset;
                // Near the header's end fewer than length bytes can be copied, and the count read
                // is not returned.
                ms.Read(buffer, offset, length);
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Get a track property
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public String GetProperty(TrackPropertyKind kind)
        {
            // All text properties go through Convert, so a kind with no mapping throws
            // NotSupportedException.
            return properties.GetStringValue(Convert(kind));
        }

        /// <summary>
        /// Try to get the property if exists
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetPropertys(TrackPropertyKind kind, out string value)
        {
            // Returns false instead of throwing when the property is absent; an unmapped kind
            // still throws.
            return properties.TryGetStringValue(Convert(kind), out value);
        }

        /// <summary>
        /// Set a track property
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="value"></param>
        public void SetProperty(TrackPropertyKind kind, String value)
        {
            // The value is written through SafeSetStringValue of the property collection.
            properties.SafeSetStringValue(Convert(kind), value);
        }

        /// <summary>
        /// Remove a track property
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public bool RemoveProperty(TrackPropertyKind kind)
        {
            // Returns the collection's result for removing the mapped hohm kind.
            return properties.Remove(Convert(kind));
        }

        /// <summary>
        /// Gets a IEnumerator object for all properties.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/>
        /// for all datas in this track</returns>
        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        /// <summary>
        /// Convert <see cref="TrackPropertyKind"/> to <see cref="HohmKind"/>
        /// </summary>
        /// <param name="kind">Track property kind</param>
        /// <returns>Hohm kind</returns>
        /// <exception cref="NotSupportedException"></exception>
        private HohmKind Convert(TrackPropertyKind kind)
        {
            // Most names match one to one; Show maps to Series and EpisodeId to Episode.
            switch (kind)
            {
                case TrackPropertyKind.Name:
                    return HohmKind.MediaTitle;
                case TrackPropertyKind.Album:
                    return HohmKind.Album;
                case TrackPropertyKind.Artist:
                    return HohmKind.Artist;
                case TrackPropertyKind.Genre:
                    return HohmKind.Genre;
                case TrackPropertyKind.Kind:
                    return HohmKind.Kind;
                case TrackPropertyKind.Comments:
                    return HohmKind.Comments;
                case TrackPropertyKind.Category:
                    return HohmKind.Category;
                case TrackPropertyKind.Location:
                    return HohmKind.Location;
                case TrackPropertyKind.Composer:
                    return HohmKind.Composer;
                case TrackPropertyKind.Path:
                    return HohmKind.Path;
                case TrackPropertyKind.Grouping:
                    return HohmKind.Grouping;
                case TrackPropertyKind.Description:
                    return HohmKind.Description;
                case TrackPropertyKind.DownloadURL:
                    return HohmKind.DownloadURL;
                case TrackPropertyKind.iTunesSummary:
                    return HohmKind.iTunesSummary;
                case TrackPropertyKind.iTunesPodcastKeywords:
                    return HohmKind.iTunesPodcastKeywords;
                case TrackPropertyKind.Show:
                    return HohmKind.Series;
                case TrackPropertyKind.EpisodeId:
                    return HohmKind.Episode;
                case TrackPropertyKind.AlbumArtist:
                    return HohmKind.AlbumArtist;
                case TrackPropertyKind.ContentRating:
                    return HohmKind.ContentRating;
                case TrackPropertyKind.AssetInfo:
                    return HohmKind.AssetInfo;
                case TrackPropertyKind.SortName:
                    return HohmKind.SortName;
                case TrackPropertyKind.SortAlbum:
                    return HohmKind.SortAlbum;
                case TrackPropertyKind.SortArtist:
                    return HohmKind.SortArtist;
                case TrackPropertyKind.SortAlbumArtist:
                    return HohmKind.SortAlbumArtist;
                case TrackPropertyKind.Copyright:
                    return HohmKind.Copyright;
                case TrackPropertyKind.VersionName:
                    return HohmKind.VersionName;
                case TrackPropertyKind.PackageName:
                    return HohmKind.PackageName;
                case TrackPropertyKind.SortComposer:
                    return HohmKind.SortComposer;
                case TrackPropertyKind.SortSeries:
                    return HohmKind.SortSeries;
                case TrackPropertyKind.FeedURL:
                    return HohmKind.FeedURL;
                case TrackPropertyKind.Flavor:
                    return HohmKind.Flavor;
                case TrackPropertyKind.CloudArtworkToken:
                    return HohmKind.CloudArtworkToken;
                case TrackPropertyKind.ReDownloadParams:
                    return HohmKind.ReDownloadParams;
                case TrackPropertyKind.Acount:
                    return HohmKind.Acount;
                case TrackPropertyKind.AlbumFeedURL:
                    return HohmKind.AlbumFeedURL;
                case TrackPropertyKind.PodcastUnknown1:
                    return HohmKind.PodcastUnknown1;
                // Any kind not listed here, including one added to the enum later, throws.
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion

        #region Public static methods

        /// <summary>
        /// Build iTunes media URL
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>A fine <see cref="Uri"/> string</returns>
        public static String BuildLocation(String path)
        {
            string fmt1, fmt2;
            string tag1 = "/";
            fmt2 = "file://localhost";
            // Trim is used only for this test; the path is appended as given, leading spaces
            // included.
            if (path.Trim().StartsWith(tag1))
                fmt1 = fmt2 + path;
            else
                fmt1 = fmt2 + tag1 + path;
            // A path that cannot form an absolute URI throws UriFormatException here.
            Uri uri = new Uri(fmt1, UriKind.Absolute);
            // AbsoluteUri returns the escaped form, so spaces and similar characters are
            // percent-encoded.
            return uri.AbsoluteUri;
        }

        #endregion

        #region Track Information

        #region Fixed Head Data

        /// <summary>
        /// Child node counts
        /// </summary>
        public int ChildCount
        {
            get
            {
                // The header opens with the child count, stored as a 32-bit value in the library's
                // byte order.
                return EndianAwareBinaryReader.ReadInt32(this.data.Header, 0, endian);
            }
            private set
            {
                EndianAwareBinaryWriter.WriteInt(this.data.Header, 0, value, endian);
            }
        }

        /// <summary>
        /// Track fixed ID
        /// </summary>
        public int Id
        {
            // The 32-bit id sits at bytes 4 to 7.
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 4, endian); }
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 4, value, endian); }
        }

        /// <summary>
        /// Is visible in list
        /// </summary>
        public bool Visible
        {
            // Any positive value counts as visible; zero and negative values do not.
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 8, endian) > 0; }
            // Writes exactly 1 or 0.
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 8, value ? 1 : 0, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x18
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 12, endian); }
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 12, value, endian); }
        }

        /// <summary>
        /// File type on Mac OS
        /// </summary>
        public String MacOSFileType
        {
            // Read-only: four raw ASCII bytes at offset 16, with no byte-order handling.
            get { return Encoding.ASCII.GetString(data.Header, 16, 4); }
        }

        /// <summary>
        /// Last modified DateTime of this media
        /// </summary>
        public DateTime DateModified
        {
            // Stored as local time through the helper; PurchasedDate and ReleaseDate below use the
            // UTC helpers instead.
            get { return LibraryHelper.ReadDateTimeAsLocal(data.Header, 20, endian); }
            set { LibraryHelper.WriteDateTimeAsLocal(data.Header, 20, value, endian); }
        }

        /// <summary>
        /// Track file size(single byte)
        /// </summary>
        public int Size
        {
            // A 32-bit signed field, so sizes above int.MaxValue bytes cannot be stored.
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 24, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 24, value, endian); }
        }

        /// <summary>
        /// Track duration time count by ms
        /// </summary>
        public int TotalTime
        {
            // Duration in milliseconds; 3 minutes is 180000.
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 28, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 28, value, endian); }
        }

        /// <summary>
        /// Track number
        /// </summary>
        public int TrackNumber
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 32, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 32, value, endian); }
        }

        /// <summary>
        /// Track total count in album
        /// </summary>
        public int TrackCount
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 36, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 36, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal Int16 Unknown0x34
        {
            // Offsets 40, 42, 44 and 46 hold four consecutive 16-bit fields.
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 40, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 40, value, endian); }
        }

        /// <summary>
        /// Track release year
        /// </summary>
        public Int16 Year
        {
            // Only 16 bits, so the year must fit in Int16.
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 42, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 42, value, endian); }
        }

        /// <summary>
        /// Bit rate
        /// </summary>
        public Int16 Bitrate
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 44, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 44, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal Int16 Unknown0x3A
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 46, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 46, value, endian); }
        }

        /// <summary>
        /// Sample rate
        /// </summary>
        public int SampleRate
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 48, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 48, value, endian); }
        }

        /// <summary>
        /// Volume level(default:0)
        /// </summary>
        public int Volume
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 52, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 52, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x44
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 56, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 56, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x48
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 60, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 60, value, endian); }
        }

        /// <summary>
        /// Play count of user
        /// </summary>
        public int PlayCountUser
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 64, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 64, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal Int16 Unknown0x50
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 68, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 68, value, endian); }
        }

        /// <summary>
        /// Is a Compilation
        /// </summary>
        public bool IsCompilation
        {
            // Any non-zero 16-bit value reads as true.
            get { return EndianAwareBinaryReader.ReadUInt16(this.data.Header, 70, endian) > 0; }
            // Writes exactly 1 or 0 as an unsigned 16-bit value.
            set { EndianAwareBinaryWriter.Write(this.data.Header, 70, (UInt16)(value ? 1 : 0), endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x54
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 72, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 72, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x58
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 76, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 76, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x5C
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 80, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 80, value, endian); }
        }

        /// <summary>
        /// Play count.
        /// </summary>
        public int PlayCountRecent
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 84, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 84, value, endian); }
        }

        /// <summary>
        /// Last play time
        /// </summary>
        public DateTime LastPlayDate
        {
            // Local-time date, read and written with the same helper as DateModified.
            get { return LibraryHelper.ReadDateTimeAsLocal(data.Header, 88, endian); }
            set { LibraryHelper.WriteDateTimeAsLocal(data.Header, 88, value, endian); }
        }

        /// <summary>
        /// Disc number
        /// </summary>
        public Int16 DiscNumber
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 92, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 92, value, endian); }
        }

        /// <summary>
        /// Disc count
        /// </summary>
        public Int16 DiscCount
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 94, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 94, value, endian); }
        }

        /// <summary>
        /// Rate level
        /// </summary>
        public byte Rating
        {
            // One raw byte with no byte-order handling.
            get { return data.Header[96]; }
            set { data.Header[96] = value; }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal byte Unknown0x6D
        {
            get { return data.Header[97]; }
            set { data.Header[97] = value; }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal Int16 Unknown0x6E
        {
            get { return EndianAwareBinaryReader.ReadInt16(this.data.Header, 98, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 98, value, endian); }
        }


        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x70
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 100, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 100, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x74
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 104, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 104, value, endian); }
        }

        /// <summary>
        /// Date this media added(import) into this <see cref="iTunesLibrary"/>
        /// </summary>
        public DateTime DateAdded
        {
            get { return LibraryHelper.ReadDateTimeAsLocal(data.Header, 108, endian); }
            set { LibraryHelper.WriteDateTimeAsLocal(data.Header, 108, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x7C
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 112, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 112, value, endian); }
        }

        /// <summary>
        /// The PID with hex format as iTunes shows
        /// </summary>
        public String PersistentID
        {
            // Upper-case hex with no leading zeros, so a Pid of 255 shows as "FF".
            get { return Pid.ToString("X"); }
        }

        /// <summary>
        /// The unique song ID.  Like `uniqueID` in ID3
        /// </summary>
        public UInt64 Pid
        {
            // The 64-bit persistent id takes bytes 116 to 123.
            get { return EndianAwareBinaryReader.ReadUInt64(this.data.Header, 116, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 116, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x88
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 124, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 124, value, endian); }
        }

        /// <summary>
        /// File type.  Its similar to file extension name.
        /// </summary>
        public String Fucc
        {
            get
            {
                // The four bytes are read as an integer in the library's byte order and turned
                // back into bytes for ASCII decoding.
                int offset = EndianAwareBinaryReader.ReadInt32(this.data.Header, 128, endian);
                byte[] buffer = Util.ToBytes(offset);
                string v = Encoding.ASCII.GetString(buffer);
                return v;
            }
            private set
            {
                // Only the first four ASCII bytes make up the field; the constructor always passes
                // a three-letter extension plus a space.
                byte[] buffer = Encoding.ASCII.GetBytes(value);
                int i = Util.ToInt32(buffer, 0);
                // Writing through the byte-order-aware writer mirrors the getter, so both
                // directions use the same order.
                EndianAwareBinaryWriter.WriteInt(this.data.Header, 128, i, endian);
            }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x90
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 132, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 132, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x94
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 136, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 136, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x98
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 140, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 140, value, endian); }
        }

        /// <summary>
        /// The date/time this item was purchased,
        /// expressed in UTC (Coordinated Universal Time).
        /// </summary>
        public DateTime PurchasedDate
        {
            // Unlike the local-time dates, this one goes through the UTC helpers.
            get { return LibraryHelper.ReadDateTimeAsUtc(this.data.Header, 144, endian); }
            set { LibraryHelper.WriteDateTimeAsUtc(this.data.Header, 144, value, endian); }
        }

        /// <summary>
        /// The date/time this item was released,
        /// expressed in UTC (Coordinated Universal Time).
        /// </summary>
        public DateTime ReleaseDate
        {
            get { return LibraryHelper.ReadDateTimeAsUtc(this.data.Header, 148, endian); }
            set { LibraryHelper.WriteDateTimeAsUtc(this.data.Header, 148, value, endian); }
        }

        /// <summary>
        /// Beats Per Minute (BPM) of this track
        /// </summary>
        public UInt16 BPM
        {
            get { return EndianAwareBinaryReader.ReadUInt16(this.data.Header, 152, endian); }
            set { EndianAwareBinaryWriter.Write(this.data.Header, 152, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        public String Unknown0xA6
        {
            // Raw block of 50 bytes exposed as a hex string.
            get { return GetHeaderString(154, 50); }
            set
            {
                // The value must decode to exactly 50 bytes, or InvalidOperationException is
                // thrown and the header is left unchanged.
                this.SetHeaderHexString(154, 50, value);
            }
        }

        /// <summary>
        /// User skip count
        /// </summary>
        public int SkipCountUser
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 204, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 204, value, endian); }
        }

        /// <summary>
        /// ID of the album this track belongs to
        /// </summary>
        public int AlbumId
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 208, endian); }
            set
            {
                // The id is written before the checks below, so a failed lookup still leaves the
                // new id in the header.
                EndianAwareBinaryWriter.WriteInt(this.data.Header, 208, value, endian);
                // Setting this needs an owning library, because the album's text is copied from
                // it.
                if (owner == null)
                    throw new InvalidOperationException("Track was not in valid Library");
                var album = owner.Albums.Find(value);
                if (album == null)
                    throw new InvalidOperationException("Make sure albumId is in Library");
                // Album gets the album's Name, Artist gets its Artist2, and AlbumArtist gets its
                // Artist.
                Album = album.Name;
                Artist = album.Artist2;
                AlbumArtist = album.Artist;
            }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        public String Unknown0xE0
        {
            // Raw block of 44 bytes at 212 to 255, exposed as a hex string.
            get { return GetHeaderString(212, 44); }
            set { this.SetHeaderHexString(212, 44, value); }
        }

        /// <summary>
        /// Episode number
        /// </summary>
        public int EpisodeNumber
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 256, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 256, value, endian); }
        }

        /// <summary>
        /// Season number
        /// </summary>
        public int Season
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 260, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 260, value, endian); }
        }

        /// <summary>
        /// Unknown field
        /// </summary>
        internal int Unknown0x114
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 264, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 264, value, endian); }
        }

        /// <summary>
        /// Skip count.
        /// </summary>
        public int SkipCountRecent
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 268, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 268, value, endian); }
        }

        /// <summary>
        /// The date/time this track was last skipped
        /// </summary>
        public DateTime LastSkipDate
        {
            get { return LibraryHelper.ReadDateTimeAsLocal(data.Header, 272, endian); }
            set { LibraryHelper.WriteDateTimeAsLocal(data.Header, 272, value, endian); }
        }

        /// <summary>
        /// Unknown fields
        /// </summary>
        public String Unknown0x120
        {
            // Raw block of 192 bytes at 276 to 467.
            get { return GetHeaderString(276, 192); }
            set { this.SetHeaderHexString(276, 192, value); }
        }

        /// <summary>
        /// Artist id
        /// </summary>
        public int ArtistId
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 468, endian); }
            set
            {
                // As with AlbumId, the id is written before the library lookup, so a later throw
                // still leaves it changed.
                EndianAwareBinaryWriter.WriteInt(this.data.Header, 468, value, endian);
                if (owner == null)
                    throw new InvalidOperationException("Track was not in valid Library");
                var artist = owner.Artists.Find(value);
                if (artist == null)
                    throw new InvalidOperationException("Make sure albumId is in Library");
                // Only the track's Artist text is copied; AlbumArtist is left as it was.
                Artist = artist.Name;
            }
        }

        /// <summary>
        /// Unknown fields
        /// </summary>
        public String Unknown0x1E4
        {
            // Raw block of 144 bytes at 472 to 615.
            get { return GetHeaderString(472, 144); }
            set { this.SetHeaderHexString(472, 144, value); }
        }

        /// <summary>
        /// Media kind.  Such as Music,Podcast,AudioBook
        /// </summary>
        public int MediaKind
        {
            // Raw 32-bit kind code; this class does not check it against any list of kinds.
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 616, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 616, value, endian); }
        }

        /// <summary>
        /// Remaining header data
        /// </summary>
        public String Tail
        {
            // Everything from offset 620 to the end of the header, so its length depends on the
            // header length.
            get { return this.GetHeaderString(620, this.data.Header.Length - 620); }
            set
            {
                // The new hex value must decode to exactly the current tail length.
                this.SetHeaderHexString(620, this.data.Header.Length - 620, value);
            }
        }

        /// <summary>
        /// Track read header length
        /// </summary>
        public int HeaderLength
        {
            get { return data.Header.Length; }
        }
        #endregion

        #region Methods & function members
        /// <summary>
        /// Convert zoon data to Hex format string
        /// </summary>
        /// <param name="offset">The offset</param>
        /// <param name="length">The length</param>
        /// <returns>Hex string</returns>
        string GetHeaderString(int offset, int length)
        {
            // Formats the given byte range of the header as a hex string.
            string v = Util.BytesToHexString(data.Header, offset, length);
            return v;
        }

        void SetHeaderHexString(int offset, int length, string value)
        {
            // The decoded length must equal length exactly; no padding or truncation is done.
            byte[] buffer = Util.StringToHexBytes(value);
            if (buffer.Length != length)
                throw new InvalidOperationException();
            // The copy only happens after the length check passes, so a bad value never partly
            // overwrites the header.
            Array.Copy(buffer, 0, data.Header, offset, length);
        }

        /// <summary>
        /// Combines two hex digits into a byte: ('3','F') gives 3*16 + 15 = 0x3F.
        /// </summary>
        byte HexChatToByte(char high, char lower)
        {
            return (byte)((GetCharValue(high) * 16) | GetCharValue(lower));
        }

        static byte GetCharValue(char i)
        {
            // Digits map to 0 to 9 and 'A' to 'F' map to 10 to 15; lower-case letters are not
            // handled.
            if (i <= '9')
                return (byte)(i - '0');
            return (byte)(i + 10 - 'A');
        }
        #endregion
        #endregion

        #region Representation Properties
        /// <summary>
        /// Track name
        /// </summary>
        public String Name
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.Name));
            }
            set
            {
                this.properties.SafeSetStringValue(Convert(TrackPropertyKind.Name), value);
            }
        }

        /// <summary>
        /// Track album name
        /// </summary>
        public String Album
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.Album));
            }
            private set
            {
                this.properties.SafeSetStringValue(Convert(TrackPropertyKind.Album), value);
            }
        }

        /// <summary>
        /// Track artist name
        /// </summary>
        public String Artist
        {
            get
            {
                return properties.GetStringValue(Convert(TrackPropertyKind.Artist));
            }
            private set
            {
                properties.SafeSetStringValue(Convert(TrackPropertyKind.Artist), value);
            }
        }

        /// <summary>
        /// Album artist name
        /// </summary>
        /// <value>Represenated Album Artist property</value>
        public string AlbumArtist
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.AlbumArtist));
            }
            private set
            {
                this.properties.SafeSetStringValue(Convert(TrackPropertyKind.AlbumArtist), value);
            }
        }

        /// <summary>
        /// Track genre name
        /// </summary>
        public String Genre
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.Genre));
            }
            set
            {
                properties.SafeSetStringValue(Convert(TrackPropertyKind.Genre), value);
            }
        }

        /// <summary>
        /// Converted from <see cref="TrackPropertyKind.Location"/>
        /// </summary>
        public String Path
        {
            get
            {
                // Path is derived from Location, not from the stored Path property.
                string url = this.properties.GetStringValue(Convert(TrackPropertyKind.Location));
                // Returns an empty string, not null, when Location is missing or empty.
                if (String.IsNullOrEmpty(url))
                    return string.Empty;
                try
                {
                    Uri uri = new Uri(url);
                    return uri.LocalPath;
                }
                catch
                {
                    // A Location that cannot be parsed also returns an empty string instead of
                    // throwing.
                    return string.Empty;
                }
            }
            set
            {
                // Null or empty values are ignored, so this setter cannot clear the path.
                if (!String.IsNullOrEmpty(value))
                {
                    // Both the raw path and its file URL are stored, so the getter, which reads
                    // Location, sees the new value.
                    this.properties.SafeSetStringValue(Convert(TrackPropertyKind.Path), value);
                    this.properties.SafeSetStringValue(Convert(TrackPropertyKind.Location), Track.BuildLocation(value));
                }
            }
        }

        /// <summary>
        /// Is Track composer.
        /// </summary>
        /// <value><see cref="TrackPropertyKind.Composer"/></value>
        public string Composer
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.Composer));
            }
            set
            {
                this.properties.SafeSetStringValue(Convert(TrackPropertyKind.Composer), value);
            }
        }

        /// <summary>
        /// Show (series) name
        /// </summary>
        /// <value><see cref="TrackPropertyKind.Show"/></value>
        public string Show
        {
            get
            {
                return properties.GetStringValue(Convert(TrackPropertyKind.Show));
            }
            set
            {
                properties.SafeSetStringValue(Convert(TrackPropertyKind.Show), value);
            }
        }

        /// <summary>
        /// Grouping
        /// </summary>
        /// <value><see cref="TrackPropertyKind.Grouping"/></value>
        public string Grouping
        {
            get
            {
                return this.properties.GetStringValue(Convert(TrackPropertyKind.Grouping));
            }
            set
            {
                properties.SafeSetStringValue(Convert(TrackPropertyKind.Grouping), value);
            }
        }

        /// <summary>
        /// Episode id
        /// </summary>
        /// <value><see cref="TrackPropertyKind.EpisodeId"/></value>
        public string EpisodeId
        {
            get
            {
                return properties.GetStringValue(Convert(TrackPropertyKind.EpisodeId));
            }
            set
            {
                properties.SafeSetStringValue(Convert(TrackPropertyKind.EpisodeId), value);
            }
        }
        #endregion

        /// <summary>
        /// Track internal data
        /// </summary>
        public INode Data
        {
            get { return data; }
        }

        /// <summary>
        /// Get properties
        /// </summary>
        public PropertyCollection Properties
        {
            get { return properties; }
        }
    }

}
