/*
 * Loads the contacts, groups and accounts of an iTunes backup's address-book SQLite database into
 * the manager's lists on a thread-pool thread. ContactManager owns the four lists and one reusable
 * LoadDBTask. Load queues that task, and its OnExecute builds a ContactOperation that opens the
 * contact and image databases. The operation reads accounts first so that contact and group rows
 * can be matched to them by store id, then converts each row together with its multi-value
 * properties. The task then refills the manager's lists and marks them Synced, while the manager's
 * syncState moves from Syncing to Synced or Aborted. Completion handlers run once at the end of
 * every run and are then dropped; ContactSql holds the queries and SqliteMethods wraps row
 * fetching.
 */
using System;
using System.Collections.Generic;
using Syromex.IOSDatabase.Photos;
using System.Diagnostics;
using ContactLabelType = ZALRELIN.Device.iCloudBackup.ContactLabelType;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Holds one set of lists for the device's whole lifetime. Each Load clears and refills these
    /// same instances in place, so references handed out through the properties keep pointing at
    /// the current data after a reload.
    /// </summary>
    internal class ContactManager : IContactManager, IDisposable, IMobileReadSync, IMobilePrepareSaveSync
    {
        public const int DOWN_DELAY_UPDATETIME = 500;

        /// <summary>
        /// The four lists are assigned only in the constructor and are never replaced. A load only
        /// clears and refills them.
        /// </summary>
        ContactList contacts;
        ContactGroupList groups;
        ContactAccountList accounts;
        ContactPropertyLabelList labels;
        /// <summary>
        /// Load writes this on the caller's thread and LoadDBTask writes it on a pool thread. No
        /// lock guards it, so a reader may briefly see Syncing after a run has already started
        /// filling lists.
        /// </summary>
        SyncState syncState;
        iTunesBackupDevice device;
        internal int lastDownLoadTime;

        /// <summary>
        /// Groups and contacts get this manager so their items can reach it, and accounts and
        /// contacts get the device. No database is opened until Load runs.
        /// </summary>
        public ContactManager(iTunesBackupDevice device)
        {
            this.device = device;
            accounts = new ContactAccountList(device);
            groups = new ContactGroupList(this);
            contacts = new ContactList(this, device);
            labels = new ContactPropertyLabelList();
        }

        ~ContactManager()
        {
            this.Dispose(false);
        }


        public void Close() { }

        /// <summary>
        /// Follows the standard dispose pattern. SuppressFinalize keeps the finalizer from calling
        /// Dispose(false) after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Created on the first Load and reused by every later call, so all callers share one task
        /// object and its list of completion handlers.
        /// </summary>
        ContactManager.LoadDBTask loadTask;

        /// <summary>
        /// Sets syncState to Syncing, then takes one of three paths. On first use it creates and
        /// queues the task. If the shared task is still running, it only adds the caller's handler
        /// so that run notifies it. Otherwise it adds the handler and queues the same task again.
        /// Every path returns the shared task, so callers cannot tell a fresh run from a joined one
        /// by the return value.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Syncing;
            // On the first call the handler goes in through the constructor rather than through
            // SyncComplete, so it is not added twice.
            if (loadTask == null)
            {
                loadTask = new LoadDBTask(this, device, completed, userState);
                System.Threading.ThreadPool.QueueUserWorkItem(state => loadTask.Execute());
                return loadTask;
            }

            // A run still in progress is joined instead of being started a second time. Its
            // FireComplete reaches this handler along with the others.
            if (syncState == SyncState.Syncing && !loadTask.IsCompleted)
            {
                loadTask.SyncComplete += completed;
                return loadTask;
            }

            // The previous run has finished and cleared its handlers in SyncCompleted. The new
            // handler is therefore added before the task is queued again, or the rerun would
            // notify nobody.
            loadTask.SyncComplete += completed;

            bool result = System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                loadTask.Execute();
            });

            return loadTask;
        }

        public IAsyncTask LoadCount(SyncCompletedHandler callback)
        {
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

	public iTunesBackupDevice Device
	{
		get { return this.device; }
	}
	public SyncState SyncState
	{
		get { return this.syncState; }
	}

	/// <summary>
	/// Sums the three lists' versions, so a change in any single list's version changes the result.
	/// For example, versions 2, 3 and 4 give 9, and bumping only the groups to 4 gives 10.
	/// </summary>
	public int SyncVersion
	{
		get { return this.accounts.SyncVersion + this.groups.SyncVersion + this.contacts.SyncVersion; }
	}

	/// <summary>
	/// Reports Load and Save as supported to consumers of the interface.
	/// </summary>
	public MobileSyncSupports SyncSupports
	{
		get { return MobileSyncSupports.Load | MobileSyncSupports.Save; }
	}

	/// <summary>
	/// Flags telling IContactManager consumers which contact fields this backup source can hold:
	/// creation and modification times, custom ringtone, picture, dates and group membership.
	/// </summary>
	public ContactCapacitabilities Capacitabibities
	{
		get
		{
			return ContactCapacitabilities.ContactCreateTime |
					ContactCapacitabilities.ContactCustomRingtone |
					ContactCapacitabilities.ContactModifyTime |
					ContactCapacitabilities.ContactPicture |
					ContactCapacitabilities.ContactDate |
					ContactCapacitabilities.ContactGroup;
		}
	}

	public ContactAccountList Accounts
	{
		get { return this.accounts; }
	}
	/// <summary>
	/// The explicit interface implementations return the same objects as the public properties,
	/// typed as the interfaces.
	/// </summary>
	IContactAccountList IContactManager.Accounts
	{
		get { return this.accounts; }
	}

	public ContactGroupList Groups
	{
		get { return this.groups; }
	}
	IContactGroupList IContactManager.Groups
	{
		get { return this.groups; }
	}

	public ContactList Contacts
	{
		get { return this.contacts; }
	}
	IContactList IContactManager.Contacts
	{
		get { return this.contacts; }
	}

	public ContactPropertyLabelList Labels
	{
		get { return labels; }
	}
	IContactPropertyLabelList IContactManager.Labels
	{
		get { return this.labels; }
	}

        #region LoadDBAsyncTask
        /// <summary>
        /// Runs one full read of the backup's address book. ContactManager keeps a single instance
        /// and may execute it several times, so each run builds a new ContactOperation and re-reads
        /// all three lists from scratch.
        /// </summary>
        private class LoadDBTask : AsyncExecuteTask, IDisposable
        {
            #region task
            /// <summary>
            /// Per-task lock around the clear-and-read step, so two runs of this reused task cannot
            /// interleave their clearing and reading.
            /// </summary>
            Object syncObj = new Object();

            /// <summary>
            /// Back-reference used to fill the manager's lists and set its syncState from the pool
            /// thread.
            /// </summary>
            ContactManager manager;
            /// <summary>
            /// 设备对象
            /// </summary>
            iTunesBackupDevice device;

            /// <summary>
            /// Hold the rows read by the current run until they are copied into the manager's
            /// lists.
            /// </summary>
            List<Contact> contacts;
            List<ContactGroup> groups;
            List<ContactAccount> accounts;

            ContactOperation operation;

            bool isLoad;
            bool isReDownLoad;

            /// <summary>
            /// Passes no async state object, and hands userState and the first completion handler
            /// to AsyncExecuteTask.
            /// </summary>
            public LoadDBTask(ContactManager mananger, iTunesBackupDevice device,SyncCompletedHandler complete, object userState)
                : base((object)null, userState, complete)
            {
                this.manager = mananger;
                this.device = device;

                contacts = new List<Contact>();
                groups = new List<ContactGroup>();
                accounts = new List<ContactAccount>();
            }

            ~LoadDBTask()
            {
                groups = null;
                accounts = null;
                contacts = null;
            }

            /// <summary>
            /// Clears the manager's lists and reads accounts, contacts and groups under the lock.
            /// It then adds the results to the manager, marks each list Synced, closes the
            /// databases and accepts the changes. Any exception turns the result into Failed and
            /// the manager state into Aborted. FireComplete in the finally block notifies the
            /// handlers on every path.
            /// </summary>
            protected override void OnExecute()
            {
                try
                {
                    // Music mode reports success and Synced without opening any database, which
                    // leaves the lists exactly as the previous load left them.
                    if (device.IsMusicMode)
                    {
                        this.isLoad = true;
                        this.SyncResult = SyncResult.Succeeded;
                        manager.syncState = SyncState.Synced;
                        return;
                    }

                    lock (syncObj)
                    {
                        // Each run gets a new operation. Its constructor throws ArgumentException
                        // when either database file is missing, and the catch below turns that
                        // into a Failed result.
                        operation = new ContactOperation(this, manager, device);

                        // The lists are emptied before reading. After a failed read they are
                        // therefore empty or partly filled, and never still hold the previous
                        // load.
                        manager.Groups.ListClear();
                        manager.Contacts.ListClear();
                        manager.Accounts.Clear();

                        #region load Accounts
                        // Reads accounts for the manager's list. GetContacts and SelectGroups read
                        // them again, without progress, into allAccounts to resolve each row's
                        // store id. SelectAccounts resets its name list on every call, so both
                        // reads give the same names to the same rows in the same order.
                        this.accounts = operation.SelectAccounts(SelectDataKind.All);
                        this.contacts = operation.GetContacts(SelectDataKind.All);
                        this.groups = operation.SelectGroups(SelectDataKind.All);
                        #endregion
                    }

                    // Success is recorded before the lists are filled. An exception later in this
                    // block still overwrites it with Failed in the catch.
                    this.isLoad = true;
                    this.SyncResult = SyncResult.Succeeded;

                    manager.syncState = SyncState.Synced;

                    foreach (ContactAccount i in this.accounts)
                    {
                        ((List<IContactAccount>)manager.Accounts).Add(i);
                    }
                    // Accounts are added through their List view and then marked Synced, the same
                    // way the group and contact lists are marked below.
                    manager.Accounts.SetSyncState(SyncState.Synced);

                    /*强制同步状态*/
                    foreach (ContactGroup i in this.groups)
                    {
                        manager.Groups.ListAdd(i);
                    }
                    manager.groups.SetSyncState(SyncState.Synced);

                    foreach (Contact i in this.contacts)
                    {
                        manager.Contacts.ListAdd(i);
                    }
                    manager.contacts.SetSyncState(SyncState.Synced);

                    // Both database connections are closed before AcceptChanges, which works only
                    // on the in-memory lists.
                    operation.DisconnectDB();

                    // Accepts the freshly added groups and contacts only after every item is in
                    // place.
                    manager.Groups.AcceptChanges();
                    manager.Contacts.AcceptChanges();
                }
                catch (Exception ex)
                {
                    // Every failure ends here: a missing database file, a rethrown contact or
                    // group conversion error, or an error while filling the lists. The message is
                    // kept in ErrorText and logged.
                    this.SyncResult = SyncResult.Failed;
                    this.ErrorText = ex.Message;
                    manager.syncState = SyncState.Aborted;
                    Loger.WriteLine("Read DB Failed：" + this.ErrorText, LogerLevel.Error);
                }
                finally
                {
                    // Runs on success, on failure and on the music-mode early return, so every
                    // registered handler is called once for each run.
                    FireComplete();
                }
            }

            /// <summary>
            /// Lets the base raise the handlers first, then sets the handler field to null, because
            /// a delegate minus itself is null. Load depends on this: it adds the next caller's
            /// handler before each rerun, and stale handlers from earlier runs are never called
            /// again.
            /// </summary>
            protected override void SyncCompleted(SyncCompletedEventArgs e)
            {
                base.SyncCompleted(e);

                //这里需要移除所事件，因为下次启用Task时在注册回调事件
                this.complete -= this.complete;
            }
         
            /// <summary>
            /// Exposes the base task's handler field so that Load can attach callers to a task that
            /// already exists.
            /// </summary>
            public event SyncCompletedHandler SyncComplete
            {
                add
                {
                    this.complete += value;
                }
                remove
                {
                    this.complete -= value;
                }
            }

            #endregion

            #region ContactOperation

            /// <summary>
            /// Chooses which query variant the select and get methods use. OnExecute passes All
            /// everywhere, so the other two variants are not reached from this task.
            /// </summary>
            enum SelectDataKind
            {
                All = 0,
                ExcepectLocal = 1,
                OnlyLocal = 2,
            }

            /// <summary>
            /// Reads one run's data from the two SQLite files. The first contact or group read
            /// fills allAccounts, which then supplies each row's account name and type.
            /// accountNameList and otherAccountCount are scratch state that every SelectAccounts
            /// call resets.
            /// </summary>
            class ContactOperation
            {
                private ZALRELIN.Common.Data.SqliteHelper addressHelper;
                private ZALRELIN.Common.Data.SqliteHelper imageHelper;
                private ContactManager manager;
                List<ContactAccount> allAccounts;
                private LoadDBTask task;
                private List<string> accountNameList;
                private iTunesBackupDevice device;
                private int otherAccountCount;//放在最后的账户项个数

                #region public methods
                /// <summary>
                /// Checks that both the contact database and the image database exist before
                /// opening either. If one is missing, neither helper is created and the
                /// ArgumentException aborts the whole run.
                /// </summary>
                public ContactOperation(LoadDBTask task, ContactManager manager, iTunesBackupDevice device)
                {
                    if (!System.IO.File.Exists(device.BackupDiretoryInfo.ContactDBFullPath) || !System.IO.File.Exists(device.BackupDiretoryInfo.ContactImageDBFullPath))
                    {
                        throw new ArgumentException("The path of ContactDB does't exit!");
                    }
                    addressHelper = new ZALRELIN.Common.Data.SqliteHelper(device.BackupDiretoryInfo.ContactDBFullPath);
                    imageHelper = new ZALRELIN.Common.Data.SqliteHelper(device.BackupDiretoryInfo.ContactImageDBFullPath);
                    this.manager = manager;
                    this.task = task;
                    accountNameList = new List<string>();
                    this.device = device;
                }

                /// <summary>
                /// Picks the person query for the kind, makes sure allAccounts is loaded, and
                /// converts each row with ConvertToContact. Each conversion runs many further
                /// queries for that contact's properties, groups and picture.
                /// </summary>
                public List<Contact> GetContacts(SelectDataKind kind)
                {
                    string sql = string.Empty;
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sql = ContactSql.GetBaseInfo_ABPerson;
                            break;
                        case SelectDataKind.ExcepectLocal:
                            sql = ContactSql.GetInfoExpLocal_ABPerson;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.GetLocalInfo_ABPerson;
                            break;
                    }

                    // Conversion errors are written to Debug and rethrown, so OnExecute
                    // reports the load as Failed.
                    List<Contact> contacts = new List<Contact>();
                    try
                    {
                        // allAccounts is loaded once per operation, before any row needs its
                        // account. If SelectGroups ran first, its copy is reused here.
                        if (allAccounts == null)
                        {
                            allAccounts = SelectAccounts(ContactManager.LoadDBTask.SelectDataKind.All, false);
                        }
                        // A null result means no table came back, and then the method returns an
                        // empty list.
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, sql);

                        int count = 0;
                        if (datas != null)
                        {
                            foreach (System.Data.DataRow row in datas)
                            {
                                count += 1;
                                Contact item = ConvertToContact(row);
                                contacts.Add(item);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Get Contacts: " + ex.Message);
                        throw;
                    }

                    return contacts;
                }

                /// <summary>
                /// The public overload is the one OnExecute calls. It returns the list without
                /// storing it in allAccounts.
                /// </summary>
                public List<ContactAccount> SelectAccounts(SelectDataKind kind)
                {
                    return this.SelectAccounts(kind, true);
                }

                /// <summary>
                /// Chooses the query by iOS major version and kind, then converts each row with
                /// ConvertToAccount. Accounts typed as Other are kept at the end of the list.
                /// Errors are logged and the accounts read so far are returned, so an account
                /// failure does not abort the load.
                /// </summary>
                private List<ContactAccount> SelectAccounts(SelectDataKind kind, bool showProgress)
                {
                    // Resetting both fields makes each call number duplicate names from scratch,
                    // so repeated reads give identical names.
                    accountNameList.Clear();
                    otherAccountCount = 0;
                    string sql = string.Empty;

                    // iOS 4 and earlier use the variants whose syncTag column is a null literal.
                    // For those devices the Facebook check in ConvertToAccount never matches.
                    if (device.DeviceInfo.OSVersionCode.Major <= 4)
                    {
                        switch (kind)
                        {
                            case ContactManager.LoadDBTask.SelectDataKind.All:
                                sql = ContactSql.iOS4_SelectAllAccount;
                                break;
                            case ContactManager.LoadDBTask.SelectDataKind.ExcepectLocal:
                                sql = ContactSql.iOS4_SelectOtherAccount;
                                break;
                            case ContactManager.LoadDBTask.SelectDataKind.OnlyLocal:
                                sql = ContactSql.iOS4_SelectLocalAccount;
                                break;
                        }
                    }
                    else
                    {
                        switch (kind)
                        {
                            case ContactManager.LoadDBTask.SelectDataKind.All:
                                sql = ContactSql.SelectAllAccount;
                                break;

                            case ContactManager.LoadDBTask.SelectDataKind.ExcepectLocal:
                                sql = ContactSql.SelectOtherAccount;
                                break;

                            case ContactManager.LoadDBTask.SelectDataKind.OnlyLocal:
                                sql = ContactSql.SelectLocalAccount;
                                break;
                        }
                    }

                    List<ContactAccount> accounts = new List<ContactAccount>();
                    try
                    {
                        Loger.WriteLine(sql, LogerLevel.Debug);
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, sql);

                        int count = 0;
                        if (datas != null)
                        {
                            foreach (System.Data.DataRow row in datas)
                            {
                                count += 1;
                                ContactAccount item = ConvertToAccount(row);
                                //处理other类型的账户排到最后
                                if (item.Type == DORLAVIO.Localization.ML.GetText("INF_OtherAccount", "Other Account"))
                                {
                                    accounts.Add(item);
                                    otherAccountCount++;
                                }
                                else
                                {
                                    // Other accounts are appended, and every other account is
                                    // inserted just before the block of Others, so both groups
                                    // keep their row order. For example, rows A(Other), B,
                                    // C(Other), D give [A], then [B,A], then [B,A,C], then
                                    // [B,D,A,C]. The Other test compares localized text, which
                                    // matches because GetAccountType builds the text from the same
                                    // key.
                                    accounts.Insert(accounts.Count - otherAccountCount, item);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Unlike the contact and group reads, errors here are only logged, and the
                        // partial list is returned.
                        Loger.WriteLine(ex.Message, LogerLevel.Error);
                    }

                    return accounts;
                }

                /// <summary>
                /// Picks the group query for the kind, makes sure allAccounts is loaded, and
                /// converts each row with ConvertToGroup. Errors are logged and rethrown.
                /// </summary>
                public List<ContactGroup> SelectGroups(SelectDataKind kind)
                {
                    string sql = string.Empty;
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sql = ContactSql.GetGroups_ABGroup;
                            break;

                        case SelectDataKind.ExcepectLocal:
                            sql = ContactSql.SelectExpLocGroups;
                            break;

                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.SelectLocalGroups;
                            break;
                    }

                    List<ContactGroup> groups = new List<ContactGroup>();
                    try
                    {
                        if (allAccounts == null)
                        {
                            allAccounts = SelectAccounts(ContactManager.LoadDBTask.SelectDataKind.All, false);
                        }
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, sql);

                        int count = 0;
                        if (datas != null)
                        {
                            foreach (System.Data.DataRow row in datas)
                            {
                                count += 1;
                                ContactGroup item = ConvertToGroup(row);
                                Loger.WriteLine(item.Id + "---" + item.Name, LogerLevel.Debug);
                                groups.Add(item);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine(ex.Message, LogerLevel.Error);
                        // As in GetContacts, a failure here is rethrown, which makes OnExecute
                        // report Failed and set Aborted.
                        throw (ex);
                    }

                    return groups;
                }

                /// <summary>
                /// Closes each helper once and sets it to null, so a second call does nothing.
                /// </summary>
                public void DisconnectDB()
                {
                    if (this.addressHelper != null)
                    {
                        this.addressHelper.Close();
                        this.addressHelper = null;
                    }
                    if (this.imageHelper != null)
                    {
                        imageHelper.Close();
                        imageHelper = null;
                    }
                }
                #endregion
                #region private methods
                /// <summary>
                /// Builds a group from its row, attaches its account's name and type from
                /// allAccounts, and loads its member ids with one extra query per group. It then
                /// accepts the changes so the group starts unmodified.
                /// </summary>
                private ContactGroup ConvertToGroup(System.Data.DataRow row)
                {
                    string name = IOSUtils.SafeGetStr(row, "Name");
                    Loger.WriteLine(name, LogerLevel.Debug);
                    var item = new ContactGroup(manager, name);
                    item.Id = IOSUtils.SafeGetInt(row, "id");
                    // KeyModify takes the form Group/<id>; for example, id 7 gives Group/7.
                    item.Record.KeyModify = "Group/" + item.Id;
                    item.AccountId = IOSUtils.SafeGetInt(row, "StoreID");
                    // The All account query selects every store used by a group, so a group's
                    // StoreID is expected to be among allAccounts.
                    var account = allAccounts.Find(accounts => accounts.ID == item.AccountId);
                    item.AccountName = account.Name;
                    item.AccountType = account.Type;

                    // The member ids come back as objects, are converted to int and then to
                    // string, and their count becomes MemberCount.
                    string sqlGrpMemCount = string.Format(ContactSql.GetMembersByGroupId_ABGroupMembers, item.Id);
                    var dataGrpMemCount = SqliteMethods.GetObjList(this.addressHelper, sqlGrpMemCount, "id");
                    item.Record.members = dataGrpMemCount.ConvertAll<string>(obj => Convert.ToInt32(obj).ToString());
                    item.MemberCount = dataGrpMemCount.Count;
                    item.AcceptChanges();

                    return item;
                }

                /// <summary>
                /// ABStore 表中: Type = 0，
                /// 5x中同步的账户从当前tunes 中同步可同步的账户包括 Yahoo、Google、Aol3中账户
                /// 其identifier中的信息为 http://... 
                /// </summary>
                private ContactAccount ConvertToAccount(System.Data.DataRow row)
                {
                    // Every account starts as IOS kind. Only the local store switches to Mobile
                    // below.
                    ContactAccount item = new ContactAccount();
                    item.Kind = AccountKind.IOS;

                    item.ID = IOSUtils.SafeGetInt(row, "id");
                    Loger.WriteLine(item.ID.ToString(), LogerLevel.Debug);
                    var Name = IOSUtils.SafeGetStr(row, "Name");
                    var identifier = IOSUtils.SafeGetStr(row, "exIdentify");
                    var type = IOSUtils.SafeGetInt(row, "Type");
                    //查看是否是从iDevice 中同步的账户
                    if (row["syncTag"] != DBNull.Value)
                    {
                        // A syncTag containing both http and facebook skips the type switch. That
                        // account is named through GetAccountName, so a second one becomes
                        // Facebook_1, and it is marked as not accepting new contacts.
                        var tags = row["syncTag"].ToString();
                        if (tags.Contains("http"))
                        {
                            //目前只有Facebook账户是通过这种方式同步下来的
                            if (tags.Contains("facebook"))
                            {
                                item.Type = GetAccountType(AccountType.Facebook);
                                item.Name = GetAccountName("Facebook");
                                item.CanAdd = false;
                                return item;
                            }
                        }
                    }

                    // Store type 0 is the local store and 1 is Exchange. Every other type is
                    // classified by parsing its identifier.
                    switch (type)
                    {
                        case 0://iphone 本地
                            item.Type = GetAccountType(AccountType.Phone);
                            item.Kind = AccountKind.Mobile;
                            // The local store is always named Local and added to the name list
                            // directly, so a later GetAccountName of Local would return Local_1.
                            item.Name = "Local";
                            accountNameList.Add(item.Name);
                            break;
                        case 1://Exchange账户
                            item.Type = GetAccountType(AccountType.Exchange);
                            // Exchange stores are named <Name>_Exchange. GetAccountName adds a
                            // numeric suffix if that name is already taken.
                            item.Name = this.GetAccountName(Name + "_Exchange");
                            break;
                        default://iOS 5.0中。可能为 Yahoo, Aol, Gmail
                            var email = string.Empty;
                            AccountType accountType;
                            try
                            {
                                // An identifier that cannot be cut throws ArgumentException,
                                // including the ArgumentOutOfRangeException from Substring. The
                                // catch below turns it into an Other account with no email.
                                accountType = this.CutIdentifierStr(identifier, out email);
                            }
                            catch (ArgumentException ex)
                            {
                                // An identifier that cannot be parsed leaves the account Other,
                                // like one that is not http, so the later rows are still read.
                                Loger.WriteLine(ex.Message, LogerLevel.Error);
                                accountType = AccountType.Other;
                                email = string.Empty;
                            }
                            item.Type = GetAccountType(accountType);
                            // An account with a parsed email is named by that email. Otherwise the
                            // localized type text is used and numbered if repeated; for example, a
                            // second unparsed store becomes Other Account_1 in the default
                            // language.
                            item.Name = string.IsNullOrEmpty(email) ? this.GetAccountName(item.Type) : email;
                            break;
                    }

                    item.CanAdd = item.Type == ContactManager.LoadDBTask.AccountType.Phone.ToString() ? true : false;

                    return item;
                }

                /// <summary>
                /// Dispatches on the device's major version: 5 uses the 5x parser, and 6 and 7 use
                /// the 6x parser. Any other version gives Other with an empty email.
                /// </summary>
                private AccountType CutIdentifierStr(string identifier, out string email)
                {
                    switch (this.device.Version.Major)
                    {
                        case 5:
                            return this.CutIdentifierStr5x(identifier, out email);
                        case 6:
                        case 7:
                            return this.CutIdentifierStr6x(identifier, out email);
                        default:
                            email = string.Empty;
                            return AccountType.Other;
                    }
                }

                /// <summary>
                /// Treats a /carddavhome/ identifier as iCloud with no email. For an identifier
                /// containing carddav/, it looks through the slash-separated segments for an
                /// encoded @ and takes the text between the marker and the last dot as the domain.
                /// A gmail or aol domain picks that type; any other domain stays Other but still
                /// yields the email.
                /// </summary>
                private AccountType CutIdentifierStr6x(string identifier, out string email)
                {
                    var accountType = AccountType.Other;
                    email = string.Empty;

                    if (identifier.Contains("/carddavhome/"))
                    {
                        accountType = AccountType.iCloud;
                    }
                    else
                    {
                        // RemoveEmptyEntries drops the empty pieces produced by a leading slash, a
                        // trailing slash or a double slash.
                        string[] lstr = identifier.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (identifier.Contains("carddav/"))
                        {
                            string domain = string.Empty;
                            foreach (string i in lstr)
                            {
                                if (i.Contains("%40"))
                                {
                                    int ai = i.IndexOf("%40");
                                    int di = i.LastIndexOf(".");
                                    if (ai + 3 < di)
                                    {
                                        domain = i.Substring(ai + 3, di - ai - 3);
                                        email = i.Replace("%40", "@");
                                        break;
                                    }
                                }
                                // %2540 is a percent-encoded %40, so the same cut is made with a
                                // five-character marker. The first matching segment ends the loop.
                                if (i.Contains("%2540"))
                                {
                                    int ai = i.IndexOf("%2540");
                                    int di = i.LastIndexOf(".");
                                    if (ai + 5 < di)
                                    {
                                        domain = i.Substring(ai + 5, di - ai - 5);
                                        email = i.Replace("%2540", "@");
                                        break;
                                    }
                                }
                            }

                            // Domains are matched case-insensitively by substring, so any domain
                            // containing gmail counts as Google.
                            if (!string.IsNullOrEmpty(domain))
                            {
                                if (domain.ToLower().Contains("gmail"))
                                {
                                    accountType = AccountType.Google;
                                }
                                else if (domain.ToLower().Contains("aol"))
                                {
                                    accountType = AccountType.Aol;
                                }
                            }
                        }
                    }

                    return accountType;
                }

                private AccountType CutIdentifierStr5x(string identifier, out string email)
                {
                    var accountType = AccountType.Other;

                    if (identifier.StartsWith("http://") || identifier.StartsWith("https://"))
                    {
                        // A missing @, or a missing / after it, passes -1 to Substring. The
                        // resulting ArgumentOutOfRangeException is an ArgumentException, so
                        // ConvertToAccount catches it just like the explicit throw below.
                        var idx = identifier.IndexOf("@");
                        var pt1 = identifier.Substring(0, idx);
                        var pt2 = identifier.Substring(idx + 1);

                        pt2 = pt2.Substring(0, pt2.IndexOf("/"));

                        // The host alone decides iCloud; for example, host.icloud.com splits into
                        // host, icloud and com, and one part equals icloud.
                        var pt2s = pt2.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var p in pt2s)
                        {
                            if (p.ToLower() == "icloud")
                            {
                                accountType = AccountType.iCloud;
                                break;
                            }
                        }

                        #region email
                        // Replace with null removes the scheme and leaves only the encoded user
                        // part.
                        pt1 = pt1.Replace("http://", null).Replace("https://", null);

                        string eDomain = string.Empty;

                        if (pt1.Contains("%2540"))
                        {
                            eDomain = pt1.Substring(pt1.IndexOf("%2540")).ToLower();
                            email = pt1.Replace("%2540", "@");
                        }
                        else if (pt1.Contains("%40"))
                        {
                            eDomain = pt1.Substring(pt1.IndexOf("%40")).ToLower();
                            email = pt1.Replace("%40", "@");
                        }
                        else
                        {
                            email = string.Empty;
                            Debug.WriteLine("jdoe Unknown Email Format：" + pt1);
                            // This throw is caught by ConvertToAccount, which logs it and takes
                            // the account as Other.
                            throw new ArgumentException("jdoe Unknown Email Format：" + pt1);
                        }
                        #endregion

                        #region accounttype
                        // An iCloud host takes precedence over the email domain. Otherwise the
                        // domain is tested for yahoo, then aol, then gmail, and the first match
                        // wins.
                        if (!string.IsNullOrEmpty(eDomain) && accountType != AccountType.iCloud)
                        {
                            if (eDomain.Contains("yahoo"))
                            {
                                accountType = AccountType.Yahoo;
                            }
                            else if (eDomain.Contains("aol"))
                            {
                                accountType = AccountType.Aol;
                            }
                            else if (eDomain.Contains("gmail"))
                            {
                                accountType = AccountType.Google;
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        email = string.Empty;
                    }

                    return accountType;
                }

                /// <summary>
                /// Turns a raw label into the stored label value. Labels wrapped in _$!&lt; and
                /// &gt;!$_ are built-in: a known type, or the name Other, becomes the type's number
                /// as a string, and an unknown inner name becomes that name. Unwrapped labels are
                /// kept as they are, and an empty label becomes the localized Other. Every
                /// non-numeric result is registered in the manager's label list through CheckAdd.
                /// </summary>
                string SetLabel(string label)
                {
                    string value = string.Empty;
                    if (label.StartsWith("_$!<") && label.EndsWith(">!$_"))
                    {
                        // For example, _$!<Foo>!$_ becomes Foo here. If DBGetLabelType returns
                        // None for it, Foo is the value and it is registered as a custom label.
                        string name = label.Replace("_$!<", null);
                        name = name.Replace(">!$_", null);
                        var type = ContactPropertyLabelList.DBGetLabelType(name);
                        if (type != ContactLabelType.None || name == "Other")
                        {
                            value = ((int)type).ToString();
                        }
                        else
                        {
                            value = name;
                            var temp = manager.Labels.CheckAdd(value);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(label))
                        {
                            value = DORLAVIO.Localization.ML.GetText("INF_Other", "Other");
                        }
                        else
                        {
                            value = label;
                        }
                        manager.Labels.CheckAdd(value);
                    }
                    return value;
                }

                /// <summary>
                /// Loads one multi-value kind for a contact and adds each row, with its label
                /// resolved, to the matching list. Ringtone rows are folded into contact.RingTone
                /// instead. Any error is logged and rethrown, which fails the whole contact read
                /// and the load.
                /// </summary>
                private void SetNormalProperties(Contact contact, PropertyKind kind)
                {
                    try
                    {
                        List<Mono.Data.Sqlite.SqliteParameter> parms = new List<Mono.Data.Sqlite.SqliteParameter>();
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@recordId", contact.Id));
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@property", (int)kind));
                        // The same parameterized query serves every property kind, filtered by the
                        // contact's record id and the numeric property code.
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, ContactSql.GetDates_ABMultiValue, parms.ToArray());

                        if (datas != null)
                        {
                            switch (kind)
                            {
                                case PropertyKind.Url:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var item = ConvertToNormalItem(row);
                                        var uidString = IOSUtils.SafeGetInt(row, "identifier");
                                        // KeyModify is <kind>/<contact id>/<identifier>; for
                                        // example, a URL of contact 42 with identifier 3 gives
                                        // 22/42/3.
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.Url, contact.Id, uidString);
                                        ((DataItemList<Contact.ContactNormalProperty, IContactNormalProperty>)contact.Websites).Add(item);
                                    }
                                    break;
                                case PropertyKind.EmailAddress:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var item = ConvertToNormalItem(row);
                                        var uidString = IOSUtils.SafeGetInt(row, "identifier");
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.EmailAddress, contact.Id, uidString);
                                        ((DataItemList<Contact.ContactNormalProperty, IContactNormalProperty>)contact.Emails).Add(item);
                                    }
                                    break;
                                case PropertyKind.PhoneNumber:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var item = ConvertToNormalItem(row);
                                        var uidString = IOSUtils.SafeGetInt(row, "identifier");
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.PhoneNumber, contact.Id, uidString);
                                        ((DataItemList<Contact.ContactNormalProperty, IContactNormalProperty>)contact.PhoneNumbers).Add(item);
                                    }
                                    break;
                                case PropertyKind.RelatedName:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var item = ConvertToNormalItem(row);
                                        var uidString = IOSUtils.SafeGetInt(row, "identifier");
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.RelatedName, contact.Id, uidString);
                                        ((DataItemList<Contact.ContactNormalProperty, IContactNormalProperty>)contact.RelatedContacts).Add(item);
                                    }
                                    break;
                                case PropertyKind.RingTone:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var item = ConvertToNormalItem(row);
                                        if (!string.IsNullOrEmpty(item.Value))
                                        {
                                            // Each non-empty value is appended with a trailing
                                            // slash, so values a and b add a/b/ to whatever
                                            // RingTone already held.
                                            contact.RingTone = contact.RingTone + item.Value + "/";
                                        }
                                    }
                                    break;
                                default:
                                    // Only the five kinds above are handled here. Any other kind
                                    // throws and is rethrown by the catch.
                                    throw new ArgumentException(kind.ToString() + ":SetNormalProperties");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing sends the error through ConvertToContact and GetContacts to
                        // OnExecute, which marks the load Failed.
                        Loger.WriteLine("SetNormalProperties:" + ex.Message + "--" + kind.ToString(), LogerLevel.Error);
                        throw (ex);
                    }
                }

                /// <summary>
                /// Builds a property from the row's label and value: the label goes through
                /// SetLabel and the UID becomes the item's Id.
                /// </summary>
                private Contact.ContactNormalProperty ConvertToNormalItem(System.Data.DataRow row)
                {
                    var Label = IOSUtils.SafeGetStr(row, "label");
                    var Value = IOSUtils.SafeGetStr(row, "value");

                    var value = SetLabel(Label);

                    Contact.ContactNormalProperty item = new Contact.ContactNormalProperty(value, Value);
                    item.Id = IOSUtils.SafeGetInt(row, "UID");

                    return item;
                }

                /// <summary>
                /// Reads the contact's date rows, converts each value from seconds since 2001, and
                /// adds it with its resolved label. Errors are only logged, so the contact keeps
                /// whatever dates were added before the failure.
                /// </summary>
                private void SetContactDates(Contact contact)
                {
                    try
                    {
                        List<Mono.Data.Sqlite.SqliteParameter> parms = new List<Mono.Data.Sqlite.SqliteParameter>();
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@recordId", contact.Id));
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@property", (int)PropertyKind.Date));
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, ContactSql.GetDates_ABMultiValue, parms.ToArray());

                        if (datas != null)
                        {
                            foreach (System.Data.DataRow row in datas)
                            {
                                // Rows with a null value are skipped entirely, including their
                                // labels.
                                if (row["value"] != DBNull.Value)
                                {
                                    // The value is read as a double before being truncated
                                    // to whole seconds since 2001, so every second is kept.
                                    Double result = Convert.ToDouble(row["value"]);
                                    DateTime time = IOSUtils.DateTimeFrom2001((long)result);
                                    var Label = IOSUtils.SafeGetStr(row, "label");
                                    int uid = IOSUtils.SafeGetInt(row, "identifier");

                                    var value = SetLabel(Label);
                                    Contact.ContactDateProperty item = new Contact.ContactDateProperty(value, time);
                                    // KeyModify uses the date kind code; for example, contact 42
                                    // with identifier 1 gives 12/42/1.
                                    item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)PropertyKind.Date, contact.Id, uid);
                                    ((DataItemList<Contact.ContactDateProperty, IContactDateProperty>)contact.Dates).Add(item);
                                }
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        Loger.WriteLine(ee.Message + "SetContactDates", LogerLevel.Error);
                    }
                }

                /// <summary>
                /// Adds one group property for each membership row of the contact and accepts them.
                /// There is no try block, so a query error propagates and fails the contact read.
                /// </summary>
                private void GetGroupsBymemId(Contact contact)
                {
                    string sql = string.Format(ContactSql.GetGroupsByMemberId_ABGroupMembers, contact.Id);
                    var datas = SqliteMethods.GetDatarows(addressHelper, sql);
                    if (datas != null)
                    {
                        foreach (System.Data.DataRow row in datas)
                        {
                            var groupId = IOSUtils.SafeGetInt(row, "id");
                            Contact.ContactGroupProperty item = new Contact.ContactGroupProperty(contact);
                            item.GroupId = groupId;
                            ((DataItemList<Contact.ContactGroupProperty, IContactGroupProperty>)contact.Groups).Add(item);
                        }
                    }
                    contact.Groups.AcceptChanges();
                }

                /// <summary>
                /// Loads street addresses, IM or social entries. Each parent row's UID is used to
                /// fetch its sub-entries, which fill the item's fields. Errors are logged and
                /// swallowed, unlike in SetNormalProperties, so the contact still loads without
                /// these items.
                /// </summary>
                private void SetAddresses(Contact contact, PropertyKind kind)
                {
                    try
                    {
                        List<Mono.Data.Sqlite.SqliteParameter> parms = new List<Mono.Data.Sqlite.SqliteParameter>();
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@recordId", contact.Id));
                        parms.Add(new Mono.Data.Sqlite.SqliteParameter("@property", (int)kind));
                        var datas = SqliteMethods.GetDatarows(this.addressHelper, ContactSql.GetDates_ABMultiValue, parms.ToArray());
                        if (datas != null)
                        {
                            switch (kind)
                            {
                                case PropertyKind.StreetAddress:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var Label = IOSUtils.SafeGetStr(row, "label");
                                        // UID keys the sub-entry query and becomes the item Id,
                                        // while identifier goes into KeyModify.
                                        int uid = IOSUtils.SafeGetInt(row, "UID");
                                        int uidInt = IOSUtils.SafeGetInt(row, "identifier");
                                        var value = SetLabel(Label);
                                        Contact.AddressProperty item = new Contact.AddressProperty(value);
                                        item.Id = uid;
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)kind, contact.Id, uidInt);
                                        string sqlAdressSub = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                        var dataAdressSub = SqliteMethods.GetDatarows(addressHelper, sqlAdressSub);
                                        if (dataAdressSub != null)
                                        {
                                            foreach (System.Data.DataRow rowSub in dataAdressSub)
                                            {
                                                var labelSub = IOSUtils.SafeGetStr(rowSub, "label");
                                                var valueSub = IOSUtils.SafeGetStr(rowSub, "value");
                                                // Sub-entry keys are compared with the enum member
                                                // names exactly and case-sensitively. Keys that
                                                // match no member are ignored.
                                                if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.City.ToString())
                                                {
                                                    item.City = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.Country.ToString())
                                                {
                                                    item.Country = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.Street.ToString())
                                                {
                                                    item.Street = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.ZIP.ToString())
                                                {
                                                    item.PostalCode = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.State.ToString())
                                                {
                                                    item.Province = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.CountryCode.ToString())
                                                {
                                                    // The CountryCode sub-entry is kept in ExtendedData,
                                                    // because the address has no dedicated field for it.
                                                    item.ExtendedData = valueSub;
                                                }
                                            }
                                        }
                                        ((DataItemList<Contact.AddressProperty, IAddressProperty>)contact.Addresses).Add(item);
                                    }
                                    break;

                                case PropertyKind.IM:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var Label = IOSUtils.SafeGetStr(row, "label");
                                        var Value = IOSUtils.SafeGetStr(row, "value");
                                        int uid = IOSUtils.SafeGetInt(row, "UID");
                                        int uidInt = IOSUtils.SafeGetInt(row, "identifier");

                                        var label = SetLabel(Label);

                                        Contact.ContactIMProperty item = new Contact.ContactIMProperty(label, Value);
                                        item.Id = uid;
                                        item.Record.KeyModify = string.Format("{0}/{1}/{2}", (int)kind, contact.Id, uidInt);

                                        string sqlAdressSub = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                        var dataAdressSub = SqliteMethods.GetDatarows(addressHelper, sqlAdressSub);
                                        if (dataAdressSub != null)
                                        {
                                            foreach (System.Data.DataRow rowSub in dataAdressSub)
                                            {
                                                var labelSub = IOSUtils.SafeGetStr(rowSub, "label");
                                                var valueSub = IOSUtils.SafeGetStr(rowSub, "value");
                                                // For IM, the service sub-entry sets both Name and
                                                // ServiceProvider, and username becomes the value.
                                                if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.service.ToString())
                                                {
                                                    if (item.Name != valueSub)
                                                    {
                                                        item.Name = valueSub;
                                                    }
                                                    item.ServiceProvider = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.username.ToString())
                                                {
                                                    item.Value = valueSub;
                                                }
                                            }
                                        }
                                        ((DataItemList<Contact.ContactIMProperty, IContactIMProperty>)contact.IMAddresses).Add(item);
                                    }
                                    break;

                                case PropertyKind.Social:
                                    foreach (System.Data.DataRow row in datas)
                                    {
                                        var Label = IOSUtils.SafeGetStr(row, "label");
                                        int uid = IOSUtils.SafeGetInt(row, "UID");

                                        var value = SetLabel(Label);
                                        // Social entries start with an empty value. Here url fills
                                        // the value, username fills Name and service fills
                                        // ServiceProvider.
                                        Contact.ContactIMProperty item = new Contact.ContactIMProperty(value, string.Empty);
                                        item.Id = uid;

                                        string sqlAdressSub = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                        var dataAdressSub = SqliteMethods.GetDatarows(addressHelper, sqlAdressSub);
                                        if (dataAdressSub != null)
                                        {
                                            foreach (System.Data.DataRow rowSub in dataAdressSub)
                                            {
                                                var labelSub = IOSUtils.SafeGetStr(rowSub, "label");
                                                var valueSub = IOSUtils.SafeGetStr(rowSub, "value");
                                                if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.service.ToString())
                                                {
                                                    item.ServiceProvider = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.url.ToString())
                                                {
                                                    item.Value = valueSub;
                                                }
                                                else if (labelSub == ContactManager.LoadDBTask.SubPropertyKind.username.ToString())
                                                {
                                                    item.Name = valueSub;
                                                }
                                            }
                                        }
                                        ((DataItemList<Contact.ContactIMProperty, IContactIMProperty>)contact.SocialMedias).Add(item);
                                    }
                                    break;

                                default:
                                    // An unhandled kind throws, but the catch below only logs it.
                                    throw new ArgumentException("Who can tell me what the hell is this kind of " + kind.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("SelectAddresses:" + ex.Message, LogerLevel.Error);
                    }
                }

                /// <summary>
                /// Takes the first non-null thumbnail blob as the picture. If there is none, it
                /// takes the first non-null full-size image. Errors, including the exception
                /// GetObjList throws when no table comes back, are logged, and the contact keeps no
                /// picture.
                /// </summary>
                private void GetImageData(Contact contact)
                {
                    try
                    {
                        string sql = string.Format(ContactSql.GetThumbImg, contact.Id);
                        var imageDatas = SqliteMethods.GetObjList(this.imageHelper, sql, "data");
                        bool isData = false;
                        if (imageDatas.Count > 0)
                        {
                            for (int i = 0; i < imageDatas.Count; i++)
                            {
                                if (imageDatas[i] != DBNull.Value)
                                {
                                    isData = true;
                                    // The data column is expected to hold a blob, so the value is
                                    // cast straight to a byte array.
                                    contact.PictureData = (Byte[])imageDatas[i];
                                    break;
                                }
                            }
                        }

                        // Full-size images are queried only when no usable thumbnail was found.
                        if (isData == false)
                        {
                            string sql0 = string.Format(ContactSql.GetSrcImg, contact.Id);
                            var imageResource = SqliteMethods.GetObjList(this.imageHelper, sql0, "data");
                            if (imageResource.Count > 0)
                            {
                                for (int i = 0; i < imageResource.Count; i++)
                                {
                                    if (imageResource[i] != DBNull.Value)
                                    {
                                        contact.PictureData = (Byte[])imageResource[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        Loger.WriteLine("获取联系人头像：" + ee.Message, LogerLevel.Error);
                    }
                }

                /// <summary>
                /// Builds a contact from a person row: account, times, names, nickname, note,
                /// birthday and organization come from the row itself. Each kind of multi-value
                /// property, the group memberships and the picture then come from their own
                /// queries. Finally the key is set and the listed sub-lists and the contact are
                /// accepted.
                /// </summary>
                private Contact ConvertToContact(System.Data.DataRow row)
                {
                    var item = new Contact(manager);

                    item.AccountId = IOSUtils.SafeGetInt(row, "accountId");
                    // The All account query selects every store used by a person, so a contact's
                    // accountId is expected to be among allAccounts.
                    var account = allAccounts.Find(i => i.ID == item.AccountId);
                    item.AccountName = account.Name;
                    item.AccountType = account.Type;
                    // Times are stored as seconds since 2001. A null value becomes
                    // DateTime.MinValue instead of throwing.
                    item.CreateTime = (row["createTime"] == DBNull.Value) ? DateTime.MinValue : IOSUtils.DateTimeFrom2001(Convert.ToInt64(row["createTime"]));

                    item.FamilyName = IOSUtils.SafeGetStr(row, "Last");
                    item.FamilyPronunciation = IOSUtils.SafeGetStr(row, "LastPro");
                    item.GivenName = IOSUtils.SafeGetStr(row, "First");
                    item.GivenPronunciation = IOSUtils.SafeGetStr(row, "FirstPro");
                    item.Id = IOSUtils.SafeGetInt(row, "id");
                    item.MiddleName = IOSUtils.SafeGetStr(row, "Middle");
                    item.MiddlePronunciation = IOSUtils.SafeGetStr(row, "MiddlePro");
                    item.ModifiedTime = (row["modifyTime"] != DBNull.Value) ? IOSUtils.DateTimeFrom2001(Convert.ToInt64(row["modifyTime"])) : DateTime.MinValue;
                    item.Prefix = IOSUtils.SafeGetStr(row, "Prefix");
                    item.Suffix = IOSUtils.SafeGetStr(row, "Suffix");

                    string nickname = IOSUtils.SafeGetStr(row, "Nickname");
                    // An empty nickname or note adds no item, so those lists stay empty.
                    if (!String.IsNullOrEmpty(nickname))
                    {
                        var tmp = item.NickNames.Add(nickname);
                    }

                    string note = IOSUtils.SafeGetStr(row, "note");
                    if (!string.IsNullOrEmpty(note))
                    {
                        var tmp = item.Notes.Add(note);
                    }

                    //date of birthday
                    if (row["Birthday"] != DBNull.Value)
                    {
                        // Same double read as SetContactDates. The birthday is truncated to whole
                        // seconds before conversion.
                        Double result = Convert.ToDouble(row["Birthday"]);
                        DateTime time = IOSUtils.DateTimeFrom2001((long)result);
                        // The birthday is added as an ordinary date with the localized Birthday
                        // label and is flagged in Record. SetContactDates then appends the other
                        // dates after it.
                        var tmp = item.Dates.Add(DORLAVIO.Localization.ML.GetText("INF_Birthday", "Birthday"), time);
                        item.Record.hasBirthday = true;
                    }

                    SetContactDates(item);

                    //organization
                    string organ = IOSUtils.SafeGetStr(row, "org");
                    string dpt = IOSUtils.SafeGetStr(row, "depart");
                    string title = IOSUtils.SafeGetStr(row, "JobTitle");

                    // An organization item is created only when at least one of company,
                    // department or title is non-empty, and it is always labelled with the
                    // localized Work.
                    if (!string.IsNullOrEmpty(organ) || !string.IsNullOrEmpty(dpt) || !string.IsNullOrEmpty(title))
                    {
                        var work = new Contact.OrganizationProperty(DORLAVIO.Localization.ML.GetText("INF_Work", "Work"), organ, string.Empty);
                        work.Title = title;
                        work.Department = dpt;
                        ((DataItemList<Contact.OrganizationProperty, IOrganizationProperty>)item.Organizations).Add(work);
                    }

                    // Each call runs its own query for this contact. A failure in any
                    // SetNormalProperties call aborts the contact, while failures in the address,
                    // IM, social and picture steps are only logged.
                    SetNormalProperties(item, PropertyKind.PhoneNumber);
                    SetNormalProperties(item, PropertyKind.EmailAddress);
                    SetNormalProperties(item, PropertyKind.Url);
                    SetNormalProperties(item, PropertyKind.RingTone);
                    SetNormalProperties(item, PropertyKind.RelatedName);
                    GetGroupsBymemId(item);
                    SetAddresses(item, PropertyKind.StreetAddress);
                    SetAddresses(item, PropertyKind.IM);
                    SetAddresses(item, PropertyKind.Social);
                    GetImageData(item);

                    // The contact's own key is its id as a string, set after every property item
                    // has built its own key.
                    item.Record.KeyModify = item.Id.ToString();

                    // Accepting the sub-lists and then the contact makes the values just read the
                    // unmodified starting state.
                    item.Emails.AcceptChanges();
                    item.PhoneNumbers.AcceptChanges();
                    item.IMAddresses.AcceptChanges();
                    item.Sips.AcceptChanges();
                    item.Addresses.AcceptChanges();
                    item.Organizations.AcceptChanges();
                    item.Websites.AcceptChanges();
                    item.NickNames.AcceptChanges();
                    item.Notes.AcceptChanges();
                    item.Dates.AcceptChanges();
                    item.AcceptChanges();

                    return item;
                }

                /// <summary>
                /// Maps an account type to its localized display text. This text is what item.Type
                /// holds and what SelectAccounts compares against. Unknown values fall back to the
                /// Other text.
                /// </summary>
                private string GetAccountType(AccountType type)
                {
                    switch (type)
                    {
                        case AccountType.Aol:
                            return DORLAVIO.Localization.ML.GetText("INF_AOLAccount", "Aol");
                        case AccountType.Exchange:
                            return DORLAVIO.Localization.ML.GetText("INF_ExchangeAccount", "Exchange");
                        case AccountType.Google:
                            return DORLAVIO.Localization.ML.GetText("INF_GmailAccount", "Gmail");
                        case AccountType.iCloud:
                            return DORLAVIO.Localization.ML.GetText("INF_iCloudAccount", "iCloud");
                        case AccountType.Other:
                            return DORLAVIO.Localization.ML.GetText("INF_OtherAccount", "Other Account");
                        case AccountType.Phone:
                            return DORLAVIO.Localization.ML.GetText("INF_PhoneAccount", "iDevice");
                        case AccountType.Yahoo:
                            return DORLAVIO.Localization.ML.GetText("INF_YahooAccount", "Yahoo");
                        case AccountType.Facebook:
                            return DORLAVIO.Localization.ML.GetText("INF_FacebookAccount", "Facebook");
                        default:
                            return DORLAVIO.Localization.ML.GetText("INF_OtherAccount", "Other Account");
                    }
                }

                /// <summary>
                /// Returns str if no account has used it yet in the current SelectAccounts call.
                /// Otherwise it tries str_1, str_2 and so on until a free name is found, and
                /// records the result. For example, three Gmail accounts without an email are named
                /// Gmail, Gmail_1 and Gmail_2 in the default language.
                /// </summary>
                private string GetAccountName(string str)
                {
                    if (!accountNameList.Contains(str))
                    {
                        accountNameList.Add(str);
                        return str;
                    }
                    int i = 1;
                    while (true)
                    {
                        string current = str + "_" + i.ToString();
                        if (!accountNameList.Contains(current))
                        {
                            accountNameList.Add(current);
                            return current;
                        }
                        i++;
                    }
                }

                #endregion
            }

            /// <summary>
            /// Query text for the address-book tables. The {0} placeholders are filled with integer
            /// ids through string.Format, and the multi-value query uses named parameters instead.
            /// </summary>
            class ContactSql
            {
                /// <summary>
                /// Joins each person to its store so the store name and type are available. The
                /// suffixed variants filter on the store type, where 0 is the local store.
                /// </summary>
                public static string GetBaseInfo_ABPerson = "SELECT a.ROWID as id, First, Last, Middle, FirstPhonetic as FirstPro, MiddlePhonetic as MiddlePro, LastPhonetic as LastPro, Organization as org, Department as depart, Note as note, Kind, Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate as createTime, ModificationDate as modifyTime, a.ExternalIdentifier as exIdentify, StoreID as accountId, DisplayName as displayName, a.ExternalModificationTag as exModifyTag, a.ExternalUUID as uuid, FirstSortSection as firstSec, LastSortSection as lastSec, FirstSortLanguageIndex as firstIndex, LastSortLanguageIndex as lastIndex, PersonLink, ImageURI as uri, IsPreferredName, b.Name as storeName, b.Type as storeType FROM ABPerson a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
                public static string GetInfoExpLocal_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type != 0";
                public static string GetLocalInfo_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type = 0";

                //Common part
                private static string GetAccounts = "SELECT ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag FROM ABStore WHERE (ROWID in (SELECT StoreID FROM ABPerson) OR ROWID in (SELECT StoreID FROM ABGroup)) ";
                public static string SelectLocalAccount = GetAccounts + " AND Type = 0";
                public static string SelectOtherAccount = GetAccounts + " AND Type != 0";
                /// <summary>
                /// The extra OR sits outside the parentheses, so every Type 0 store is included
                /// even when no person or group uses it. Sorting by Type then puts the local store
                /// first.
                /// </summary>
                public static string SelectAllAccount = GetAccounts + " OR Type = 0 ORDER BY Type";

                //For iOS 4.1's Address book data
                private static string iOS4_GetAccounts = "SELECT ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, null as syncTag FROM ABStore WHERE (ROWID in (SELECT StoreID FROM ABPerson) OR ROWID in (SELECT StoreID FROM ABGroup)) ";
                /// <summary>
                /// The iOS 4 variants select a null literal as syncTag, so callers can read the
                /// same column names for every version.
                /// </summary>
                public static string iOS4_SelectLocalAccount = iOS4_GetAccounts + " AND Type = 0";
                public static string iOS4_SelectOtherAccount = iOS4_GetAccounts + " AND Type != 0";
                public static string iOS4_SelectAllAccount = iOS4_GetAccounts + " OR Type = 0 ORDER BY Type";
                /// <summary>
                /// Joins each group to its store for the store name and type. ConvertToGroup uses
                /// only id, Name and StoreID.
                /// </summary>
                public static string GetGroups_ABGroup = "SELECT a.ROWID as id, a.Name, a.ExternalIdentifier as exIdentify, StoreID, ExternalUUID as uuid, a.ExternalModificationTag as tag, b.Name as storeName, b.Type as storeType FROM ABGroup a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
                public static string SelectLocalGroups = GetGroups_ABGroup + " WHERE b.Type = 0";
                public static string SelectExpLocGroups = GetGroups_ABGroup + "WHERE b.Type != 0";
                /// <summary>
                /// Each membership row has the member's id; ConvertToGroup counts and stores the
                /// rows.
                /// </summary>
                public static string GetMembersByGroupId_ABGroupMembers = "SELECT member_id as id FROM ABGroupMembers WHERE group_id = {0}";
                /// <summary>
                /// Each membership row has the group's id, aliased as id for GetGroupsBymemId.
                /// </summary>
                public static string GetGroupsByMemberId_ABGroupMembers = "SELECT UID, group_id as id FROM ABGroupMembers WHERE member_id = {0}";
                /// <summary>
                /// Resolves each multi-value row's label id to its text through ABMultiValueLabel.
                /// The UID is returned for sub-entry lookups and identifier for the keys.
                /// </summary>
                public static string GetDates_ABMultiValue = "SELECT UID, a.value as value, a.identifier as identifier, b.value as label FROM ABMultiValue a LEFT JOIN ABMultiValueLabel b ON a.label = b.rowid WHERE a.record_id = @recordId AND a.property = @property ";
                public static string GetALLSubProperties_ABMultiValueEntry = "SELECT b.value as label, a.value as value FROM ABMultiValueEntry a LEFT JOIN ABMultiValueEntryKey b ON a.key = b.rowid ";
                /// <summary>
                /// Sub-entries of one multi-value parent, with each key id resolved to its name
                /// through ABMultiValueEntryKey.
                /// </summary>
                public static string GetSubPropertiesByUID_ABMultiValueEntry = GetALLSubProperties_ABMultiValueEntry + " WHERE a.parent_id = {0}";
                /// <summary>
                /// The thumbnail query is tried first, and the full-size query only as a fallback
                /// in GetImageData.
                /// </summary>
                public static string GetThumbImg = "SELECT data FROM ABThumbnailImage WHERE record_id = {0}";
                public static string GetSrcImg = "SELECT data FROM ABFullSizeImage WHERE record_id = {0}";
            }

            /// <summary>
            /// Runs a query through the helper and returns its rows or a single column, using
            /// parameters only when they are given.
            /// </summary>
            class SqliteMethods
            {
                public static List<object> GetObjList(ZALRELIN.Common.Data.SqliteHelper sqlHelper, string sql, string param)
                {
                    return GetObjList(sqlHelper, sql, null, param);
                }

                /// <summary>
                /// Collects one named column from every row. No rows give an empty list, but a null
                /// table throws ArgumentException with the query text, so callers must be ready for
                /// that exception.
                /// </summary>
                public static List<object> GetObjList(ZALRELIN.Common.Data.SqliteHelper sqlHelper, string sql, Mono.Data.Sqlite.SqliteParameter[] sqlParams, string param)
                {
                    List<object> objs = new List<object>();
                    System.Data.DataTable table;

                    if (sqlParams != null)
                    {
                        table = sqlHelper.ExecuteDataTable(sql, sqlParams);
                    }
                    else
                    {
                        table = sqlHelper.ExecuteDataTable(sql);
                    }

                    if (table != null)
                    {
                        if (table.Rows != null)
                        {
                            if (table.Rows.Count > 0)
                            {
                                foreach (System.Data.DataRow row in table.Rows)
                                {
                                    objs.Add(row[param]);
                                }
                            }
                        }
                        return objs;
                    }
                    else
                    {
                        throw new ArgumentException("获取列表失败！: " + sql);
                    }
                }

                /// <summary>
                /// Gets the datarows.
                /// </summary>
                /// <param name="sqlHelper">Sql helper.</param>
                /// <param name="sql">Sql.</param>
                /// <returns>The datarows.</returns>
                public static System.Data.DataRowCollection GetDatarows(ZALRELIN.Common.Data.SqliteHelper sqlHelper, string sql)
                {
                    return GetDatarows(sqlHelper, sql, null);
                }

                /// <summary>
                /// Returns the table's rows, or null when no table or row collection comes back.
                /// Every caller checks for null before looping.
                /// </summary>
                public static System.Data.DataRowCollection GetDatarows(ZALRELIN.Common.Data.SqliteHelper sqlHelper, string sql, Mono.Data.Sqlite.SqliteParameter[] sqlParams)
                {
                    System.Data.DataTable table;
                    if (sqlParams != null)
                    {
                        table = sqlHelper.ExecuteDataTable(sql, sqlParams);
                    }
                    else
                    {
                        table = sqlHelper.ExecuteDataTable(sql);
                    }

                    if (table != null && table.Rows != null)
                    {
                        return table.Rows;
                    }
                    return null;
                }
            }

            /// <summary>
            /// The account types that GetAccountType turns into display text. The numbers are not
            /// stored anywhere in the shown code.
            /// </summary>
            enum AccountType
            {
                Phone = 0,
                iCloud = 1,
                Facebook = 2,
                ///Microsoft Exchange Email
                Exchange = 3,
                ///GMail
                Google = 4,
                ///Yahoo
                Yahoo = 5,
                ///Aol, Apple's Mail Service
                Aol = 6,                
                //others
                Other = 7,
            }

            enum PropertyKind
            {
                PhoneNumber = 3,
                EmailAddress = 4,
                StreetAddress = 5,
                Date = 12,
                IM = 13,
                RingTone = 16,
                Url = 22,
                RelatedName = 23,
                Social = 46,
                Unknown = -1
            }

            /// <summary>
            /// Only the member names matter: SetAddresses compares them as strings with the
            /// sub-entry keys, so renaming a member changes which entries match.
            /// </summary>
            public enum SubPropertyKind
            {
                username = 0,
                service = 1,
                url = 2,
                Country = 3,
                Street = 4,
                ZIP = 5,
                State = 6,
                City = 7,
                CountryCode = 8,
            }
            #endregion
        }
        #endregion

	}
}
