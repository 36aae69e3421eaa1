/*
 * Loads contacts from a device PIM SQLite database under an unzipped backup folder into a
 * ContactManager, as an AsyncTask. The constructor picks the database path from the version, and
 * OnWork checks that the file exists before calling LoadContact. LoadContact clears the manager's
 * contacts, groups and accounts, then uses a ContactOperation to read the contacts.
 * ContactOperation opens one SqliteHelper and reads the Contact table; for each row it runs a
 * fixed series of ContactSql queries through SqliteMethods to fill names, dates, organization,
 * notes, phones, emails, websites, addresses, IM entries and the photo. The helper stays open for
 * the whole read and is closed when the using block disposes the operation.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Common.Data;
using DORLAVIO.Localization;

using Mono.Data.Sqlite;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// The callback and user state go to the base class. OnWork returns true only when the database
    /// exists and LoadContact finishes without throwing.
    /// </summary>
    internal class LoadContactDBTask : AsyncTask
    {
        /// <summary>
        /// Stores the owner, version and root, then builds dbPath from the root, a version-specific
        /// directory and 2-pim.db. Only VersionKind.V10_3_1 selects the _startup_data directory;
        /// every other version value falls to DB_DIR_below10_3_1. Nothing is opened here, so a
        /// wrong path only shows up when OnWork runs.
        /// </summary>
        public LoadContactDBTask(ContactManager owner, string unzipPath, VersionKind version, SyncCompletedHandler callback, object userState)
            : base(callback, userState)
        {
            this.owner = owner;
            this.version = version;
            this.rootPath = unzipPath;

            string dbDir = string.Empty;

            if (version == VersionKind.V10_3_1)
            {
                dbDir = DB_DIR_10_3_1;
            }
            else
            {
                dbDir = DB_DIR_below10_3_1;
            }

            // For unzipPath "backup" and V10_3_1 this joins backup,
            // S/settings/accounts/1000/_startup_data/sysdata/pim/db and 2-pim.db. Path.Combine
            // keeps the inner forward slashes as written.
            dbPath = Path.Combine(this.rootPath, Path.Combine(dbDir, CONTACT_DB_FILENAME));
        }

        /// <summary>
        /// A missing database returns false without clearing or touching the owner's lists or sync
        /// states. ContactOperation's constructor checks for the file again.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool fileexist = File.Exists(dbPath);
            if (fileexist)
            {
                return LoadContact();
            }
            return false;
        }

        /// <summary>
        /// Replaces the owner's data wholesale. The ContactOperation is created before the lists
        /// are cleared, so if its constructor throws, the old contacts remain. Any later exception
        /// leaves the lists cleared or only partly filled. In every case owner.SyncState ends
        /// Completed, but Contacts.SyncState is set only on success.
        /// </summary>
        private bool LoadContact()
        {
            try
            {
                using (var access = new ContactOperation(this, this.owner))
                {
                    // Groups and accounts are emptied and marked Completed with nothing loaded
                    // into them; only contacts come from the database.
                    this.owner.Contacts.ListClear();
                    this.owner.Groups.ListClear();
                    this.owner.Accounts.Clear();

                    this.owner.Accounts.SyncState = SyncState.Completed;
                    this.owner.Groups.SyncState = SyncState.Completed;

                    // GetContacts catches its own read errors, so the catch below is reached by
                    // failures outside the reading, such as in the helper's construction, the
                    // owner's list operations or disposal.
                    List<Contact> contacts = access.GetContacts();
                    foreach (Contact contact in contacts)
                    {
                        this.owner.Contacts.ListAdd(contact);
                        contact.AcceptChanges();
                    }
                }

                this.owner.Contacts.SyncState = SyncState.Completed;
                this.owner.SyncState = SyncState.Completed;
                return true;
            }
            catch
            {
                this.owner.SyncState = SyncState.Completed;
                return false;
            }
        }

        /// <summary>
        /// ContactOperation reads this to check for the database file and to open it.
        /// </summary>
        public string ContactDBPath { get { return dbPath; } }
        public string RootPath { get { return rootPath; } }

        private class ContactOperation : IDisposable
        {
            /// <summary>
            /// Throws ArgumentException when the database file is absent, before any helper is
            /// created, so nothing is left to close in that case.
            /// </summary>
            public ContactOperation(LoadContactDBTask task, ContactManager manager)
            {
                if (!File.Exists(task.ContactDBPath))
                {
                    throw new ArgumentException("The path of ContactDB does't exit!");
                }
                this.manager = manager;
                this.task = task;
                this.contactsHelper = new SqliteHelper(task.ContactDBPath);
                this.accountNameList = new List<string>();
            }

            /// <summary>
            /// Runs only for an operation that was never disposed. Dispose(false) closes the helper
            /// in the same way Dispose(true) does.
            /// </summary>
            ~ContactOperation()
            {
                Dispose(false);
            }

            /// <summary>
            /// SuppressFinalize after closing keeps the finalizer from running Dispose a second
            /// time.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Closes the helper at most once: it is set to null after Close, so a repeated call
            /// does nothing. The disposing flag does not change what is released.
            /// </summary>
            public void Dispose(bool disposing)
            {
                if (this.contactsHelper != null)
                {
                    this.contactsHelper.Close();
                    this.contactsHelper = null;
                }
            }

            public List<Contact> GetContacts()
            {
                List<Contact> contacts = new List<Contact>();
                // Errors while reading are swallowed. A contact that fails to convert is skipped on
                // its own and the rest still load, so a failure can yield a partial list.
                try
                {
                    System.Data.DataRowCollection drcontacts = SqliteMethods.GetDatarows
                        (this.contactsHelper, ContactSql.CONTACTS);
                    // A null row collection leaves the returned list empty.
                    if (drcontacts != null)
                    {
                        foreach (System.Data.DataRow dr in drcontacts)
                        {
                            try
                            {
                                // A throw anywhere in ConvertToContact drops this whole contact.
                                // This includes SetContactDate, SetOrganization,
                                // SetNormalProperties and GetImageData, which have no catches of
                                // their own.
                                Contact contact = ConvertToContact(dr);
                                contacts.Add(contact);
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
                catch (Exception)
                {

                }
                return contacts;
            }


            /// <summary>
            /// Fills the name parts from the attribute rows of the given kind; ConvertToContact
            /// calls it with PropertyKind.name. Each row's subkind picks the field, and a later row
            /// with the same subkind overwrites an earlier one. Nicknames are the exception: they
            /// accumulate, and empty ones are skipped. Rows whose subkind is none, or any subkind
            /// without a branch, are ignored. A failing row is skipped on its own.
            /// </summary>
            private void SetPhoneNames(Contact item, PropertyKind kind)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", item.Id));
                listparams.Add(new SqliteParameter("kind", kind.ToString()));

                System.Data.DataRowCollection drcs = SqliteMethods.GetDatarows(this.contactsHelper, ContactSql.CONTACT_NAME, listparams.ToArray());
                if (drcs != null)
                {
                    foreach (System.Data.DataRow dr in drcs)
                    {
                        try
                        {
                            SubKind subkind = GetSubKind(dr);
                            string name = BBS10Util.SafeGetStr(dr, "name");
                            string pronunciation = BBS10Util.SafeGetStr(dr, "pronunciation");

                            if (subkind == SubKind.surname)
                            {
                                 item.FamilyName = name;
                            }
                            else if (subkind == SubKind.given)
                            {
                                item.GivenName = name;
                            }
                            else if(subkind == SubKind.middle)
                            {
                                item.MiddleName = name;
                            }
                            else if (subkind == SubKind.prefix)
                            {
                                item.Prefix = name;
                            }
                            else if (subkind == SubKind.suffix)
                            {
                                item.Suffix = name;
                            }
                            else if (subkind == SubKind.nickname)
                            {
                                if (!string.IsNullOrEmpty(name))
                                {
                                    item.NickNames.Add(name);
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
            }

            /// <summary>
            /// Adds one DateProperty per date row, labelled by its subkind through SetLabel, where
            /// an empty subkind becomes the localized Other. There is no per-row catch, so a value
            /// that Convert.ToDateTime cannot convert throws out to GetContacts, and the contact is
            /// skipped.
            /// </summary>
            private void SetContactDate(Contact item)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", item.Id));

                System.Data.DataRowCollection drcs = SqliteMethods.GetDatarows(this.contactsHelper, ContactSql.CONTACT_DATE, listparams.ToArray());
                if (drcs != null)
                {
                    foreach (System.Data.DataRow dr in drcs)
                    {
                        string strlabel = BBS10Util.SafeGetStr(dr, "subkind");
                        string label = SetLabel(strlabel);

                        // When the converted value has unspecified kind, ToLocalTime treats it as
                        // UTC, and ToUniversalTime converts it back. This normally yields the same
                        // clock time marked as UTC; for example, a stored midnight stays midnight.
                        DateTime datetime = Convert.ToDateTime(dr["birthday"]).ToLocalTime();
                        DateTime utc = datetime.ToUniversalTime();
                        Contact.DateProperty dateItem = new Contact.DateProperty(label, utc);
                        item.Dates.Add(dateItem);
                    }
                }
            }

            /// <summary>
            /// Maps a null or empty label to the localized Other text. Every resulting label is
            /// registered with manager.Labels for all property types before it is returned,
            /// including labels that repeat.
            /// </summary>
            private string SetLabel(string label)
            {
                string value = string.Empty;
                if (string.IsNullOrEmpty(label))
                {
                    value = ML.GetText("INF_Other", "Other");
                }
                else
                {
                    value = label;
                }

                manager.Labels.CheckAdd(value, PropertyLabelType.ALL);
                return value;
            }

            /// <summary>
            /// Builds a property of type T through Activator, passing label and value to its
            /// constructor. T needs a public constructor taking two strings, or this throws. The
            /// label comes from the label column, except for email and website, which take it from
            /// subkind. For example, an email row with subkind work gets the label work, and one
            /// with an empty subkind gets the localized Other.
            /// </summary>
            private T ConvertToNormalItem<T>(System.Data.DataRow row, PropertyKind kind)
            {
                T item;

                string label = BBS10Util.SafeGetStr(row,"label");
                if (kind == PropertyKind.website || kind == PropertyKind.email)
                {
                    label = BBS10Util.SafeGetStr(row, "subkind");
                }
                label = SetLabel(label);
                string value = BBS10Util.SafeGetStr(row,"value");
                item = (T)Activator.CreateInstance(typeof(T), new object[] { label, value });
                return item;
            }

            /// <summary>
            /// Parses the subkind column by enum member name. An empty string, a different case
            /// such as Work for work, or an unknown name makes Enum.Parse throw, and the result
            /// stays none. A numeric string parses as that value, so 3 gives bbm_pin, which makes
            /// the order of SubKind members matter.
            /// </summary>
            private SubKind GetSubKind(System.Data.DataRow row)
            {
                SubKind subkind = SubKind.none;
                {
                    try
                    {
                        subkind = (SubKind)Enum.Parse(typeof(SubKind), BBS10Util.SafeGetStr(row, "subkind"));
                    }
                    catch (Exception)
                    { }
                }
                return subkind;
            }

            /// <summary>
            /// Adds the attribute rows of one kind to the matching list. Phone and fax both go into
            /// PhoneNumbers, and profile rows join instant messaging in IMAddresses. Instant
            /// messaging rows whose subkind is bbm_pin are left out. The kind is sent as its enum
            /// name, so member names must equal the kind strings stored in ContactAttribute. A kind
            /// without a case adds nothing.
            /// </summary>
            private void SetNormalProperties(Contact contact, PropertyKind kind)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", contact.Id));
                listparams.Add(new SqliteParameter("@kind", kind.ToString()));

                System.Data.DataRowCollection drs = SqliteMethods.GetDatarows(this.contactsHelper, 
                    ContactSql.CONTACT_NAMEPROPERTY, listparams.ToArray());
                if (drs != null)
                {
                    foreach (System.Data.DataRow dr in drs)
                    {
                        SubKind subkind = GetSubKind(dr);
                        switch (kind)
                        {
                            case PropertyKind.phone:
                                Contact.NormalProperty phoneItem = ConvertToNormalItem<Contact.NormalProperty>(dr, kind);
                                contact.PhoneNumbers.Add(phoneItem);
                                break;
                            case PropertyKind.fax:
                                Contact.NormalProperty faxItem = ConvertToNormalItem<Contact.NormalProperty>(dr, kind);
                                contact.PhoneNumbers.Add(faxItem);
                                break;
                            case PropertyKind.email:
                                Contact.NormalProperty emailItem = ConvertToNormalItem<Contact.NormalProperty>(dr, kind);
                                contact.Emails.Add(emailItem);
                                break;
                            case PropertyKind.instant_messaging:
                                if (subkind != SubKind.bbm_pin)
                                {
                                    Contact.IMProperty imItem = ConvertToNormalItem<Contact.IMProperty>(dr, kind);
                                    contact.IMAddresses.Add(imItem);
                                }
                                break;
                            case PropertyKind.profile:
                                Contact.IMProperty profileItem = ConvertToNormalItem<Contact.IMProperty>(dr, kind);
                                contact.IMAddresses.Add(profileItem);
                                break;
                            case PropertyKind.website:
                                Contact.NormalProperty websiteItem = ConvertToNormalItem<Contact.NormalProperty>(dr, kind);
                                contact.Websites.Add(websiteItem);
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Collapses all organization rows into at most one OrganizationProperty labelled with
            /// the localized Work. For each of company, department and title, the last row with
            /// that subkind wins, and other subkinds are ignored. If all three end up empty,
            /// nothing is added.
            /// </summary>
            private void SetOrganization(Contact item)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", item.Id));

                System.Data.DataRowCollection drs = SqliteMethods.GetDatarows(this.contactsHelper, ContactSql.CONTACT_ORGNANIZATION, listparams.ToArray());
                if (drs != null)
                {
                    string company = string.Empty;
                    string department = string.Empty;
                    string title = string.Empty;
                    foreach (System.Data.DataRow dr in drs)
                    {
                        SubKind subkind = GetSubKind(dr);
                         string value = BBS10Util.SafeGetStr(dr,"value");
                        switch (subkind)
                        {
                            case SubKind.org_name:
                                company = value;
                                break;

                            case SubKind.department:
                                department = value;
                                break;

                            case SubKind.title:
                                title = value;
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(company) || !string.IsNullOrEmpty(department)
                        || !string.IsNullOrEmpty(title))
                    {
                        Contact.OrganizationProperty orgItem = new Contact.OrganizationProperty
                            (ML.GetText("INF_Work","Work"), company, string.Empty);

                        orgItem.Title = title;
                        orgItem.Department = department;
                        item.Organizations.Add(orgItem);
                    }
                }
            }

            /// <summary>
            /// Adds one AddressProperty per postal address row. The label is the raw subkind, which
            /// the query aliases to label. Unlike other properties, it does not pass through
            /// SetLabel, so it is neither defaulted to Other nor registered in manager.Labels.
            /// </summary>
            private void SetAddresses(Contact contact)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", contact.Id));

                System.Data.DataRowCollection drs = SqliteMethods.GetDatarows(this.contactsHelper, ContactSql.CONTACT_ADDRESS, listparams.ToArray());
                if (drs != null)
                {
                    foreach (System.Data.DataRow dr in drs)
                    {
                        string strlabel = BBS10Util.SafeGetStr(dr, "label");

                        Contact.AddressProperty adsItem = new Contact.AddressProperty(strlabel);
                        adsItem.Country = BBS10Util.SafeGetStr(dr, "country");
                        adsItem.Province = BBS10Util.SafeGetStr(dr, "region");
                        adsItem.City = BBS10Util.SafeGetStr(dr, "city");
                        // The two address lines are joined with no separator, so Line A and Line B
                        // give Line ALine B.
                        adsItem.Street = BBS10Util.SafeGetStr(dr, "address") + BBS10Util.SafeGetStr(dr, "address1");
                        adsItem.PostalCode = BBS10Util.SafeGetStr(dr, "postalcode");
                        contact.Addresses.Add(adsItem);
                    }
                }
            }

            /// <summary>
            /// Loads the photo from the last returned photo row only. The stored path is cut to its
            /// file name and looked for under rootPath, first in CONTACTPHOTODATAPATH_below10_3_1
            /// and then in CONTACTPHOTODATAPATH_10_3_1, whatever the version. If neither file
            /// exists, PictureData is left unset.
            /// </summary>
            private void GetImageData(Contact item)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", item.Id));

                System.Data.DataRowCollection drs = SqliteMethods.GetDatarows(this.contactsHelper, ContactSql.CONTACT_PHOTODATA, listparams.ToArray());
                if (drs != null && drs.Count > 0)
                {
                    System.Data.DataRow dr = drs[drs.Count - 1];
                    if (dr != null)
                    {
                        string filePath = BBS10Util.SafeGetStr(dr,"path");
                        string pathSuffix = Path.GetFileName(filePath);
                        string photoPath = string.Empty;

                        if (!string.IsNullOrEmpty(pathSuffix))
                        {
                            photoPath = Path.Combine(task.rootPath, Path.Combine(CONTACTPHOTODATAPATH_below10_3_1, pathSuffix));
                            if (!File.Exists(photoPath))
                            {
                                photoPath = Path.Combine(task.rootPath, Path.Combine(CONTACTPHOTODATAPATH_10_3_1, pathSuffix));
                            }
                            if (File.Exists(photoPath))
                            {
                                // Errors opening or reading the file are not caught here, so they
                                // drop the contact in GetContacts. The buffer is sized to the file
                                // length and filled by a single Read call.
                                using (FileStream fs = File.Open(photoPath, FileMode.Open))
                                {
                                    item.PictureData = new byte[fs.Length];
                                    fs.Read(item.PictureData, 0, (int)fs.Length);
                                    fs.Close();
                                }
                            }
                        }
                    }
                }
            }

            private void SetNote(Contact contact, PropertyKind kind)
            {
                List<SqliteParameter> listparams = new List<SqliteParameter>();
                listparams.Add(new SqliteParameter("@id", contact.Id));

                listparams.Add(new SqliteParameter("@kind", kind.ToString()));

                System.Data.DataRowCollection drs = SqliteMethods.GetDatarows(this.contactsHelper, 
                    ContactSql.CONTACT_NOTE, listparams.ToArray());
                if (drs != null)
                {
                    foreach (System.Data.DataRow dr in drs)
                    {
                        string str = BBS10Util.SafeGetStr(dr, "note");
                        if (!string.IsNullOrEmpty(str))
                        {
                            contact.Notes.Add(str);
                        }
                    }
                }
            }

            /// <summary>
            /// Joins the name parts with single spaces and trims the ends. When
            /// BBS10Util.GetSystemMetrics(42) returns non-zero, the family name comes first;
            /// otherwise the given name does. A middle name sits between them when present. For
            /// example, given G and family F with no middle give G F, or F G in the other order. An
            /// empty given name with middle M gives M F, because Trim removes the leading space.
            /// </summary>
            private string GetFullName(Contact item)
            {
                if (BBS10Util.GetSystemMetrics(42) !=0)
                {
                    if (!string.IsNullOrEmpty(item.MiddleName))
                    {
                        return string.Format("{0} {1} {2}", item.FamilyName, item.MiddleName, item.GivenName).Trim();
                    }
                    return string.Format("{0} {1}", item.FamilyName, item.GivenName).Trim();
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.MiddleName))
                    {
                        return string.Format("{0} {1} {2}", item.GivenName, item.MiddleName, item.FamilyName).Trim();
                    }
                    return string.Format("{0} {1}", item.GivenName, item.FamilyName).Trim();
                }
            }

            /// <summary>
            /// Builds one contact from a Contact row. Id must be set first because every follow-up
            /// query filters by it. SetPhoneNames must run before GetFullName, which reads the
            /// parts it fills. A DBNull createTime or modifyTime becomes DateTime.MinValue; any
            /// other non-DateTime value throws InvalidCastException, and the contact is skipped.
            /// </summary>
            private Contact ConvertToContact(System.Data.DataRow row)
            {
                Contact item = new Contact(manager);
                item.Id = BBS10Util.SafeGetInt(row,"id");
                item.CreateTime = (row["createTime"] is DBNull) ? DateTime.MinValue : (DateTime)(row["createTime"]);
                item.ModifiedTime = (row["modifyTime"] is DBNull) ? DateTime.MinValue : (DateTime)(row["modifyTime"]);
  
                SetPhoneNames(item, PropertyKind.name);
                item.FullName = GetFullName(item);
                SetContactDate(item);
                SetOrganization(item);
                SetNote(item, PropertyKind.note);
                SetNormalProperties(item, PropertyKind.phone);
                SetNormalProperties(item, PropertyKind.fax);
                SetNormalProperties(item, PropertyKind.email);
                SetNormalProperties(item, PropertyKind.website);
                SetAddresses(item);
                SetNormalProperties(item, PropertyKind.instant_messaging);
                SetNormalProperties(item, PropertyKind.profile);
                GetImageData(item);
                item.AcceptChanges();
                return item;
            }

            /// <summary>
            /// The open connection wrapper for the whole load; it is null once disposed.
            /// </summary>
            private SqliteHelper contactsHelper;
            /// <summary>
            /// Each new Contact is created against this manager, and labels are registered on it.
            /// </summary>
            private ContactManager manager;
            private List<ContactAccountRecord> allAccounts;
            private LoadContactDBTask task;
            private List<string> accountNameList;
            private int otherAccountCount;
        }

        /// <summary>
        /// Names used as the kind parameter must spell the stored ContactAttribute kind exactly; a
        /// renamed member would make its query match no rows.
        /// </summary>
        private enum PropertyKind
        {
            date,
            email,
            fax,
            instant_messaging,
            name,
            org_affiliation,
            phone,
            profile,
            note,
            website
        }


        /// <summary>
        /// Each load runs the CONTACTS query once, plus twelve queries per contact in
        /// ConvertToContact.
        /// </summary>
        private static class ContactSql
        {
            /// <summary>
            /// createTime is read from next_enhancement and modifyTime from modification_date;
            /// ConvertToContact casts both to DateTime.
            /// </summary>
            public static string CONTACTS =
                @"select Contact.id as id, Contact.next_enhancement as createTime, Contact.modification_date as modifyTime from Contact";
            public static string CONTACT_NAME =
                "select value as name, normalized_value as pronunciation, subkind from ContactAttribute"
                + " where contact_id =@id and kind=@kind";
            public static string CONTACT_DATE =
                "select value as birthday, subkind from ContactAttribute"
                + " where contact_id =@id and kind ='date'";
            public static string CONTACT_ORGNANIZATION =
                "select value, subkind from ContactAttribute"
                + " where contact_id =@id and kind ='org_affiliation'";
            public static string CONTACT_NAMEPROPERTY =
                "select label, value ,subkind from ContactAttribute"
                + " where contact_id =@id and kind=@kind";

            /// <summary>
            /// subkind is aliased to label, which SetAddresses uses as the address label.
            /// </summary>
            public static string CONTACT_ADDRESS =
                "select country, region, city, line1 as address, line2 as address1, subkind as label, post_code as postalcode" 
                + " from ContactPostalAddress"
                + " where contact_id=@id";
            /// <summary>
            /// This can return several rows; GetImageData uses only the last.
            /// </summary>
            public static string CONTACT_PHOTODATA =
                "select photo_path_small as path from ContactPhoto"
                + " where contact_id=@id";

            public static string CONTACT_NOTE =
                "select value as note from ContactAttribute"
                + " where contact_id =@id and kind=@kind";
        }

        /// <summary>
        /// Member names must match the stored subkind strings for GetSubKind to parse them. none is
        /// first, so it has the value 0 and is the result whenever parsing fails.
        /// </summary>
        private enum SubKind
        {
            none,
            aim,
            anniversary,
            bbm_pin,
            birthday,
            department,
            detail,
            facebook,
            given,
            google_talk,
            home,
            jobber,
            middle,
            mobile,
            msn,
            nickname,
            org_name,
            other,
            personal,
            prefix,
            skype,
            suffix,
            surname,
            title,
            tsx,
            twitter,
            work,
            yahoo_messenger
        }
        /// <summary>
        /// Thin wrappers over SqliteHelper.ExecuteDataTable. The overloads without parameters pass
        /// null, so the helper's plain overload is used.
        /// </summary>
        private class SqliteMethods
        {
            public SqliteMethods()
            {

            }

            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, string param)
            {
                return GetObjList(sqlHelper, sql, null, param);
            }

            /// <summary>
            /// Collects one named column from every row, returning an empty list when there are no
            /// rows. A null table throws ArgumentException carrying the SQL text. A column name
            /// that is not in the table makes the DataRow indexer throw.
            /// </summary>
            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, SqliteParameter[] sqlParams, string param)
            {
                List<object> objList = new List<object>();
                System.Data.DataTable dt;
                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                { dt = sqlHelper.ExecuteDataTable(sql); }
                if (dt != null)
                {
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            objList.Add(dr[param]);
                        }
                    }
                    return objList;
                }
                else
                {
                    throw new ArgumentException("获取列表失败！: " + sql);
                }
            }

            public static System.Data.DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql)
            {
                return GetDatarows(sqlHelper, sql, null);
            }

            /// <summary>
            /// Returns the rows, or null when the table or its Rows is null. Every caller in
            /// ContactOperation checks for null before looping.
            /// </summary>
            public static System.Data.DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql, SqliteParameter[] sqlParams)
            {
                System.Data.DataTable dt;
                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                { dt = sqlHelper.ExecuteDataTable(sql); }
                if (dt != null && dt.Rows != null)
                {
                    return dt.Rows;
                }
                return null;
            }

        }
        /// <summary>
        /// These paths are relative to the unzipped root. The constructor picks the database
        /// directory by version, while GetImageData tries both photo directories in turn.
        /// </summary>
        const string DB_DIR_below10_3_1 = @"S/settings/accounts/1000/sysdata/pim/db";
        const string DB_DIR_10_3_1 = @"S/settings/accounts/1000/_startup_data/sysdata/pim/db";
        const string CONTACTPHOTODATAPATH_below10_3_1 = @"S/settings/accounts/1000/_startup_data/pimdata/contacts/2";
        const string CONTACTPHOTODATAPATH_10_3_1 = @"S/settings/accounts/1000/pimdata/contacts/2";
        const string CONTACT_DB_FILENAME = "2-pim.db";
        private ContactManager owner;

        /// <summary>
        /// The full path to the database file, fixed in the constructor.
        /// </summary>
        private string dbPath;
        private VersionKind version;
        private string rootPath;
    }
}
