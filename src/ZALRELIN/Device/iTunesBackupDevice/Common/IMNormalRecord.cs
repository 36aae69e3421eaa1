/*
 * Instant-message sub-record of a contact, mapping the device's "user" key to value and "service"
 * to serviceprovider in both directions.
 */
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class IMNormalRecord : ContactAckRecordBase
    {
        public string serviceprovider;
        public string value;
        public int primary;

        public IMNormalRecord()
            : base()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            value = node.TryGetString("user");
            string service = node.TryGetString("service");
            this.serviceprovider = service;
        }
        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            // Both keys are written through TrySetNotNullString, matching the two keys FromNode
            // reads.
            node.TrySetNotNullString("user", value);
            node.TrySetNotNullString("service", serviceprovider);
            return node;
        }
    }
}
