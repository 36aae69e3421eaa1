/*
 * Shared base for contact sub-records, such as addresses, dates and IM entries, that belong to one
 * contact. It parses their "type/owner/id" keys and reads the owning contact from the "contact"
 * array. It then turns the device's type and label strings into one name, which is either a
 * ContactLabelType number or custom label text. ToNode reverses this, writing the owner back and
 * choosing the type and label keys from name.
 */
using ZALRELIN.Serialization;
using Syromex.IOSDatabase.Photos;
using ZALRELIN.Device.iCloudBackup.Common;
using ContactLabelType = ZALRELIN.Device.iCloudBackup.ContactLabelType;


namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class ContactAckRecordBase : ContactRecordBase
    {
        public string ownerid;
        public int typeId;
        public string name;
        public string labelType;
        public string labelName;

        public ContactAckRecordBase()
            : base()
        {
        }

        public ContactAckRecordBase(ContactRecordType recordType, string ownerid)
            : base(recordType)
        {
            this.ownerid = ownerid;
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            int ownerInt;
            // On a parse failure the parser resets typeId and id to -1, while ownerid keeps its
            // old value.
            if (!ContactProtocols.AnalysisAckRecordKey(keyStr,out typeId,out ownerInt,out id))
            {
                Loger.WriteLine("AckRecord AnalysisAckRecordKey Error,keyStr:" + keyStr, LogerLevel.Error);
            }
            else
            {
                ownerid = ownerInt.ToString();
            }
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            if (node.ContainsKey("contact"))
            {
                NSArray contacts = (NSArray)node["contact"];
                if (contacts != null && contacts.Count > 0)
                {
                    // The first entry of the "contact" array overrides the owner id taken from the
                    // key.
                    this.ownerid = (string)contacts[0];
                }
            }
            this.labelType = node.TryGetString("type");
            this.labelName = node.TryGetString("label");//customize type

            //如果类型是自定义的，LabelType将会返回自定义Name，否则返回设备返回的Type值
            if (!string.IsNullOrEmpty(labelType))
            {
                try
                {
                    ContactLabelType tmpLabel = ContactPropertyLabelList.GetLabelType(labelType);
                    // A known type gives its enum number as name. An unknown type falls back to
                    // the label: if the label names a known type, that number is used and the
                    // label is cleared; otherwise the label is kept as custom text.
                    if (tmpLabel == ContactLabelType.Unknown)
                    {
                        if (!string.IsNullOrEmpty(labelName))
                        {
                            tmpLabel = ContactPropertyLabelList.GetLabelType(labelName);
                            if (tmpLabel != ContactLabelType.Unknown)
                            {
                                labelName = string.Empty;
                                name = ((int)tmpLabel).ToString();
                            }
                            else
                            {
                                name = labelName;
                            }
                        }
                        else
                        {
                            name = ((int)tmpLabel).ToString();
                        }
                    }
                    else
                    {
                        name = ((int)tmpLabel).ToString();
                    }
                }
                catch
                {
                    // If a lookup throws, the raw label text becomes name.
                    name = labelName;
                }
            }
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();

            NSArray ary = new NSArray();
            // The owner is written as a one-element "contact" array, the same shape FromNode
            // reads.
            ary.Add(this.ownerid);
            node.TrySetValue("contact", ary);

            try
            {
                // name must be a number here; custom label text makes the parse throw and lands in
                // the catch, which sends type Other with name as the label.
                ContactLabelType local = (ContactLabelType)int.Parse(name.ToString());
                switch (local)
                {
                    case ContactLabelType.Otherfax:
                    case ContactLabelType.iPhone:
                        {//由于底层的特殊设置，otherfax和iphone要这样设
                            node.TrySetNotNullString("label", ContactPropertyLabelList.GetLabelType(local));//*on the iPhone it must be set as the type "other"
                            node.TrySetNotNullString("type", ContactPropertyLabelList.GetLabelType(ContactLabelType.Other));
                            break;
                        }
                    default:
                        {
                            node.TrySetNotNullString("type", ContactPropertyLabelList.GetLabelType(local));
                            break;
                        }
                }

            }
            catch
            {
                node.TrySetNotNullString("type", ContactPropertyLabelList.GetLabelType(ContactLabelType.Other));
                node.TrySetNotNullString("label", name);
            }
            return node;
        }
    }
}
