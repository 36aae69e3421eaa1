/*
 * Represents one entry of a playlist. A record holds the entry's own id, its order and the int id
 * of the media it points to. A Checked flag and a Media reference are kept outside the record.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of PlaylistItem.
    /// </summary>
    internal class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem
    {
        public class ItemRecord : DataRecord
        {
            public int id;
            public int order;
            public int mediaid;

            public ItemRecord()
            {
            }
        }

        IPlayableMedia music;
        bool _isChecked;

        public PlaylistItem(int mediaid)
        {
            this.Record.mediaid = mediaid;
            // Seeds a new Random from a fresh Guid's hash and takes one Next() value, which is a
            // non-negative int below int.MaxValue.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        #region IPlaylistVideo 成员

        /// <summary>
        /// Boxes the int, so callers comparing with Equals need a boxed int, not a long.
        /// </summary>
        public object MediaId
        {
            get { return this.Record.mediaid; }
        }

        public int Order
        {
            get
            {
                return this.Record.order;
            }
            set
            {
                this.Record.order = value;
            }
        }

        public bool Checked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
            }
        }

        #endregion

        #region IObjectIdKeyDataItem 成员

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.id;
            }
        }

        #endregion

        #region IDataItem<ItemRecord> 成员

        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }

        #endregion

        #region IPlaylistItem 成员


        /// <summary>
        /// Independent of MediaId: setting Media does not update mediaid, so keeping the two
        /// consistent is up to the caller.
        /// </summary>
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
