/*
 * Maps a contact street address between the device's dictionary keys and plain fields, on top of
 * the shared ack-record handling of owner, label and key.
 */
using System;

using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class AddressRecord : ContactAckRecordBase
    {
        public string address;
        public string country;
        public string province;
        public string city;
        public string street;
        public string postcode;
        public string pobox;
        public string extendedData;
        public AddressRecord()
        {
            // A new record gets a random id, which RefreshKey later replaces with the id parsed
            // from the device key.
            Random rd = new Random();
            this.id = rd.Next();
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            this.street = node.TryGetString("street");
            this.country = node.TryGetString("country");
            // Device keys differ from field names: "postal code" fills postcode and "state" fills
            // province.
            this.postcode = node.TryGetString("postal code");
            this.province = node.TryGetString("state");
            this.city = node.TryGetString("city");
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            // extendedData is appended to street after a line break, so street "Road 5" with
            // extendedData "Flat 2" writes "Road 5\nFlat 2".
            if (!string.IsNullOrEmpty(extendedData))
                node.TrySetNotNullString("street", this.street + "\n" + extendedData);
            else
                node.TrySetNotNullString("street", this.street);
            node.TrySetNotNullString("country", this.country);
            node.TrySetNotNullString("postal code", this.postcode);
            node.TrySetNotNullString("state", this.province);
            node.TrySetNotNullString("city", this.city);
            return node;
        }

        private void FillNoNullValue(NSDictionary dic, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
                dic.TrySetNotNullString(key, value);
        }
    }
}
