/*
 * Date sub-record of a contact, adding one DateTime "value" to the shared ack-record handling.
 */
using System;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class DateRecord : ContactAckRecordBase 
    {
        public DateTime value;

        public DateRecord()
            : base()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            // Without "value" the field keeps its default, and ToNode writes it either way.
            if (node.ContainsKey("value"))
                value = (DateTime)node["value"];
        }
        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            node.TrySetValue("value", value);
            return node;
        }
    }
}
