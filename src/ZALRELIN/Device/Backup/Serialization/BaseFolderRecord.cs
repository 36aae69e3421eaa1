/*
 * Folder fields shared by favorite and media folder records.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class BaseFolderRecord : DataRecord
    {
        public string Title;

        public MediaFolderCategory Category;

        /// <summary>
        /// Excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public MediaAttributes Attributes;
    }
}
