/*
 * General contact sub-record holding one string under the device key "value", plus the owner and
 * label handling shared by ack records.
 */
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class NormalRecord : ContactAckRecordBase
    {
        public string value;
        public int primary;

        public NormalRecord()
            : base()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            value = node.TryGetString("value");
        }
        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            node.TrySetNotNullString("value", value);
            return node;
        }
    }
}
