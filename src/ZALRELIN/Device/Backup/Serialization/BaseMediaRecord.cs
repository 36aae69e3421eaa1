/*
 * Common fields that every serialized media entry inherits.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class BaseMediaRecord : DataRecord
    {
        public string Title;

        public MediaType MediaType;

        public long Size;

        public DateTime AddedTime;

        public DateTime ModifiedTime;

        public StoreMedium StoreMedium;

        /// <summary>
        /// Excluded from XML serialization, unlike the other fields here.
        /// </summary>
        [XmlIgnore]
        public MediaAttributes Attributes;
    }
}
