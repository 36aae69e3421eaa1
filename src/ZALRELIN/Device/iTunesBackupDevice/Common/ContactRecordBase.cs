/*
 * Base for every contact sync record. It keeps the record's key, its entity type and the device
 * dictionary it came from, and turns the record into the key/value pair a change message needs.
 * FromNode stores the key and dictionary so subclasses can read their fields from it. ToNode
 * returns that same dictionary with the entity name refreshed, so subclass writes land on it.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Serialization;
using ZALRELIN.Device.iCloudBackup.Common;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{

    abstract class ContactRecordBase : DataRecord
    {
        public int id;
        public ContactRecordType recordType;

        /// <summary>
        /// This is the caller's dictionary from FromNode, changed in place by ToNode rather than
        /// copied.
        /// </summary>
        private NSDictionary node;
        /// <summary>
        /// Generated once as a new GUID in braces and then kept, so repeated adds of one record
        /// reuse the same key.
        /// </summary>
        private string addKey;
        private string key;

        public static string GeneralKey()
        {
            return "{" + Guid.NewGuid().ToString() + "}";
        }

        protected abstract void RefreshKeyInner(string keyStr);


        public ContactRecordBase()
        {
            this.id = 0;
        }

        public ContactRecordBase(ContactRecordType recordType)
            : this()
        {
            this.recordType = recordType;
            this.node = new NSDictionary();
            // A new record's node starts with its entity name, which is an empty string for
            // Unknown.
            this.node.Add(ContactProtocols.RecordEntityNameKey, ContactProtocols.GetRecordType(recordType));
        }


        public void RefreshKey(string keyStr)
        {
            // The key is stored before RefreshKeyInner runs, so KeyModify holds the raw string
            // even when the subclass cannot parse it.
            this.key = keyStr;
            this.RefreshKeyInner(keyStr);
        }

        public virtual void FromNode(string keyStr, NSDictionary node)
        {
            if (string.IsNullOrEmpty(keyStr))
                throw new ArgumentNullException("keyStr");
            if (node == null)
                throw new ArgumentNullException("node");
            RefreshKey(keyStr);
            
            string recordType = node.TryGetString(ContactProtocols.RecordEntityNameKey);
            // An absent or empty entity name keeps whatever recordType is already set.
            if(!string.IsNullOrEmpty(recordType))
                this.recordType = ContactProtocols.GetRecordType(recordType);
            this.node = node;
        }

        public KeyValuePair<string, object> ToPair(DataItemState state)
        {
            // Added records use the generated key with the full node. Removals and modifications
            // use the device key, and a removal sends only the empty-parameter marker. Any other
            // state throws NotSupportedException.
            switch (state)
            {
                case DataItemState.Added:
                    {
                        return new KeyValuePair<string, object>(this.KeyAdd, this.ToNode());
                    }
                case DataItemState.Removed:
                    {
                        return new KeyValuePair<string, object>(this.KeyModify, ContactProtocols.EmptyParameterString);
                    }
                case DataItemState.Modified:
                    {
                        return new KeyValuePair<string, object>(this.KeyModify, this.ToNode());
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        virtual protected NSDictionary ToNode()
        {
            if (this.node == null)
                this.node = new NSDictionary();
            this.node.TrySetValue(ContactProtocols.RecordEntityNameKey, ContactProtocols.GetRecordType(this.recordType));
            return this.node;
        }

        public string KeyAdd
        {
            get
            {
                if (string.IsNullOrEmpty(this.addKey))
                {
                    this.addKey = GeneralKey();
                }
                return addKey;
            }
        }
        public string KeyModify
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }
    }
}
