/*
 * Reads a library file whose root node holds an encrypted, zlib-compressed payload, and writes it
 * back the same way. FromStream parses the root node tree, then Parse decrypts the first child's
 * data with Rijndael in ECB mode, inflates it, splits it into top-level nodes and wraps the "hdsm"
 * sections it recognises in track, playlist, album, artist and settings collections. Save can
 * first renumber property orders, then serializes the nodes, deflates, encrypts and puts the
 * result back into the root's first child before writing the root. The byte orders found by Parse
 * are kept in fields and reused by Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;

namespace Syromex.iTunes
{
    /// <summary>
    /// Instances come only from FromStream, because the constructor is private. A constructed
    /// instance always has Tracks and Playlists set, while Albums, Artists and Settings stay null
    /// when the payload has no section of their type.
    /// </summary>
    public class iTunesLibrary
    {
        //Signature = "htim"
        const int TRACK_HEAD_LENGTH = 660;

        //Signature = "htim" Version >= 11.1
        const int TRACK_HEAD_LENGTH_111 = 736;

        //Signature = "hpim"                              
        const int PLAYLIST_HEAD_LENGTH = 3420;

        //Signature = "hiim"
        const int ARTIST_HEAD_LENGTH = 80;

        //Signature = "haim"
        const int ALBUM_HEAD_LENGTH = 88;

        static iTunesLibrary()
        {
            // A static constructor runs once, before the first instance is made or static member
            // used, so NodeHelper's logging is ready before FromStream parses anything.
            NodeHelper.InitLog();
        }

        private iTunesLibrary(NodeContainer root)
        {
            this.root = root;
            // Parsing runs inside the constructor, so a failure in decryption, inflation or the
            // section check surfaces as an exception from FromStream and no instance is returned.
            Parse();
        }

        /// <summary>
        /// Views one top-level payload node as a section. The constructor throws ArgumentException
        /// for any node that is not a container with signature "hdsm", and Parse relies on that to
        /// skip such nodes.
        /// </summary>
        private class Hdsm
        {
            NodeContainer data;
            private Endian endian;

            public Hdsm(INode node, Endian endian)
            {
                this.endian = endian;
                data = ConvertNodeContainer(node, "hdsm");
            }

            public int Type
            {
                get
                {
                    // The section type is the first 32-bit integer of the section header, read in
                    // the payload's byte order; Parse maps 1, 2, 9, 11 and 12 to collections.
                    return EndianAwareBinaryReader.ReadInt32(data.Header, 0, endian);
                }
            }
        }

        public static iTunesLibrary FromStream(Stream stream)
        {
            // Reading stream.Length later requires a seekable stream; a stream that cannot seek
            // throws NotSupportedException there rather than this ArgumentException.
            if (stream == null || !stream.CanRead)
            {
                throw new ArgumentException("Stream");
            }
            // The root tree is always read big-endian here; Parse later picks rootEndia from the
            // root signature only for reading the length field in its header.
            EndianAwareBinaryReader rdr = new EndianAwareBinaryReader(stream, Endian.Big);
            NodeContainer root = NodeHelper.ParseNodeContainer(rdr, (int)stream.Length);
            iTunesLibrary library = new iTunesLibrary(root);
            return library;
        }

        NodeContainer root;
        /// <summary>
        /// Holds every top-level node of the decompressed payload in file order, including ones no
        /// collection wraps; Save writes all of them back in this order.
        /// </summary>
        List<INode> nodes = new List<INode>();
        Endian endian;
        /// <summary>
        /// Byte order of the root header, used only by DecryptDataLength; endian is the payload's
        /// byte order and is passed to every collection and to Settings.
        /// </summary>
        Endian rootEndia;

        /// <summary>
        /// Its ASCII bytes serve as both the key and the IV in DeCrypt and EnCrypt.
        /// </summary>
        const string RGB_KEY = "BHUILuilfghuila3";

        public NodeContainer Root
        {
            get
            {
                return root;
            }
        }

        [System.Xml.Serialization.XmlArray("Nodes")]
        public IList<INode> Nodes
        {
            get
            {
                return nodes;
            }
        }

        /// <summary>
        /// Holds the decrypted, inflated payload as it was read at load time; Save does not update
        /// it.
        /// </summary>
        byte[] fileData;

        [System.Xml.Serialization.XmlIgnore]
        public Byte[] FileData
        {
            get
            {
                return fileData;
            }
        }

        [System.Xml.Serialization.XmlAnyAttribute]
        public Version Version
        {
            get
            {
                // Byte 4 of the root header gives the length of an ASCII version string that
                // starts at byte 5; for example a length of 4 followed by "12.0" yields Version
                // 12.0. The header is parsed again on every call.
                return new Version(System.Text.Encoding.ASCII.GetString(root.Header, 5, root.Header[4]));
            }
        }

        internal int DecryptDataLength
        {
            get
            {
                // A 32-bit integer at byte offset 80 of the root header, read in the root's byte
                // order, that sets how many leading payload bytes are encrypted. Parse and Save
                // cap it at the payload length and treat 0 as the whole payload.
                return EndianAwareBinaryReader.ReadInt32(root.Header, ARTIST_HEAD_LENGTH, rootEndia);
            }
            set
            {
                EndianAwareBinaryWriter.WriteInt(root.Header, ARTIST_HEAD_LENGTH, value, rootEndia);
            }
        }

        Settings settings;

        public Settings Settings
        {
            get
            {
                return settings;
            }
        }

        PlaylistCollection playlists;

        public PlaylistCollection Playlists
        {
            get
            {
                return playlists;
            }

        }

        TrackCollection tracks;

        public TrackCollection Tracks
        {
            get
            {
                return tracks;
            }
        }

        ArtistCollection artist;

        public ArtistCollection Artists
        {
            get
            {
                return artist;
            }
        }

        AlbumCollection albums;

        public AlbumCollection Albums
        {
            get
            {
                return albums;
            }
        }

        private int PlaylistHeadLength
        {
            get
            {
                return PLAYLIST_HEAD_LENGTH - 12;
            }
        }

        private int TrackHeadLength
        {
            get
            {
                // Version 11.1 and every later version select the longer head. For example,
                // 11.1 gives 724, 11.0 gives 648, and 12.0 gives 724.
                if (Version.Major >= 11)
                {
                    if (Version.Major > 11 || Version.Minor >= 1)
                    {
                        return TRACK_HEAD_LENGTH_111 - 12;
                    }
                }
                return TRACK_HEAD_LENGTH - 12;
            }
        }

        private int ArtistHeadLength
        {
            get
            {
                return ARTIST_HEAD_LENGTH - 12;
            }
        }

        private int AlbumHeadLength
        {
            get
            {
                return ALBUM_HEAD_LENGTH - 12;

            }
        }

        private void Parse()
        {
            rootEndia = Endian.Big;
            // A root signature of "mfdh" marks a little-endian root header; any other signature
            // keeps big-endian for DecryptDataLength.
            if (root.Signature == "mfdh")
            {
                rootEndia = Endian.Little;
            }
            // The first child of the root carries the whole encrypted payload as raw data; if it
            // is not an UnknownNode the cast throws InvalidCastException.
            var container = (UnknownNode)root.Children[0];
            // Example: a header value of 5000 with 3000 bytes of data gives 3000, and a header
            // value of 0 also falls back to all 3000 bytes; DeCrypt then rounds down to a multiple
            // of 16.
            int dataLength = Math.Min(DecryptDataLength, container.Data.Length);
            if (dataLength == 0)
            {
                dataLength = container.Data.Length;
            }

            // Decryption must come before inflation because Save compresses first and encrypts
            // second; bytes beyond the encrypted length pass through unchanged into Decompression.
            byte[] tmp = DeCrypt(container.Data, dataLength);
            fileData = Decompression(tmp);

            endian = Endian.Big;

            // The payload byte order is taken from its first four bytes: "hdsm" means big-endian,
            // anything else little-endian.
            if (!string.Equals(Encoding.ASCII.GetString(fileData, 0, 4), "hdsm"))
            {
                endian = Endian.Little;
            }

            using (MemoryStream mem = new MemoryStream(fileData))
            {
                using (EndianAwareBinaryReader rdr = new EndianAwareBinaryReader(mem, endian))
                {
                    // Nodes are read back to back until the stream ends; a null result from
                    // NodeHelper.Parse is not kept in nodes, so Save never writes it back.
                    while (rdr.BaseStream.Position < rdr.BaseStream.Length)
                    {
                        INode node = NodeHelper.Parse(rdr, fileData.Length);
                        if (node != null)
                        {
                            nodes.Add(node);
                        }
                    }
                }
            }

            // Each recognised section type builds its collection over the section node held in
            // nodes, the same list Save later writes. A later section of the same type replaces
            // the earlier collection, and unknown types are left in nodes as they are.
            foreach (var node in nodes)
            {
                Hdsm hdsm = null;
                try
                {
                    hdsm = new Hdsm(node, endian);
                }
                catch
                {
                    // Nodes that are not "hdsm" containers are skipped here instead of failing the
                    // whole parse.
                    continue;
                }
                switch (hdsm.Type)
                {
                    case 1:
                        tracks = new TrackCollection((NodeContainer)node, this, endian);
                        break;
                    case 2:
                        playlists = new PlaylistCollection((NodeContainer)node, this, endian);
                        break;
                    case 9:
                        albums = new AlbumCollection((NodeContainer)node, this, endian);
                        break;
                    case 11:
                        artist = new ArtistCollection((NodeContainer)node, this, endian);
                        break;
                    case 12:
                        settings = new Settings((NodeContainer)node, endian);
                        break;
                    default:
                        break;
                }
            }

            // Tracks and playlists are required; albums, artists and settings may remain null,
            // which the null checks in FixNodesOrderNoSort allow for.
            if (tracks == null || playlists == null)
            {
                throw new Exception("Parse Error");
            }
        }

        void Sort()
        {
            // Both passes only set the Order of properties that already exist; no property is
            // added or removed.
            FixNodesOrderNoSort();
            FixNodeOrderSort();
        }

        /// <summary>
        /// One numbering group: the property kinds that share a counter, the order number already
        /// given to each distinct string value, and the next number to hand out.
        /// </summary>
        class SortNode
        {
            public List<HohmKind> Kinds;
            public Dictionary<string, int> ValueOrderDic;
            public int Order;
        }

        /// <summary>
        /// Numbers property values in first-seen order, walking tracks, then albums, then artists.
        /// Kinds in one group share a dictionary, so equal strings get equal numbers across those
        /// kinds; for example a first track with Artist "A", a second with Composer "B" and a third
        /// with AlbumArtist "A" get 1, 2 and 1.
        /// </summary>
        private void FixNodesOrderNoSort()
        {
            // Media titles and download URLs are not deduplicated: each one found takes the next
            // counter value, media titles starting at 2 and download URLs at 1, in track order.
            int kVTID = 2;
            int kSourcMedi = 1;

            // Every group starts its counter at 1; the Order initializer matters because
            // FixNodeOrderNoSort hands out sortNode.Order directly as the first number.
            var sortNodes = new List<SortNode>
            {
            new SortNode
                {
                    Kinds = new List<HohmKind>{HohmKind.Album, HohmKind.AlbumName},
                    ValueOrderDic = new Dictionary<string, int>(),
                    Order=1,
                },

                new SortNode{
                    Kinds = new List<HohmKind>{
                        HohmKind.Artist,
                        HohmKind.Composer,
                        HohmKind.AlbumArtist,
                        HohmKind.AlbumNodeArtist,
                        HohmKind.AlbumNodeArtist2,
                        HohmKind.ArtisName 
                    },
            ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Genre},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Kind},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Comments},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Category},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Grouping},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Description},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Series},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Episode},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.Path,HohmKind.Location},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.FeedURL,HohmKind.AlbumFeedURL},
                    ValueOrderDic = new Dictionary<string, int>(),
            Order=1,
                },
            };

            // Tracks are numbered first, so any value they share with albums or artists keeps the
            // number the tracks gave it.
            foreach (Track track in Tracks)
            {
                var vtid = track.Properties.Find(HohmKind.MediaTitle);

                if (vtid != null)
                {
                    vtid.Order = kVTID++;
                }
                var sourceMedi = track.Properties.Find(HohmKind.DownloadURL);
                if (sourceMedi != null)
                {
                    sourceMedi.Order = kSourcMedi++;
                }

                foreach (var node in sortNodes)
                {
                    // Every group is applied to each track, so one track's values advance several
                    // independent counters.
                    FixNodeOrderNoSort(track.Properties, node);
                }

            }

            // Albums are numbered only by the album group, the artist group and the feed-URL
            // group, which is the last group in the list. A library without an album or artist
            // section has none to number.
            if (albums != null)
            foreach (Album album in albums)
            {
                // Reusing the same SortNode objects continues their counters and dictionaries from
                // the track pass, so an album name already seen on a track gets that track's
                // number.
                FixNodeOrderNoSort(album.Properties, sortNodes[0]);
                FixNodeOrderNoSort(album.Properties, sortNodes[1]);

                FixNodeOrderNoSort(album.Properties, sortNodes[sortNodes.Count - 1]);
            }
            if (this.Artists != null)
            foreach (Artist artist in this.Artists)
            {
                // An artist name already numbered on a track or album keeps that number here,
                // because the artist group's dictionary is shared.
                FixNodeOrderNoSort(artist.Properties, sortNodes[1]);

            }
        }

        /// <summary>
        /// Unlike the first-seen pass, numbers here follow the sorted order of the distinct values,
        /// and only tracks are renumbered. Values are first collected with a placeholder 0, then
        /// sorted, then written back onto the properties.
        /// </summary>
        private void FixNodeOrderSort()
        {
            //按照排序键升序
            var sortNodes = new List<SortNode>
            {
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.SortName},
                    ValueOrderDic = new Dictionary<string, int>(),
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.SortAlbum},
                    ValueOrderDic = new Dictionary<string, int>(),
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.SortArtist,HohmKind.SortAlbumArtist},
                    ValueOrderDic = new Dictionary<string, int>(),
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.SortComposer},
                    ValueOrderDic = new Dictionary<string, int>(),
                },
                new SortNode{
                    Kinds = new List<HohmKind>{HohmKind.SortSeries},
                    ValueOrderDic = new Dictionary<string, int>(),
                },
            };
            // First pass only gathers distinct strings per group; duplicates collapse into one
            // key.
            foreach (Track track in Tracks)
            {
                foreach (var node in sortNodes)
                {
                    foreach (var p in node.Kinds)
                    {
                        var prop = track.Properties.Find(p);
                        if (prop != null)
                        {
                            node.ValueOrderDic[prop.GetStringValue()] = 0;
                        }
                    }
                }
            }

            // Case-sensitive comparison under the invariant culture, so "a" and "A" stay distinct
            // keys with separate numbers; for example values "b", "a", "c" become a=1, b=2, c=3.
            IComparer c = StringComparer.Create(CultureInfo.InvariantCulture, false);
            foreach (var node in sortNodes)
            {
                ArrayList a = new ArrayList();
                // Keys are copied into a list so they can be sorted and so the dictionary is not
                // enumerated while its values are being overwritten.
                a.AddRange(node.ValueOrderDic.Keys);
                a.Sort(c);
                int index = 1;
                foreach (var value in a)
                {
                    node.ValueOrderDic[(string)value] = index++;
                }
            }

            // Last pass applies the finished numbers; it must follow the sort, or every property
            // would receive the placeholder 0.
            foreach (Track track in Tracks)
            {
                foreach (var node in sortNodes)
                {
                    FixNodeOrderSort(track.Properties, node);
                }
            }
        }

        /// <summary>
        /// Reuses the number of a value seen before in this group, otherwise gives the value the
        /// group's next number and advances the counter. A failure inside the try goes to the trace
        /// instead of stopping the pass, and the loop carries on with the next kind.
        /// </summary>
        static void FixNodeOrderNoSort(PropertyCollection properties, SortNode sortNode)
        {
            foreach (var kind in sortNode.Kinds)
            {
                var value = properties.Find(kind);
                if (value != null)
                {
                    try
                    {
                        int order;
                        if (sortNode.ValueOrderDic.TryGetValue(value.GetStringValue(), out order))
                        {
                            value.Order = order;
                        }
                        else
                        {
                            value.Order = sortNode.Order;
                            sortNode.ValueOrderDic[value.GetStringValue()] = sortNode.Order;
                            sortNode.Order++;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("FixNoSortOrder Exception:{0}", ex.StackTrace));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the numbers built in FixNodeOrderSort. A value missing from the dictionary
        /// throws, and the catch turns that into a trace line, leaving that property's Order as it
        /// was.
        /// </summary>
        static void FixNodeOrderSort(PropertyCollection properties, SortNode sortNode)
        {
            foreach (var kind in sortNode.Kinds)
            {
                var value = properties.Find(kind);
                if (value != null)
                {
                    try
                    {
                        int order;
                        if (sortNode.ValueOrderDic.TryGetValue(value.GetStringValue(), out order))
                        {
                            value.Order = order;
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("FixNoSortOrder Exception:{0}", ex.StackTrace));
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Parse: nodes are serialized in the payload byte order and in the order they
        /// were read, then deflated, encrypted and stored in the root's first child, and the root
        /// is written to the caller's stream. With smartOrder false, existing Order values are
        /// written as they are.
        /// </summary>
        internal void Save(Stream stream, bool smartOrder)
        {
            if (smartOrder)
            {
                Sort();
            }

            using (MemoryStream memStream = new MemoryStream())
            {
                using (EndianAwareBinaryWriter wtr = new EndianAwareBinaryWriter(memStream, endian))
                {
                    foreach (var node in nodes)
                    {
                        NodeHelper.Write(wtr, node);
                    }
                }

                // ToArray comes after the writer's using block has ended, so any data the writer
                // buffered has been written to memStream.
                byte[] data = memStream.ToArray();
                byte[] comp = iTunesLibrary.Compression(data);
                // Same capping as in Parse: the stored header value limits how many leading bytes
                // are encrypted, with 0 meaning all; the header value itself is not changed here.
                int dataLen = Math.Min(DecryptDataLength, comp.Length);
                if (dataLen == 0)
                {
                    dataLen = comp.Length;
                }
                byte[] crypt = iTunesLibrary.EnCrypt(comp, dataLen);

                ((UnknownNode)root.Children[0]).Data = crypt;
                using (EndianAwareBinaryWriter wtr = new EndianAwareBinaryWriter(stream, Endian.Big))
                {
                    bool success = NodeHelper.Write(wtr, root);
                }
            }
        }

        public void Save(Stream stream)
        {
            Save(stream, true);
        }

        internal static byte[] DeCrypt(byte[] data, int decryptDataLength)
        {
            return DeCrypt(data, 0, decryptDataLength);
        }

        /// <summary>
        /// Decrypts data from offset for length bytes with Rijndael in ECB mode and no padding, and
        /// returns a buffer holding the untouched prefix, the decrypted bytes and the untouched
        /// tail in their original positions.
        /// </summary>
        internal static byte[] DeCrypt(byte[] data, int offset, int length)
        {
            try
            {
                // ECB without padding needs whole 16-byte blocks, so length is rounded down; for
                // example 1000 becomes 992 and the last 8 bytes are copied as they are, and any
                // length below 16 becomes 0.
                length -= length % 16;
                byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
                byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);

                var rm = System.Security.Cryptography.Rijndael.Create();
                rm.Mode = CipherMode.ECB;
                rm.Padding = PaddingMode.None;

                using (var decryptor = rm.CreateDecryptor(key, iv))
                {
                    using (var mem = new MemoryStream())
                    {
                        // An offset and length that run past the end of data make
                        // TransformFinalBlock throw an ArgumentException, which this catch does
                        // not handle.
                        var decrypted = decryptor.TransformFinalBlock(data, offset, length);
                        if (offset > 0)
                        {
                            mem.Write(data, 0, offset);
                        }
                        mem.Write(decrypted, 0, decrypted.Length);
                        mem.Write(data, offset + length, data.Length - offset - length);
                        return mem.GetBuffer();
                    }
                }
            }
            catch (NotSupportedException ex)
            {
                // Only NotSupportedException is wrapped in ItlException; other failures pass
                // through unchanged.
                throw new ItlException("Unable to decrypt library", ex);
            }
        }

        public static byte[] EnCrypt(byte[] data, int enCryptDataLength)
        {
            return EnCrypt(data, 0, enCryptDataLength);
        }

        /// <summary>
        /// Mirrors DeCrypt with the encryptor and the same key, mode, padding and rounding, so
        /// EnCrypt followed by DeCrypt with the same offset and length restores the original bytes.
        /// </summary>
        public static byte[] EnCrypt(byte[] data, int offset, int length)
        {
            try
            {
                length -= length % 16;
                byte[] key = Encoding.ASCII.GetBytes(RGB_KEY);
                byte[] iv = Encoding.ASCII.GetBytes(RGB_KEY);

                var rm = System.Security.Cryptography.Rijndael.Create();
                rm.Mode = CipherMode.ECB;
                rm.Padding = PaddingMode.None;

                using (var decryptor = rm.CreateEncryptor(key, iv))
                {
                    using (var mem = new MemoryStream())
                    {
                        var decrypted = decryptor.TransformFinalBlock(data, offset, length);
                        if (offset > 0)
                        {
                            mem.Write(data, 0, offset);
                        }
                        mem.Write(decrypted, 0, decrypted.Length);
                        mem.Write(data, offset + length, data.Length - offset - length);
                        return mem.GetBuffer();
                    }
                }
            }
            catch (NotSupportedException ex)
            {
                throw new ItlException("Unable to decrypt library", ex);
            }
        }

        /// <summary>
        /// Inflates a zlib stream in 1024-byte chunks until Read returns 0 and returns exactly the
        /// bytes produced.
        /// </summary>
        internal static byte[] Decompression(byte[] orig)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                using (MemoryStream stream = new MemoryStream(orig))
                {
                    using (InflaterInputStream inflater = new InflaterInputStream(stream))
                    {
                        byte[] buffer = new byte[1024];
                        int readLength = 0;
                        while ((readLength = inflater.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            mem.Write(buffer, 0, readLength);
                        }
                        return mem.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Deflates into a zlib stream; the buffer is read only after the deflater's using block,
        /// because disposing the deflater finishes the compressed stream.
        /// </summary>
        internal static byte[] Compression(byte[] orig)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                using (MemoryStream stream = new MemoryStream(orig))
                {
                    using (DeflaterOutputStream inflater = new DeflaterOutputStream(mem))
                    {
                        byte[] buffer = new byte[1024];
                        int readLength = 0;
                        while ((readLength = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            inflater.Write(buffer, 0, readLength);
                        }
                    }
                }
                return mem.GetBuffer();
            }
        }

        /// <summary>
        /// Checks the type and the exact, case-sensitive signature before casting, so callers get
        /// ArgumentException instead of InvalidCastException.
        /// </summary>
        public static NodeContainer ConvertNodeContainer(INode node, string signature)
        {
            if (!(node is NodeContainer) || !String.Equals(((NodeContainer)node).Signature, signature))
            {
                throw new ArgumentException(string.Format("NodeAdapter must be Init By Node With Signature == {0}", signature));
            }
            return (NodeContainer)node;
        }

        #region 集合类

        /// <summary>
        /// Playlists are items with signature "hpim" inside a "hplm" container, each built with the
        /// playlist head length.
        /// </summary>
        public class PlaylistCollection : NodeItemsCollection
        {
            internal iTunesLibrary owner;

            internal PlaylistCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian)
                : base(nodeContainer, "hpim", "hplm", "Playlists", endian, owner.PlaylistHeadLength)
            {
                this.owner = owner;
            }

            protected override IItem InitItem(NodeContainer item)
            {
                return new Playlist(item, endian, headLength);
            }

            /// <summary>
            /// Largest playlist Id seen by OnItemAdd; Add gives the new playlist maxId + 1.
            /// </summary>
            ulong maxId;

            public Playlist Add(string name)
            {
                var i = new Playlist(maxId + 1, name, endian, headLength);
                InnerAdd(i);
                return i;
            }

            protected override void OnItemAdd(IItem item)
            {
                base.OnItemAdd(item);
                maxId = Math.Max(maxId, ((Playlist)item).Id);
            }

            public bool Contains(int id)
            {
                // The cast sends the lookup to Find(ulong), which matches Id; an uncast int would
                // bind to the private Find(int), which matches DistinguishedKind. A negative id
                // wraps to a large ulong value.
                return Find((ulong)id) != null;
            }

            public Playlist Find(ulong id)
            {
                foreach (Playlist i in this)
                {
                    if (i.Id == id) return i;
                }
                return null;
            }

            public bool Remove(ulong id)
            {
                return Remove(Find(id));
            }

            public new Playlist this[int index]
            {
                get
                {
                    return (Playlist)base[index];
                }
            }

            public Playlist Master
            {
                get
                {
                    foreach (Playlist list in this)
                    {
                        // First playlist flagged as master, or null when none is.
                        if (list.IsMaster) return list;
                    }
                    return null;
                }
            }

            public Playlist Music
            {
                get
                {
                    // An int literal binds to the private Find(int), so this property and the ones
                    // below look up DistinguishedKind, not Id.
                    return Find(4);
                }
            }

            public Playlist Movies
            {
                get
                {
                    return Find(2);
                }
            }

            public Playlist TVShows
            {
                get
                {
                    return Find(3);
                }
            }

            public Playlist Book
            {
                get
                {
                    return Find(5);
                }
            }

            public Playlist Tones
            {
                get
                {
                    return Find(6);
                }
            }

            public Playlist Genius
            {
                get
                {
                    return Find(26);
                }
            }

            public Playlist MusicVideo
            {
                get
                {
                    // Music videos may carry kind 47 or 205; 47 is tried first.
                    var p = Find(47);
                    if (p == null)
                    {
                        p = Find(205);
                    }
                    return p;
                }
            }

            public Playlist HomeVideos
            {
                get
                {
                    return Find(48);
                }
            }

            public Playlist iTunesU
            {
                get
                {
                    return Find(31);
                }
            }

            public Playlist Podcast
            {
                get
                {
                    return Find(10);
                }
            }

            public Playlist Application
            {
                get
                {
                    return Find(18);
                }
            }

            /// <summary>
            /// Returns the first playlist whose DistinguishedKind equals the value, or null.
            /// </summary>
            private Playlist Find(int distinguishedKind)
            {
                foreach (Playlist pList in this)
                {
                    if (pList.DistinguishedKind == distinguishedKind) return pList;
                }
                return null;
            }
        }

        public class TrackCollection : NodeItemsCollection
        {
            /// <summary>
            /// Largest track Id seen; new tracks get maxId + 1 and a random Pid from
            /// Util.GenerateRandomLongId.
            /// </summary>
            private int maxId;
            private iTunesLibrary owner;
            internal TrackCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian)
                : base(nodeContainer, "htim", "htlm", "Tracks", endian, owner.TrackHeadLength)
            {

                this.owner = owner;

                // The owner field is assigned only after the base constructor has returned, so
                // this loop sets the owner on every track already in the collection.
                foreach (Track t in this)
                {
                    t.owner = owner;
                }
            }

            public Track Add(string name, string path, int size, int totalTime, short bitRate, int sampleRate, short year, int mediaKind)
            {
                Track t = new Track(maxId + 1, Util.GenerateRandomLongId(), name, endian, path, size, totalTime, bitRate, sampleRate, year, mediaKind, headLength);
                InnerAdd(t);
                return t;
            }

            public Track Add(string name, string category, string feedURL, int mediaKind)
            {
                // Feed-based track: feedURL fills two constructor arguments, the category is
                // stored as a property and DateAdded is set to the local time now.
                var t = new Track(maxId + 1, Util.GenerateRandomLongId(), name, endian, feedURL, feedURL, mediaKind, headLength);
                t.SetProperty(TrackPropertyKind.Category, category);
                t.DateAdded = DateTime.Now;
                InnerAdd(t);
                return t;
            }

            protected override IItem InitItem(NodeContainer itemNode)
            {
                var ret = new Track(itemNode, endian, headLength);
                ret.owner = owner;
                return ret;
            }

            protected override void OnItemAdd(IItem item)
            {
                ((Track)item).owner = owner;
                base.OnItemAdd(item);
                // maxId only ever grows, so removing the highest-numbered track does not free its
                // Id for the next Add.
                maxId = Math.Max(maxId, ((Track)item).Id);
            }

            public bool Contains(int id)
            {
                return Find(id) != null;
            }

            /// <summary>
            /// Find(int) matches Id and Find(ulong) matches Pid; the overload follows the
            /// argument's static type, so an int literal always searches by Id.
            /// </summary>
            public Track Find(int id)
            {
                foreach (Track track in this)
                {
                    if (track.Id == id)
                        return track;
                }
                return null;
            }

            public Track Find(ulong pid)
            {
                foreach (Track track in this)
                {
                    if (track.Pid == pid) return track;
                }
                return null;
            }

            public bool Remove(int id)
            {
                return Remove(Find(id));
            }

            public new Track this[int index]
            {
                get
                {
                    return (Track)base[index];
                }
            }
        }

        /// <summary>
        /// Artists are "hiim" items in a "hilm" container; the owner is used only for the head
        /// length and is not stored.
        /// </summary>
        public class ArtistCollection : NodeItemsCollection
        {
            private int maxId;

            public ArtistCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian)
                : base(nodeContainer, "hiim", "hilm", "Artist", endian, owner.ArtistHeadLength)
            {

            }

            protected override IItem InitItem(NodeContainer item)
            {
                var tmp = new Artist(item, endian, headLength);
                return tmp;
            }

            protected override void OnItemAdd(IItem item)
            {
                base.OnItemAdd(item);
                maxId = Math.Max(maxId, ((Artist)item).Id);
            }

            public Artist Add(string name)
            {
                // New artists get maxId + 1 and a random long id from Util.GenerateRandomLongId.
                var t = new Artist(maxId + 1, Util.GenerateRandomLongId(), name, endian, headLength);
                InnerAdd(t);
                return t;
            }

            public bool Contains(int id)
            {
                return Find(id) != null;
            }

            public Artist Find(int id)
            {
                foreach (Artist item in this)
                {
                    if (item.Id == id) return item;
                }
                return null;
            }

            public Artist Find(string artist)
            {
                foreach (Artist item in this)
                {
                    // Exact, case-sensitive name match; returns the first artist found, or null.
                    if (String.Equals(item.Name, artist)) return item;
                }
                return null;
            }

            public bool Remove(int id)
            {
                return Remove(Find(id));
            }

            public new Artist this[int index]
            {
                get
                {
                    return (Artist)base[index];
                }
            }

        }

        public class AlbumCollection : NodeItemsCollection
        {
            private int maxId;

            /// <summary>
            /// Albums are "haim" items in a "halm" container; the owner is used only for the head
            /// length.
            /// </summary>
            public AlbumCollection(NodeContainer nodeContainer, iTunesLibrary owner, Endian endian)
                : base(nodeContainer, "haim", "halm", "Albums", endian, owner.AlbumHeadLength)
            {

            }

            protected override IItem InitItem(NodeContainer item)
            {
                return new Album(item, endian, headLength);
            }

            public Album Add(string name, ulong trackId, string artist, string artist2)
            {
                int id = maxId + 1;
                // Normal album tied to a track Id and two artist names, with an empty feed URL.
                var t = new Album(id, Util.GenerateRandomLongId(), trackId, name, endian, artist, artist2, string.Empty, headLength);
                t.Kind = AlbumKind.Normal;
                InnerAdd(t);
                return t;
            }

            public Album Add(string name, string url, AlbumKind kind)
            {
                int id = maxId + 1;
                // Feed album: track Id 0, empty artist names, and the kind passed in.
                var t = new Album(id, Util.GenerateRandomLongId(), 0, name, endian, string.Empty, string.Empty, url, headLength);
                t.Kind = kind;
                InnerAdd(t);
                return t;
            }

            protected override void OnItemAdd(IItem item)
            {
                base.OnItemAdd(item);
                // maxId is only raised here, so ids from Add stay above every album already loaded
                // or added.
                maxId = Math.Max(maxId, ((Album)item).Id);
            }

            public bool Contains(int id)
            {
                return Find(id) != null;
            }

            public Album Find(int id)
            {
                foreach (Album item in this)
                {
                    if (item.Id == id) return item;
                }
                return null;
            }

            /// <summary>
            /// Albums with a null or empty FeedURL are skipped, so passing null or an empty string
            /// returns null; other matches are exact and case-sensitive.
            /// </summary>
            public Album Find(string feedUrl)
            {
                foreach (Album item in this)
                {
                    var url = item.FeedURL;
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (String.Equals(feedUrl, url))
                            return item;
                    }
                }
                return null;
            }

            public bool Remove(int id)
            {
                return Remove(Find(id));
            }

            public new Album this[int index]
            {
                get
                {
                    return (Album)base[index];
                }
            }

        }

        #endregion
    }
}
