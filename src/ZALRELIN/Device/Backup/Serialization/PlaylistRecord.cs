/*
 * Serialized playlist with kind, parent, ordering flags, opaque smart-list byte arrays, timestamps
 * and its nested item records.
 */
using System;
using System.ComponentModel;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PlaylistRecord : DataRecord
    {
        public long Id;

        public string Title;

        public PlaylistKind Kind;

        /// <summary>
        /// The name is lowercase, so its XML element is named category.
        /// </summary>
        public MediaFolderCategory category;

        public long ParentId;

        public int PlayOrder;

        public bool IsSmart;

        public bool IsFolder;

        public bool Shuffled;

        public bool Reversed;

        public bool ShuffleItems;

        public byte[] SmartCriteria;

        public byte[] SmartInfo;

        /// <summary>
        /// The DefaultValue attribute makes XmlSerializer leave this element out when the value
        /// equals that default.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime AddedTime;

        [DefaultValue(typeof(DateTime), "")]
        public DateTime ModifiedTime;

        public PlaylistItemRecord[] Items;
    }
}
