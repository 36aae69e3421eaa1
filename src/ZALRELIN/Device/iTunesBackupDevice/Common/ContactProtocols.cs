/*
 * Holds the fixed messages and names of the device's contacts sync protocol. It provides
 * ready-made arrays for fetching all records, acknowledging changes and ending the session, plus
 * builders for change and delete commands. It also provides a two-way lookup between record entity
 * names and ContactRecordType, and parsers for the slash-separated record keys. Every command
 * array starts with a message name followed by the contacts namespace. All tables and fixed
 * commands are filled once in the static constructor.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Serialization;
using ZALRELIN.Device.iCloudBackup.Common;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    static class ContactProtocols
    {
        public const string NAMESPACE = "com.apple.Contacts";
        /// <summary>
        /// Sent as the value for a record id in a change message to delete that record, as
        /// CreateDeleteCommand and ContactRecordBase.ToPair do.
        /// </summary>
        public const string EMPTY_PARAM = "___EmptyParameterString___";

        /// <summary>
        /// The properties below return these same instances to every caller, so adding to one
        /// changes it for all later users.
        /// </summary>
        static NSArray mainContactInfoQueryCommand;
        static NSArray ackContactInfoQueryCommand;

        static NSArray finishSessionCommand;

        static Dictionary<string, ContactRecordType> entityName2RecordType;
        static Dictionary<ContactRecordType, string> recordType2EntityName;


        static ContactProtocols()
        {
            entityName2RecordType = new Dictionary<string, ContactRecordType>();
            recordType2EntityName = new Dictionary<ContactRecordType, string>();

            mainContactInfoQueryCommand = new NSArray();
            mainContactInfoQueryCommand.Add("SDMessageGetAllRecordsFromDevice");
            mainContactInfoQueryCommand.Add(NAMESPACE);

            ackContactInfoQueryCommand = new NSArray();
            ackContactInfoQueryCommand.Add("SDMessageAcknowledgeChangesFromDevice");
            ackContactInfoQueryCommand.Add(NAMESPACE);

            // The two dictionaries must stay mirror images, since a type registered in only one
            // breaks the reverse lookup.
            entityName2RecordType.Add("com.apple.contacts.Contact", ContactRecordType.Contact);
            entityName2RecordType.Add("com.apple.contacts.Group", ContactRecordType.Group);

            entityName2RecordType.Add("com.apple.contacts.Email Address", ContactRecordType.EmailAddress);
            entityName2RecordType.Add("com.apple.contacts.Phone Number", ContactRecordType.PhoneNumber);
            entityName2RecordType.Add("com.apple.contacts.Street Address", ContactRecordType.StreetAddress);
            entityName2RecordType.Add("com.apple.contacts.URL", ContactRecordType.Url);
            entityName2RecordType.Add("com.apple.contacts.Related Name", ContactRecordType.RelatedName);
            entityName2RecordType.Add("com.apple.contacts.IM", ContactRecordType.IM);
            entityName2RecordType.Add("com.apple.contacts.Date", ContactRecordType.Date);

            recordType2EntityName.Add(ContactRecordType.Contact, "com.apple.contacts.Contact");
            recordType2EntityName.Add(ContactRecordType.Group, "com.apple.contacts.Group");

            recordType2EntityName.Add(ContactRecordType.EmailAddress, "com.apple.contacts.Email Address");
            recordType2EntityName.Add(ContactRecordType.PhoneNumber, "com.apple.contacts.Phone Number");
            recordType2EntityName.Add(ContactRecordType.StreetAddress, "com.apple.contacts.Street Address");
            recordType2EntityName.Add(ContactRecordType.Url, "com.apple.contacts.URL");
            recordType2EntityName.Add(ContactRecordType.RelatedName, "com.apple.contacts.Related Name");
            recordType2EntityName.Add(ContactRecordType.IM, "com.apple.contacts.IM");
            recordType2EntityName.Add(ContactRecordType.Date, "com.apple.contacts.Date");


            finishSessionCommand = new NSArray();
            finishSessionCommand.Add("SDMessageFinishSessionOnDevice");
            finishSessionCommand.Add(NAMESPACE);
        }

        public static NSArray MainQueryCmd
        {
            get
            {
                return mainContactInfoQueryCommand;
            }
        }
        public static NSArray AckQueryCmd
        {
            get
            {
                return ackContactInfoQueryCommand;
            }
        }

        /// <summary>
        /// The dictionary key under which every record node stores its entity name.
        /// </summary>
        public static string RecordEntityNameKey
        {
            get { return "com.apple.syncservices.RecordEntityName"; }
        }

        public static string EmptyParameterString
        {
            get
            {
                return EMPTY_PARAM;
            }
        }


        public static NSArray FinishCmd
        {
            get { return finishSessionCommand; }
        }


        /// <summary>
        /// Adds and modifies share one layout; only the key passed in tells them apart.
        /// </summary>
        public static NSArray CreateAddMainCmd(string key, NSDictionary entityDic)
        {
            return CreateModifyMainCmd(key, entityDic);
        }

        /// <summary>
        /// Layout: message name, namespace, a dictionary from key to entity, true, and an options
        /// dictionary naming the Contact and Group entities.
        /// </summary>
        public static NSArray CreateModifyMainCmd(string key, NSDictionary entityDic)
        {
            NSArray cmd = new NSArray();
            cmd.Add("SDMessageProcessChanges");
            cmd.Add(NAMESPACE);
            NSDictionary contactDic = new NSDictionary();
            contactDic.Add(key, entityDic);
            cmd.Add(contactDic);
            cmd.Add(true);

            NSDictionary dic = new NSDictionary();
            NSArray entityArray = new NSArray();
            entityArray.Add("com.apple.contacts.Contact");
            entityArray.Add("com.apple.contacts.Group");
            dic.Add("SynCProtXmlLinkEntityNamesKey", entityArray);
            dic.Add("SynCProtXmlLinkAllRecordsOfPulledEntityTypeSentKey", true);
            cmd.Add(dic);

            return cmd;
        }

        public static NSArray CreateDeleteMainCmd(int id)
        {
            return CreateDeleteCommand(id.ToString());
        }

        /// <summary>
        /// A delete sends the id mapped to the empty-parameter marker with no trailing flag or
        /// options; id 42 gives ["SDMessageProcessChanges", NAMESPACE, {"42": marker}].
        /// </summary>
        private static NSArray CreateDeleteCommand(string id)
        {
            NSArray cmd = new NSArray();
            cmd.Add("SDMessageProcessChanges");
            cmd.Add(NAMESPACE);

            NSDictionary id2ParamDic = new NSDictionary();
            id2ParamDic.Add(id, EmptyParameterString);

            cmd.Add(id2ParamDic);
            return cmd;
        }

        public static ContactRecordType GetRecordType(string recordEntityName)
        {
            // Names not in the table give Unknown, while a null name throws from ContainsKey.
            if (entityName2RecordType.ContainsKey(recordEntityName))
                return entityName2RecordType[recordEntityName];
            return ContactRecordType.Unknown;
        }

        public static string GetRecordType(ContactRecordType contactType)
        {
            // Unknown maps to an empty string; any type outside the nine registered ones makes the
            // indexer throw KeyNotFoundException.
            if (contactType == ContactRecordType.Unknown)
                return string.Empty;
            return recordType2EntityName[contactType];
        }

        public static int GetRecordTypeId(ContactRecordType contactType)
        {
            int id = 0;
            // Types without a case, Contact and Unknown among them, give -1, while Group gives 0.
            switch (contactType)
            {
                case ContactRecordType.EmailAddress:
                    id = 4;
                    break;
                case ContactRecordType.Date:
                    id = 12;
                    break;
                case ContactRecordType.Group:
                    id = 0;
                    break;
                case ContactRecordType.IM:
                    id = 13;
                    break;
                case ContactRecordType.PhoneNumber:
                    id = 3;
                    break;
                case ContactRecordType.RelatedName:
                    id = 23;
                    break;
                case ContactRecordType.StreetAddress:
                    id = 5;
                    break;
                case ContactRecordType.Url:
                    id = 22;
                    break;
                default:
                    id = -1;
                    break;
            }
            return id;
        }

        public static bool AnalysisAckRecordKey(string keyStr,out int typeId,out int ownerid,out int id)
        {
            bool result = true;

            typeId = -1;
            ownerid = -1;
            id = -1;

            // The key has the form "type/owner/id", so "3/12/45" gives typeId 3, ownerid 12, id 45
            // and returns true.
            string[] keys = keyStr.Split('/');
            if (keys.Length == 3)
            {
                string key = keys[0];
                if (!int.TryParse(key,out typeId))
                    result = false;

                key = keys[1];
                // Parsing stops at the first part that is not an integer, so "3/x/45" returns
                // false.
                if (result)
                {
                    if (!int.TryParse(key, out ownerid))
                        result = false;
                }

                key = keys[2];
                if (result)
                {
                    if (!int.TryParse(key, out id))
                        result = false;
                }
            }
            // A failure resets all three outputs to -1, so no half-parsed value reaches the
            // caller.
            if (!result)
            {
                typeId = -1;
                ownerid = -1;
                id = -1;
            }

            return result;
        }



        public static bool AnalysisGroupRecordKey(string keyStr, out int groupId)
        {
            // A two-part group key has its first part ignored and its second parsed, so "a/7"
            // gives groupId 7.
            string[] keys = keyStr.Split('/');

            groupId = -1;
            bool result = true;
            if (keys.Length == 2)
            {
                string key = keys[1];
                if (!int.TryParse(key, out groupId))
                    result = false;
            }

            // A second part that is not an integer, as in "a/x", returns false with groupId -1.
            if (!result)
            {
                groupId = -1;
            }
            return result;
        }
    }
}
