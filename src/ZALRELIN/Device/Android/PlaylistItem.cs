/*
 * Represents one playlist entry that points at a media id, with its own id and order held in
 * ItemRecord. ItemRecord converts to and from PlaylistItemNode. When it serializes, the item's
 * change state decides whether the node is flagged as an add or a remove and whether its order is
 * sent. Media is a plain object reference that callers set; it is not part of the node.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem
    {
        public class ItemRecord : DataRecord
        {
            public int id;
            public int order;
            public int mediaid;

            public ItemRecord()
            {
                
            }

            public void FromNode(PlaylistItemNode node)
            {
                id = node.id;
                mediaid = node.mediaid;
                order = node.order;
            }

            public PlaylistItemNode ToNode(DataItemState state)
            {
                PlaylistItemNode node = new PlaylistItemNode();
                node.id = id;
                node.mediaid = mediaid;
                switch (state)
                {
                    case DataItemState.Added:
                        node.state = DataUpdateState.Add;
                        // Added falls through so the order is sent as well. Removed sends only id
                        // and mediaid with the Remove flag. A clean item gets neither a state nor
                        // an order.
                        goto case DataItemState.Updated;
                    case DataItemState.Updated:
                        node.order = order;
                        break;
                    case DataItemState.Removed:
                        node.state = DataUpdateState.Remove;
                        break;
                }
                return node;
            }
        }

        IPlayableMedia music;

        public PlaylistItem(int mediaid)
        {
            Record.mediaid = mediaid;
            // A random temporary id, replaced through the oldid mapping in Playlist.OnUpdate after
            // a save.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        public PlaylistItem(PlaylistItemNode node)
        {
            Record.FromNode(node);
        }

        /// <summary>
        /// Returned as a boxed int.
        /// </summary>
        public object MediaId
        {
            get
            {
                return this.Record.mediaid;
            }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        #region IDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        #endregion
        #region IPlaylistItem Members

        public int Id
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;
            }
        }

        public IPlayableMedia Media
        {
            get
            {
                return music;
            }
            set
            {
                music = value;
            }
        }
        #endregion
    }
}
