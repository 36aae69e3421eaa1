/*
 * Represents a whole contact. FromNode copies names, notes, company details, pronunciations, image
 * and birthday out of the device dictionary. ToNode writes them back into that same dictionary, so
 * keys this class does not model stay in it. SmartSetString picks the setter for each string by
 * whether the device already sent that key.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    class ContactRecord : ContactRecordBase
    {
        public string fullName;
        public ContactName name;
        public string formalName;
        public byte[] pictureData;
        public string prefix;
        public string suffix;
        public string note;
        public string nickname;
        public string jobTitle;
        public string company;
        public string department;
        public DateTime birthday;
        /// <summary>
        /// birthday is a DateTime and cannot be null, so this flag marks whether it holds a real
        /// value.
        /// </summary>
        public bool hasBirthday;
        public string givenPronunciation;
        public string familyPronunciation;
        public string accountname;
        public string picture;
        public DateTime createTime;
        public DateTime modifyTime;
        public int nameid;
        public string ringTone;
        public string middlePronunciation;

        public bool favorited;

        public ContactRecord()
        {
            // A new record gets a random id, which RefreshKey later replaces with the id from the
            // device key.
            Random rd = new Random();
            this.id = rd.Next();
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            // A contact key is a bare integer such as "57"; any other form makes int.Parse throw
            // FormatException.
            id = int.Parse(keyStr);
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);

            this.name.First = node.TryGetString("first name");
            this.name.Middle = node.TryGetString("middle name");
            this.name.Last = node.TryGetString("last name");

            this.note = node.TryGetString("notes");
            this.nickname = node.TryGetString("nickname");
            this.suffix = node.TryGetString("suffix");
            // The device's "title" key holds the name prefix.
            this.prefix = node.TryGetString("title");

            if (node.ContainsKey("image"))
                pictureData = (byte[])node["image"];

            this.jobTitle = node.TryGetString("job title");
            this.company = node.TryGetString("company name");
            this.department = node.TryGetString("department");
            this.familyPronunciation = node.TryGetString("last name yomi");
            this.givenPronunciation = node.TryGetString("first name yomi");

            // The presence of the key, not its value, sets hasBirthday; the value must then be a
            // DateTime or the cast throws.
            this.hasBirthday = node.ContainsKey("birthday");
            if (this.hasBirthday)
            {
                this.birthday = (DateTime)node["birthday"];
            }
        }

        public override object Clone()
        {
            ContactRecord record = (ContactRecord)base.Clone();
            return record;
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();

            SmartSetString(node, "first name", this.name.First);
            SmartSetString(node, "last name", this.name.Last);
            SmartSetString(node, "last name yomi", this.familyPronunciation);
            SmartSetString(node, "first name yomi", this.givenPronunciation);
            // Unlike the other strings, middle name goes through TrySetString whether or not the
            // key exists.
            node.TrySetString("middle name", this.name.Middle);

            // With no picture the "image" key is removed, so an image read earlier is not sent
            // back.
            if (pictureData != null)
                node.TrySetValue("image", pictureData);
            else if (node.ContainsKey("image"))
                node.Remove("image");

            SmartSetString(node, "notes", this.note);
            SmartSetString(node, "nickname", this.nickname);
            SmartSetString(node, "suffix", this.suffix);
            SmartSetString(node, "title", this.prefix);
            SmartSetString(node, "job title", this.jobTitle);
            SmartSetString(node, "company name", this.company);
            SmartSetString(node, "department", this.department);
            // The birthday follows the same rule: a cleared flag deletes the key from the node.
            if (this.hasBirthday)
                node.TrySetValue("birthday", this.birthday);
            else if (node.ContainsKey("birthday"))
                node.Remove("birthday");

            return node;
        }

        private void SmartSetString(NSDictionary node, string key, string value)
        {
            // An existing key is written through TrySetValue, and a missing one through
            // TrySetNotNullString.
            if (node.ContainsKey(key))
            {
                node.TrySetValue(key, value);
            }
            else
            {
                node.TrySetNotNullString(key, value);
            }
        }
    }
}
