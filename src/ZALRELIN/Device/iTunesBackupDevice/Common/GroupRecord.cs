/*
 * Contact group record carrying a name and a list of member strings. Both are read from and
 * written to the device's group dictionary, on top of the shared key and entity handling.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Serialization;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class GroupRecord : ContactRecordBase
    {
        public string name;
        public string note;
        public string accountname;
        public string accounttype;
        public List<string> members = new List<string>();

        public GroupRecord()
        {
            Random rd = new Random();
            this.id = rd.Next();
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            // Only the second slash-separated part of a group key is parsed; a failure is logged
            // and id becomes -1.
            if(!ContactProtocols.AnalysisGroupRecordKey(keyStr,out this.id))
            {
                Loger.WriteLine("GroupRecord AnalysisGroupRecordKey Error,keyStr:" + keyStr, LogerLevel.Error);
            }
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            name = node.TryGetString("name");

            // Without a "members" key the current list is kept as it is.
            if (node.ContainsKey("members"))
            {
                NSArray ary = (NSArray)node["members"];
                members.Clear();
                foreach (object a in ary)
                {
                    members.Add((string)a);
                }
            }
        }
        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            node.TrySetNotNullString("name", this.name);
            // A fresh array is built from the list on every call and set under "members", even
            // when the list is empty.
            NSArray ary = new NSArray();
            foreach (string member in members)
            {
                ary.Add(member);
            }
            node.TrySetValue("members", ary);
            return node;
        }
    }
}
