/*
 * Views an "hpim" node container as a playlist without copying its data. Id, Kind and
 * DistinguishedKind read and write bytes of the container's header in the given byte order. Name
 * goes through a property collection built on the same container, and the item collection wraps
 * its "hptm" children. Every setter, Add and Remove changes the shared header and child list, so
 * writing the container afterwards writes the changes. A playlist comes either from a parsed node
 * or from a new zero-filled header.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syromex.iTunes
{
    /// <summary>
    /// Playlist ("hpim"): its hohm properties (title...) and one "hptm" record per track. Header:
    /// property count at 0, item count at 4, kind at 8, distinguished kind at 12, id at 16.
    /// </summary>
    public class Playlist : IItem
    {
        NodeContainer data;
        PropertyCollection properties;
        PlaylistItemCollection items;
        Endian endian;

        internal Playlist(INode node, Endian endian, int headLength)
        {
            this.endian = endian;
            data = iTunesLibrary.ConvertNodeContainer(node, "hpim");
            // Both collections are built from data, so data must be assigned first. The item
            // collection scans the children only once, here, and does not see children that other
            // code adds to data later.
            properties = new PropertyCollection(data, endian);
            items = new PlaylistItemCollection(this);
        }

        /// <summary>
        /// 由iTunes Library 自动创建; a new playlist is a common one with no items.
        /// </summary>
        internal Playlist(ulong id, string name, Endian endian, int headLength)
        {
            this.endian = endian;
            // The header starts as all zeros, so the item count, the property count and
            // DistinguishedKind start at 0. headLength must be at least 24 to hold Id's eight
            // bytes at offset 16.
            data = new NodeContainer("hpim", new byte[headLength]);
            properties = new PropertyCollection(data, endian);
            items = new PlaylistItemCollection(this);
            this.Id = id;
            // Name is set only after properties exists, because its setter writes through that
            // collection.
            this.Name = name;
            this.Kind = PlaylistKind.Common;
        }

        public ulong Id
        {
            get { return EndianAwareBinaryReader.ReadUInt64(this.data.Header, 16, endian); }
            private set { EndianAwareBinaryWriter.Write(this.data.Header, 16, value, endian); }
        }

        public string Name
        {
            get { return properties.GetStringValue(HohmKind.PlaylistTitle); }
            set { properties.SafeSetStringValue(HohmKind.PlaylistTitle, value); }
        }

        public PlaylistKind Kind
        {
            // Only the single byte at offset 8 is used. The setter keeps the low eight bits of the
            // value, so an enum value of 257 would be stored as 1.
            get { return (PlaylistKind)data.Header[8]; }
            set { data.Header[8] = (byte)value; }
        }

        public bool IsMaster
        {
            get { return Kind == PlaylistKind.Master; }
        }

        /// <summary>
        /// Marks the library's own lists (4 music, 2 movies...); 0 for a user's playlist.
        /// </summary>
        public int DistinguishedKind
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 12, endian); }
            set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 12, value, endian); }
        }

        public PlaylistItemCollection Items
        {
            get { return items; }
        }

        public INode Data
        {
            get { return data; }
        }

        public PropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The playlist's "hptm" children in file order; Add and Remove keep the item count in the
        /// playlist header.
        /// </summary>
        public class PlaylistItemCollection : IEnumerable
        {
            Playlist owner;
            List<PlaylistItem> innerList = new List<PlaylistItem>();

            internal PlaylistItemCollection(Playlist owner)
            {
                this.owner = owner;
                foreach (INode node in owner.data.Children)
                {
                    // Only containers signed "hptm" become items. Other children, such as property
                    // records, stay in Children, so an index here differs from an index in
                    // Children.
                    if (node is NodeContainer && ((NodeContainer)node).Signature == "hptm")
                        innerList.Add(new PlaylistItem(node, owner.endian));
                }
            }

            public int Count => innerList.Count;

            public PlaylistItem this[int index] => innerList[index];

            public PlaylistItem Add(int trackId)
            {
                var item = new PlaylistItem(trackId, owner.endian);
                innerList.Add(item);
                owner.data.Children.Add(item.Data);
                // The count at header offset 4 is rewritten after each change; for example, two
                // items plus one Add writes 3. The new hptm child goes to the end of Children,
                // after any property records.
                EndianAwareBinaryWriter.WriteInt(owner.data.Header, 4, innerList.Count, owner.endian);
                return item;
            }

            public bool Remove(PlaylistItem item)
            {
                // Both lists are changed and the count is rewritten even when the item was not
                // present. In that case removed is false and the count stays the same.
                bool removed = innerList.Remove(item);
                owner.data.Children.Remove(item.Data);
                EndianAwareBinaryWriter.WriteInt(owner.data.Header, 4, innerList.Count, owner.endian);
                return removed;
            }

            public IEnumerator GetEnumerator() => innerList.GetEnumerator();
        }
    }
}
