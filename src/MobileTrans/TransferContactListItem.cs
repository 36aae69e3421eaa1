/*
 * Copies contacts from a source device to a destination device as one transfer step, either
 * merging each source contact into an equal destination contact or creating a new one. The
 * constructor turns the first nTransCount source contacts into TransferItems. Transfer then
 * prepares the destination, copies property labels and accounts, indexes the source accounts by
 * name and picks a default destination account, all before it calls SaveContactRecords. That
 * method creates the needed groups, then walks the items, looks for a match by name, phone and
 * email, and saves contacts either one by one or inside a transaction committed every 50 contacts.
 * The group, account and label helpers read state set earlier in Transfer (dictSourceAccounts,
 * lastAccountName and the copied labels), so that order must hold, and several per-account and
 * per-group answers are cached in dictionaries for the life of the object.
 */
namespace MobileTrans
{
    using AssemblyLoader;
    using MobileTrans.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text.RegularExpressions;
    using ZALRELIN.Common;
    using ZALRELIN.Device;

    /// <summary>
    /// The members this class uses but does not declare, such as sourceDevice, destDevice,
    /// rootTask, curTask, groupID, SubItems, StepState and ShowProgressStep, come from
    /// TransferListItem. All device work here is synchronous: each save or commit task is stored in
    /// curTask, waited on, then reset to null.
    /// </summary>
    public class TransferContactListItem : TransferListItem
    {
        /// <summary>
        /// The item SaveContactRecords is working on. OnSaveProgress attaches it to progress
        /// events, and it is set to null after the loop and again in the finally block, so progress
        /// raised outside the loop carries no item.
        /// </summary>
        private TransferItem curContactItem;
        /// <summary>
        /// Cache for GroundAccountContainsContacts, keyed by account name. A true value means some
        /// source group of that account has at least one member contact. It is created on first
        /// use.
        /// </summary>
        private Dictionary<string, bool> dictAccountHasNoGroup;
        /// <summary>
        /// Cache for ContactHasGroup, keyed by source group id, with true when any source contact
        /// lists that id among its groups.
        /// </summary>
        private Dictionary<int, bool> dictGroupHasContact;
        /// <summary>
        /// Cache for SourceGroundAccountContainsContacts, keyed by the account name as passed in,
        /// with true when any source contact has that account name.
        /// </summary>
        private Dictionary<string, bool> dictGroupHasContactByAccount;
        /// <summary>
        /// Source accounts by name, built by BuildSourceAccountTables during Transfer. It stays
        /// null until then, and GetAccountKind reads it for any non-empty name, so group and
        /// contact saving must not run before that call.
        /// </summary>
        private Dictionary<string, IContactAccount> dictSourceAccounts;
        /// <summary>
        /// Destination capability flags captured in the constructor. The nickname and note merges
        /// test the multiple-value flags on this copy instead of asking the device again.
        /// </summary>
        private ContactCapacitabilities dstContactCaps;
        private int iSaveCompleteCount;
        /// <summary>
        /// Default destination account chosen by InitLastAccount, with lastAccountType as its type.
        /// New contacts, non-PC groups and group lookups for placeholders all use it. It stays
        /// empty on PC destinations and when the destination has no accounts.
        /// </summary>
        private string lastAccountName;
        private string lastAccountType;
        /// <summary>
        /// True while contacts are being saved inside an open transaction. SaveContactRecords sets
        /// it, it can turn false in the middle of the loop when a new transaction cannot be
        /// started, and the callbacks and the finally block read its current value rather than the
        /// value at the start.
        /// </summary>
        private bool m_supportBatchSave;
        /// <summary>
        /// Number of item saves reported as Completed through OnBatchSave while in batch mode; once
        /// it equals SubItems.Count, that handler sets the step to Finish.
        /// </summary>
        private int nSavedCount;
        /// <summary>
        /// When clean-before-transfer is off, a true value makes Transfer prepare the destination
        /// with the pre-append purpose instead of a plain append.
        /// </summary>
        private bool isTrial;

        /// <summary>
        /// The destination capabilities are read before Init, and isTrial is stored only after Init
        /// has run, so an override of Init still sees the field as false. iSaveCompleteCount and
        /// m_supportBatchSave are also set after Init.
        /// </summary>
        public TransferContactListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask, int nTransCount, bool isTrial = false) : base(initialID, srcDevice, dstDevice, rootTask)
        {
            this.listType = UI.TransferContent.transfer_content_contacts;
            // Flags enum value copied once, so later capability changes on the destination are not
            // seen by the merge methods.
            this.dstContactCaps = this.destDevice.ContactManager.Capacitabibities;
            this.Init(nTransCount);
            this.iSaveCompleteCount = 0;
            this.m_supportBatchSave = false;
            this.isTrial = isTrial;
        }

        /// <summary>
        /// Builds one sub-item per source contact in list order, up to nTransCount. Example: 120
        /// source contacts and nTransCount 100 give TotalCount 100 and items for contacts 0 to 99,
        /// with ids groupID + 1 to groupID + 100.
        /// </summary>
        protected virtual void Init(int nTransCount)
        {
            int maxCount = nTransCount;
            // A missing source contact manager gives zero items. The count is capped at
            // nTransCount.
            int totalCount = this.sourceDevice.ContactManager == null ? 0 : this.sourceDevice.ContactManager.Contacts.Count;
            int subItemCount = Math.Min(totalCount, maxCount);

            this.GroupName = "CONTACT";
            this.TotalCount = subItemCount;
            // Sub-item ids follow on directly after the group id, starting at groupID + 1.
            int curItemID = this.groupID + 1;
            for (int i = 0; i < subItemCount; ++i)
            {
                IContact srcContact = this.sourceDevice.ContactManager.Contacts[i];
                string name = srcContact.FullName;
                // A contact with no full name is listed under its first phone number, or else its
                // first email. If it has neither, the name stays empty.
                if (string.IsNullOrEmpty(name))
                {
                    if (srcContact.PhoneNumbers.Count > 0)
                    {
                        name = srcContact.PhoneNumbers[0].Value;
                    }
                    else if (srcContact.Emails.Count > 0)
                    {
                        name = srcContact.Emails[0].Value;
                    }
                }
                // The source contact itself becomes the item's transfer object; SaveContactRecords
                // casts item.TransferObject back to IContact, so whatever is passed here must be
                // that contact.
                TransferItem item = new TransferItem(curItemID, name, this.groupID, srcContact);
                this.SubItems.Add(item);
                ++curItemID;
            }
        }

        /// <summary>
        /// Runs the whole contact step on the calling thread. The return value reports only whether
        /// a cancel was seen before the contacts were saved.
        /// </summary>
        public override bool Transfer()
        {
            // Loading covers only the destination preparation; Loaded is set afterwards even when
            // the destination has no contact manager and nothing was prepared.
            this.StepState = StepStates.Loading;
            if (this.destDevice.ContactManager != null)
            {
                // The cast below requires the destination contact manager to implement
                // IMobilePrepareSaveSync; if it does not, an InvalidCastException is thrown before
                // any data is written.
                PurposeOfPrepareSave purpose;
                if (this.rootTask.CleanBeforeTransfer)
                {
                    purpose = PurposeOfPrepareSave.SyncUsingExchange;
                }
                else if (isTrial)
                {
                    purpose = PurposeOfPrepareSave.PreAppendUsingExchange;
                }
                else
                {
                    purpose = PurposeOfPrepareSave.AppendUsingExchange;
                }

                // The preparation mode is chosen in this order: clean-before-transfer takes
                // priority, then the trial mode, then a plain append.
                this.curTask = ((IMobilePrepareSaveSync)(this.destDevice.ContactManager)).PrepareSave(purpose, null, null);
                // PrepareSave may return null, in which case there is nothing to wait for and the
                // step goes straight on.
                if (this.curTask != null)
                {
                    this.curTask.WaitDone();
                }
                this.curTask = null;
            }
            this.StepState = StepStates.Loaded;
            // Cancel is checked before the labels, after them and after the accounts, so a cancel
            // at any of these points stops before any contact is written.
            if (rootTask.IsCanceled)
            {
                return false;
            }
            // Labels, accounts, the source account table and the default destination account are
            // set up in this order before contacts are saved, because the contact and group
            // mapping reads all of them.
            this.SaveContactTitles();
            if (rootTask.IsCanceled)
            {
                return false;
            }
            this.SaveContactLocalAccounts();
            if (rootTask.IsCanceled)
            {
                return false;
            }
            // Neither of these two calls checks for cancel; the next check is inside
            // SaveContactRecords, after the groups have been created.
            this.BuildSourceAccountTables();
            this.InitLastAccount();
            // The return value is ignored, so Transfer reports true even when the save fails or is
            // canceled after this point.
            bool result = this.SaveContactRecords();
            return true;
        }

        /// <summary>
        /// Copies every source property label to the destination label list, keeping id, label
        /// name, internal name, type and kind, then saves that list once and waits. The whole step
        /// is skipped when the destination label list does not implement IMobileSync. The label
        /// mapping done later through TryGetContactLabel and FindDestinationLabel looks labels up
        /// in these lists.
        /// </summary>
        private void SaveContactTitles()
        {
            IMobileSync localAccounts = this.destDevice.ContactManager.Labels as IMobileSync;
            if (localAccounts != null)
            {
                foreach (IContactPropertyLabel item in this.sourceDevice.ContactManager.Labels)
                {
                    IAssignable<IContactPropertyLabel> assignableLabel =
                        this.destDevice.ContactManager.Labels.Add(item.Id, item.LabelName, item.Name, item.LabelType, item.Kind) as IAssignable<IContactPropertyLabel>;
                    // When Add returns an object that is not IAssignable, the new label keeps only
                    // the values passed to Add.
                    if (assignableLabel  != null)
                    {
                        assignableLabel.Assign(item);
                    }
                }
                // The label list must also implement IMobileWriteSync; the direct cast throws
                // otherwise.
                curTask = ((IMobileWriteSync)localAccounts).Save(null, null);
                if (curTask != null)
                {
                    bool result = curTask.WaitDone();
                }
                curTask = null;
            }
        }

        /// <summary>
        /// Same pattern as SaveContactTitles, applied to accounts. Add takes no arguments, so a new
        /// destination account gets its values only through Assign; when Add returns something that
        /// is not IAssignable, the account stays as Add created it. The list is saved once after
        /// the loop.
        /// </summary>
        private void SaveContactLocalAccounts()
        {
            IMobileSync localAccounts = this.destDevice.ContactManager.Accounts as IMobileSync;
            if (localAccounts != null)
            {
                foreach (IContactAccount item in this.sourceDevice.ContactManager.Accounts)
                {
                    IAssignable<IContactAccount> assignableLocalAccount =
                        this.destDevice.ContactManager.Accounts.Add() as IAssignable<IContactAccount>;
                    if (assignableLocalAccount != null)
                    {
                        assignableLocalAccount.Assign(item);
                    }
                }
                curTask = ((IMobileWriteSync)localAccounts).Save(null, null);
                if (curTask != null)
                {
                    curTask.WaitDone();
                }
                curTask = null;
            }
        }

        /// <summary>
        /// Replaces any earlier table, so each Transfer sees the current source accounts. Names are
        /// compared by the dictionary's default ordinal, case-sensitive comparer, while most other
        /// account matches in this class go through AppUtilities.IsPhoneTransferStringEqual.
        /// </summary>
        private void BuildSourceAccountTables()
        {
            this.dictSourceAccounts = new Dictionary<string, IContactAccount>();
            foreach (IContactAccount account in this.sourceDevice.ContactManager.Accounts)
            {
                // Only the first account with a given name is kept. Later accounts with a
                // duplicate name are ignored in GetAccountKind.
                if (!this.dictSourceAccounts.ContainsKey(account.Name))
                {
                    this.dictSourceAccounts.Add(account.Name, account);
                }
            }
        }
        /// <summary>
        /// Each assignment is guarded by an empty check, so a name set by an earlier call stays in
        /// place; on a fresh object the field starts empty.
        /// </summary>
        private void InitLastAccount()
        {
            // On non-PC destinations, the default account is the first account that accepts new
            // contacts, or else simply the first account. On PC destinations it stays empty, so
            // new contacts keep the source account.
            if (destDevice.ConnectionMode != DeviceConnectionMode.PC)
            {
                IContactManager destContactManage = this.destDevice.ContactManager;
                // The loop keeps running after a match, but once lastAccountName is set the empty
                // check turns the remaining accounts into no-ops.
                foreach (IContactAccount account in destContactManage.Accounts)
                {
                    //only get first account
                    if (string.IsNullOrEmpty(this.lastAccountName))
                    {
                        if (account.CanAdd)
                        {
                            this.lastAccountName = account.Name;
                            this.lastAccountType = account.Type;
                        }
                    }
                }
                // Example: destination accounts A and B, neither with CanAdd set, give no match in
                // the loop, so A becomes the default because it is first in the list.
                if (string.IsNullOrEmpty(this.lastAccountName) && destDevice.ContactManager.Accounts.Count > 0)
                {
                    IContactAccount firstAccount = destContactManage.Accounts[0];
                    this.lastAccountName = firstAccount.Name;
                    this.lastAccountType = firstAccount.Type;
                }
            }
        }

        /// <summary>
        /// Does nothing unless both the source and the destination report the ContactGroups
        /// capability. SaveContactRecords calls it after BeginTransaction, so in batch mode the
        /// non-PC group save is issued inside the open transaction.
        /// </summary>
        private void SaveGroups()
        {
            IContactManager srcConatctMgr = this.sourceDevice.ContactManager;
            IContactManager dstConatctMgr = this.destDevice.ContactManager;
            IContactGroupList dstGroups = dstConatctMgr.Groups;
            IContactGroupList groups = srcConatctMgr.Groups;
            if ((srcConatctMgr.Capacitabibities & ContactCapacitabilities.ContactGroups) == ContactCapacitabilities.ContactGroups)
            {
                if ((dstConatctMgr.Capacitabibities & ContactCapacitabilities.ContactGroups) == ContactCapacitabilities.ContactGroups)
                {
                    // On PC destinations, source groups are recreated by plain name, and only the
                    // names not found yet are added. On other destinations the account-aware path
                    // is used.
                    if (destDevice.ConnectionMode == DeviceConnectionMode.PC)
                    {
                        foreach (IContactGroup group in groups)
                        {
                            if (rootTask.IsCanceled)
                            {
                                return;
                            }

                            // Lookup is by name only, so a source group is skipped whenever a
                            // destination group of that name exists under any account. New groups
                            // keep the source account name and type, unlike the non-PC path, which
                            // puts them under the default account.
                            bool add = dstGroups.Find(group.Name) == null;
                            if (add)
                            {
                                IContactGroup newGroup = dstConatctMgr.Groups.Add(group.Name);
                                newGroup.AccountName = group.AccountName;
                                newGroup.AccountType = group.AccountType;
                            }
                        }
                        PhoneTransferTrace.Log("SubmitContactGroup");
                        // On the PC path the group save is waited on even in batch mode, and the
                        // cast requires the group list to implement IMobileWriteSync.
                        this.curTask = ((IMobileWriteSync)dstConatctMgr.Groups).Save(null, null);
                        if (curTask != null)
                        {
                            var result = curTask.WaitDone();
                            this.curTask = null;
                        }
                    }
                    else
                    {
                        SaveGroupsWithoutAccount();
                    }
                }
            }
        }

        /// <summary>
        /// Appends "_" plus the account type unless the name already ends with it, ignoring case.
        /// Example: "Friends" with type "com.x" becomes "Friends_com.x". An empty name returns just
        /// the type, and an empty type leaves the name as it is.
        /// </summary>
        private string ChangeFullGroupName(string fullGroupName, string accountName, string accountType)
        {
            if (string.IsNullOrEmpty(fullGroupName))
            {
                return accountType;
            }
            if (!string.IsNullOrEmpty(accountType))
            {
                if (!fullGroupName.EndsWith(@"_" + accountType, StringComparison.CurrentCultureIgnoreCase))
                {
                    return fullGroupName + @"_" + accountType;
                }
            }
            return fullGroupName;
        }

        /// <summary>
        /// Returns the kind of the first source account with exactly this name, or None for an
        /// empty name or one not in the table. Callers compare only against LocalAccount, so None
        /// gets the same handling as any non-local account.
        /// </summary>
        private AccountKind GetAccountKind(string accountName)
        {
            if (string.IsNullOrEmpty(accountName))
            {
                return AccountKind.None;
            }

            IContactAccount account;
            if (this.dictSourceAccounts.TryGetValue(accountName, out account))
            {
                return account.Kind;
            }

            return AccountKind.None;
        }

        /// <summary>
        /// When accountName is empty, a group is matched by its name alone.
        /// </summary>
        private IContactGroup FindMatchGroup(string accountName, string fullGroupName)
        {
            foreach (IContactGroup ctGroup in this.destDevice.ContactManager.Groups)
            {
                if (AppUtilities.IsPhoneTransferStringEqual(fullGroupName, ctGroup.Name))
                {
                    // PrepareAndSaveGroup passes lastAccountName here, which is empty on PC
                    // destinations, so there a group of that name under any account counts as a
                    // match.
                    if (string.IsNullOrEmpty(accountName) || AppUtilities.IsPhoneTransferStringEqual(ctGroup.AccountName, accountName))
                    {
                        return ctGroup;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Non-PC path of SaveGroups. Account-level placeholder groups are queued first, then one
        /// destination group for each source group that has members, all under the default account,
        /// and the whole destination group list is saved once at the end.
        /// </summary>
        private void SaveGroupsWithoutAccount()
        {
            //先创建账户
            SaveGroupAccounts();
            //save groups
            foreach (IContactGroup srcGroup in this.sourceDevice.ContactManager.Groups)
            {
                // Only source groups that at least one contact belongs to are recreated. Groups
                // from non-local accounts get the account type added to their name so that groups
                // from different accounts cannot collide.
                if (this.ContactHasGroup(srcGroup.Id))
                {
                    // Example: group "Work" in a non-local account of type "x.y" is recreated as
                    // "Work_x.y", while the same group in a local account stays "Work".
                    // IsGroupEqual later tries both forms when it links contacts to these groups.
                    string fullGroupName = srcGroup.Name;
                    if (this.GetAccountKind(srcGroup.AccountName) != AccountKind.LocalAccount)
                    {
                        fullGroupName = this.ChangeFullGroupName(fullGroupName, srcGroup.AccountName, srcGroup.AccountType);
                    }
                    this.PrepareAndSaveGroup(fullGroupName);
                }
            }
            // The group list is saved even when nothing was added, and this save is not preceded
            // by a cancel check.
            this.curTask = ((IMobileWriteSync)this.destDevice.ContactManager.Groups).Save(null, null);
            // In batch mode the group save is not waited on, because it runs inside the open
            // transaction.
            if (!m_supportBatchSave && curTask != null)
            {
                this.curTask.WaitDone();
            }
            this.curTask = null;
        }
        /// <summary>
        /// Queues a group on the destination group list under the default account; the list is
        /// written later, when SaveGroupsWithoutAccount saves it.
        /// </summary>
        private void PrepareAndSaveGroup(string fullGroupName)
        {
            // Groups are always created under the default destination account, so the lookup for
            // an existing group uses that account too.
            bool hasDstGroup = this.FindMatchGroup(this.lastAccountName, fullGroupName) != null;

            // need add new group, because no pc group named 'fullGroupName'
            if (!hasDstGroup)
            {
                IContactGroup insertGroup = this.destDevice.ContactManager.Groups.Add(fullGroupName);
                insertGroup.AccountName = this.lastAccountName;
                insertGroup.AccountType = this.lastAccountType;
            }
        }

        /// <summary>
        /// Creates the placeholder groups that AddContactGroups later gives to ungrouped contacts
        /// of non-local accounts. Local accounts never get a placeholder.
        /// </summary>
        private void SaveGroupAccounts()
        {
            IContactAccount account;
            foreach (IContactAccount account2 in this.sourceDevice.ContactManager.Accounts)
            {
                account = account2;
                // Accounts without contacts are skipped. An account whose grouped contacts sit
                // next to ungrouped ones gets a "LOCAL_ACCOUNTTYPE"-based group to hold the
                // ungrouped ones. An account with no used groups gets a group named after its
                // type.
                if (this.SourceGroundAccountContainsContacts(account.Name))
                {
                    // Example: a non-local account "a" of type "t" whose contacts are all
                    // ungrouped gets a group named "t". If some of its contacts are in groups that
                    // have members and at least one contact is ungrouped, it gets
                    // "LOCAL_ACCOUNTTYPE_t" instead.
                    if (this.GroundAccountContainsContacts(account.Name))
                    {
                        if (this.LocalAccountContainsNoGroups(account))
                        {
                            if (account.Kind != AccountKind.LocalAccount)
                            {
                                string symbolType = "LOCAL_ACCOUNTTYPE";
                                symbolType = this.ChangeFullGroupName(symbolType, account.Name, account.Type);
                                this.PrepareAndSaveGroup(symbolType);
                            }
                        }
                    }
                    else if (account.Kind != AccountKind.LocalAccount)
                    {
                        this.PrepareAndSaveGroup(account.Type);
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one source contact of this account belongs to no group. Example:
        /// contacts with group lists {3} and {} give true, and contacts that are all in some group
        /// give false.
        /// </summary>
        private bool LocalAccountContainsNoGroups(IContactAccount account)
        {
            foreach (IContact srcContact in this.sourceDevice.ContactManager.Contacts)
            {
                if (AppUtilities.IsPhoneTransferStringEqual(srcContact.AccountName, account.Name))
                {
                    if (srcContact.Groups.Count == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool LocalAccountContainsContacts(IContactAccount account)
        {
            foreach (IContactGroup item in this.sourceDevice.ContactManager.Groups)
            {
                IContactGroup group = item;
                if (AppUtilities.IsPhoneTransferStringEqual(group.AccountName, account.Name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The answer is cached per account name. It is true when some source group of that account
        /// has at least one member. An empty name is always cached as false.
        /// </summary>
        private bool GroundAccountContainsContacts(string accountName)
        {
            if (accountName == null)
            {
                return false;
            }
            if (this.dictAccountHasNoGroup == null)
            {
                this.dictAccountHasNoGroup = new Dictionary<string, bool>();
            }
            if (this.dictAccountHasNoGroup.ContainsKey(accountName))
            {
                return this.dictAccountHasNoGroup[accountName];
            }
            // Each group of the account is checked through ContactHasGroup, so the first call for
            // an account can scan the source contacts once per group; later calls are answered
            // from the cache.
            foreach (IContactGroup item in this.sourceDevice.ContactManager.Groups)
            {
                IContactGroup group = item;
                if (!string.IsNullOrEmpty(accountName))
                {
                    if (AppUtilities.IsPhoneTransferStringEqual(group.AccountName, accountName))
                    {
                        if (this.ContactHasGroup(group.Id))
                        {
                            this.dictAccountHasNoGroup.Add(accountName, true);
                            return true;
                        }
                    }
                }
            }
            this.dictAccountHasNoGroup.Add(accountName, false);
            return false;
        }

        /// <summary>
        /// Caches whether any source contact belongs to the account. An empty name is always false.
        /// </summary>
        private bool SourceGroundAccountContainsContacts(string accountName)
        {
            // A null name returns false and is not cached, while an empty name reaches the loop,
            // never matches and is cached as false.
            if (accountName == null)
            {
                return false;
            }
            if ((this.dictGroupHasContactByAccount == null) || !this.dictGroupHasContactByAccount.ContainsKey(accountName))
            {
                if (this.dictGroupHasContactByAccount == null)
                {
                    this.dictGroupHasContactByAccount = new Dictionary<string, bool>();
                }
                // Contact account names are compared with IsPhoneTransferStringEqual, but the
                // cache key is the exact string passed in, so two spellings that compare equal are
                // cached separately.
                foreach (IContact contact in this.sourceDevice.ContactManager.Contacts)
                {
                    if (!string.IsNullOrEmpty(accountName) && AppUtilities.IsPhoneTransferStringEqual(contact.AccountName, accountName))
                    {
                        this.dictGroupHasContactByAccount.Add(accountName, true);
                        return true;
                    }
                }
                this.dictGroupHasContactByAccount.Add(accountName, false);
            }
            return this.dictGroupHasContactByAccount[accountName];
        }

        /// <summary>
        /// Caches, per group id, whether any source contact is a member of that group.
        /// </summary>
        private bool ContactHasGroup(int groupID)
        {
            if (this.dictGroupHasContact == null)
            {
                this.dictGroupHasContact = new Dictionary<int, bool>();
            }
            if (this.dictGroupHasContact.ContainsKey(groupID))
            {
                return this.dictGroupHasContact[groupID];
            }
            // The id must be a source group id, since it is compared with the ids stored on source
            // contacts. The scan stops at the first contact that has the group.
            foreach (IContact contact in this.sourceDevice.ContactManager.Contacts)
            {
                if (contact.Groups.Contains(groupID))
                {
                    this.dictGroupHasContact.Add(groupID, true);
                    return true;
                }
            }
            this.dictGroupHasContact.Add(groupID, false);
            return false;
        }
        private bool ContactIsEqual(IContact srcContact, IContact dstContact)
        {
            // Only names are compared here; TryFindEqualContact checks phones and emails
            // separately. String == is ordinal and case-sensitive, so "ann" and "Ann" do not
            // match, unlike the case-insensitive checks used elsewhere in this class.
            bool nameEqual = false;
            // The pattern removes any whitespace, plus two literal characters that are matched by
            // themselves, so names are compared with all spacing removed. Example: "Ann Lee" and
            // "AnnLee" count as the same name.
            string srcName = !string.IsNullOrEmpty(srcContact.FullName) ? Regex.Replace(srcContact.FullName, @"\s| |	", string.Empty) : string.Empty;
            string dstName = !string.IsNullOrEmpty(dstContact.FullName) ? Regex.Replace(dstContact.FullName, @"\s| |	", string.Empty) : string.Empty;
            string srcFamilyName = !string.IsNullOrEmpty(srcContact.FamilyName) ? Regex.Replace(srcContact.FamilyName, @"\s| |	", string.Empty) : string.Empty;
            string dstFamilyName = !string.IsNullOrEmpty(dstContact.FamilyName) ? Regex.Replace(dstContact.FamilyName, @"\s| |	", string.Empty) : string.Empty;
            string srcMidName = !string.IsNullOrEmpty(srcContact.MiddleName) ? Regex.Replace(srcContact.MiddleName, @"\s| |	", string.Empty) : string.Empty;
            string dstMidName = !string.IsNullOrEmpty(dstContact.MiddleName) ? Regex.Replace(dstContact.MiddleName, @"\s| |	", string.Empty) : string.Empty;
            string srcGivenName = !string.IsNullOrEmpty(srcContact.GivenName) ? Regex.Replace(srcContact.GivenName, @"\s| |	", string.Empty) : string.Empty;
            string dstGivenName = !string.IsNullOrEmpty(dstContact.GivenName) ? Regex.Replace(dstContact.GivenName, @"\s| |	", string.Empty) : string.Empty;
            // Names count as equal if the full names match, or if the family, middle and given
            // parts match in the same order or with family and given swapped. The joined forms are
            // also compared, which catches names split differently, such as given "AnnMarie"
            // against given "Ann" plus middle "Marie". Two contacts whose names are all empty
            // always count as equal.
            if (srcName == dstName)
            {
                nameEqual = true;
            }
            else if ((srcFamilyName == dstFamilyName) &&
                (srcMidName == dstMidName) &&
                (srcGivenName == dstGivenName))
            {
                nameEqual = true;
            }
            else if ((srcFamilyName == dstGivenName) &&
                (srcMidName == dstMidName) &&
                (srcGivenName == dstFamilyName))
            {
                nameEqual = true;
            }
            else if (srcGivenName + srcMidName + srcFamilyName == dstGivenName + dstMidName + dstFamilyName)
            {
                nameEqual = true;
            }
            else if (srcGivenName + srcMidName + srcFamilyName == dstFamilyName + dstMidName + dstGivenName)
            {
                nameEqual = true;
            }
            else if (srcFamilyName + srcMidName + srcGivenName == dstFamilyName + dstMidName + dstGivenName)
            {
                nameEqual = true;
            }
            else if (srcFamilyName + srcMidName + srcGivenName == dstGivenName + dstMidName + dstFamilyName)
            {
                nameEqual = true;
            }
            return nameEqual;
        }

        private bool BothPhonesAreEqual(IContact srcContact, IContact dstContact)
        {
            // Phones count as equal when neither contact has any phone, or when at least one pair
            // matches after removing '-' and '_'. Example: "555-12_34" matches "5551234".
            if (srcContact.PhoneNumbers.Count == 0 && dstContact.PhoneNumbers.Count == 0)
            {
                return true;
            }
            // When only one side has phones, the loops find no pair and the result is false, so a
            // contact with a number never matches a contact without one.
            foreach (IContactNormalProperty phone in srcContact.PhoneNumbers)
            {
                string phoneProp = (!string.IsNullOrEmpty(phone.Value)) ? Regex.Replace(phone.Value, @"-|_", string.Empty) : string.Empty;
                foreach (IContactNormalProperty dstPhone in dstContact.PhoneNumbers)
                {
                    string dstPhoneProp = (!string.IsNullOrEmpty(dstPhone.Value)) ? Regex.Replace(dstPhone.Value, @"-|_", string.Empty) : string.Empty;
                    if (AppUtilities.IsPhoneTransferStringEqual(phoneProp, dstPhoneProp))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool BothEmailsAreEqual(IContact srcContact, IContact dstContact)
        {
            // Emails follow the same rule: equal when both lists are empty, or when at least one
            // pair of addresses matches.
            if (srcContact.Emails.Count == 0 && dstContact.Emails.Count == 0)
            {
                return true;
            }
            // Unlike phone numbers, email addresses are compared as they are, without removing any
            // characters.
            foreach (IContactNormalProperty email in srcContact.Emails)
            {
                foreach (IContactNormalProperty dstEmail in dstContact.Emails)
                {
                    if (AppUtilities.IsPhoneTransferStringEqual(email.Value, dstEmail.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A destination contact is reused only if the name, phone and email checks all pass. The
        /// first such contact in list order wins, and every other contact is created new.
        /// </summary>
        private bool TryFindEqualContact(IContact srcContact, IContactList dstContacts, out IContact equalContact)
        {
            // Every call scans the destination list from the start and runs the regex-based name
            // check on each entry, so the cost grows with the product of the source and
            // destination list sizes.
            foreach (IContact dstContact in dstContacts)
            {
                bool nameEqual = ContactIsEqual(srcContact, dstContact);
                if (nameEqual)
                {
                    bool phoneEqual = this.BothPhonesAreEqual(srcContact, dstContact);
                    if (phoneEqual)
                    {
                        bool emailEqual = this.BothEmailsAreEqual(srcContact, dstContact);
                        if (emailEqual)
                        {
                            equalContact = dstContact;
                            return true;
                        }
                    }
                }
            }
            equalContact = null;
            return false;
        }


        /// <summary>
        /// Save
        /// </summary>
        /// <returns></returns>
        private bool SaveContactRecords()
        {
            // Returns false on cancel or when a device goes offline, and true otherwise; a contact
            // that fails only marks its own item as Failed. The finally block runs on every exit,
            // including the early returns, and commits or rolls back whenever m_supportBatchSave
            // is still true at that point.
            Loger.WriteLine("Begin to SaveContactRecords.", LogLevel.Info);
            DateTime startTime = DateTime.Now;
            this.StepState = StepStates.Start;
            IContactList srcContacts = this.sourceDevice.ContactManager.Contacts;
            IContactList dstContacts = this.destDevice.ContactManager.Contacts;
            IContactGroupList dstGroups = this.destDevice.ContactManager.Groups;
            // dstSaveCaps is read once and decides both the Transaction test below and whether
            // each contact gets its own item save in the loop.
            var dstSaveCaps = ((IMobileSync)dstContacts).SupportSyncMethods;
            // Batch mode needs all three of these: the contact list supports Transaction saves,
            // the contact manager implements IMobileTransaction, and BeginTransaction succeeds. If
            // any one fails, each contact is saved on its own.
            this.m_supportBatchSave = (dstSaveCaps & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction;
            IMobileTransaction dstTransaction = this.destDevice.ContactManager as IMobileTransaction;
            m_supportBatchSave = m_supportBatchSave && dstTransaction != null;
            if (m_supportBatchSave)
            {
                m_supportBatchSave = dstTransaction.BeginTransaction();
            }
            // In batch mode a commit is made every 50 contacts and a new transaction is started.
            // The last partial batch is committed in the finally block.
            const int batchSaveMaxCount = 50;
            int batchSaveCount = 0;
            try
            {
                // Groups must exist on the destination before any contact is processed, because
                // AddContactGroups looks up destination group ids by name.
                this.SaveGroups();
                if (rootTask.IsCanceled)
                {
                    return false;
                }
                // Items are walked in the order Init built them, which is source list order.
                foreach (TransferItem item in this.SubItems)
                {
                    // Losing either device, or a cancel, stops the loop and marks the step failed.
                    // In batch mode the finally block then rolls back only on cancel; a disconnect
                    // still leads to a commit.
                    if (!destDevice.IsOnline || !sourceDevice.IsOnline || rootTask.IsCanceled)
                    {
                        this.StepState = StepStates.Failed;
                        return false;
                    }
                    IContact srcContact = (IContact)item.TransferObject;
                    // curContactItem is set before any save starts, so OnSaveProgress reports
                    // progress against this item.
                    this.curContactItem = item;
                    this.curContactItem.IsBatch = this.m_supportBatchSave;
                    this.curContactItem.Step = DetialStepStates.Start;
                    IContact dstContact = null;
                    try
                    {
                        if (this.TryFindEqualContact(srcContact, dstContacts, out dstContact))
                        {
                            // A matched contact is edited in place: groups are added and the
                            // source fields are merged. Values already present are not duplicated,
                            // but their labels may be rewritten to the destination's labels.
                            dstContact.BeginEdit();
                            this.AddContactGroups(srcContact, dstContact);
                            this.MergeContactInfo(dstContact, srcContact);
                            dstContact.EndEdit();
                        }
                        else
                        {
                            // The new contact is created with its name parts first, and the groups
                            // are assigned before the other fields are copied.
                            dstContact = dstContacts.Add(srcContact.GivenName, srcContact.MiddleName, srcContact.FamilyName);
                            // Only the name parts were passed to Add; FullName, the account and
                            // the other scalar fields are set by CopyContactBasePropertis.
                            this.AddContactGroups(srcContact, dstContact);
                            this.CopyContactBasePropertis(srcContact, dstContact);
                            this.CopyContactPhoneNumbers(srcContact.PhoneNumbers, dstContact);
                            this.CopyContactAddresses(srcContact.Addresses, dstContact);
                            this.CopyContactOrgs(srcContact.Organizations, dstContact);
                            this.CopyContactIMs(srcContact.IMAddresses, dstContact);
                            this.CopyContactEmails(srcContact.Emails, dstContact);
                            this.CopyContactWebsites(srcContact.Websites, dstContact);
                            this.CopyContactDates(srcContact.Dates, dstContact);
                            this.CopyContactNickNames(srcContact.NickNames, dstContact);
                            this.CopyContactNotes(srcContact.Notes, dstContact);
                            this.CopyContactSips(srcContact.Sips, dstContact);
                        }
                        PhoneTransferTrace.Log("SubmitContactRecord");
                        bool saveResult = true;
                        // Without Item support no per-contact save is made and saveResult stays
                        // true, so every such contact is reported as a success here.
                        if ((dstSaveCaps & MobileSyncMethods.Item) == MobileSyncMethods.Item)
                        {
                            // A contact that is still in the Virtual state is not saved on its own
                            // here. It is left for the list save after the loop.
                            if (dstContact.ItemState != DataItemState.Virtual)
                            {
                                curTask = ((IMobileItemSync)dstContact).Save(OnItemSave, item);
                                // In batch mode the item save is not waited on. Its completion
                                // arrives through OnItemSave, which drives progress and the Finish
                                // state.
                                if (!m_supportBatchSave && curTask != null)
                                {
                                    // The progress handler is attached only in per-item mode,
                                    // after Save has returned its task and before it is waited on.
                                    curTask.ProgressChanged += OnSaveProgress;
                                    saveResult = curTask.WaitDone();
                                    curTask = null;
                                }
                            }
                        }
                        // In per-item mode progress moves by one for each contact here; in batch
                        // mode OnBatchSave moves it when each item's save completes.
                        if (!m_supportBatchSave)
                        {
                            ShowProgressStep(1, saveResult);
                        }
                        // A failed save marks the item Failed in either mode, but in batch mode
                        // success is not marked here and is left to OnBatchSave.
                        if (saveResult)
                        {
                            if (!this.m_supportBatchSave)
                            {
                                this.curContactItem.Step = DetialStepStates.Finish;
                            }
                        }
                        else
                        {
                            this.curContactItem.Step = DetialStepStates.Failed;
                        }
                        if (m_supportBatchSave)
                        {
                            batchSaveCount++;
                        }
                        // Example: 120 contacts in batch mode are committed after the 50th and the
                        // 100th contact, and the last 20 are committed in the finally block.
                        if ((m_supportBatchSave) && (batchSaveCount >= batchSaveMaxCount))
                        {
                            // These intermediate commits pass no callback, so they never move the
                            // step to Finish; only the final commit in the finally block does
                            // that, through OnBatchCommit.
                            curTask = dstTransaction.Commit(null, null);
                            curTask.WaitDone();
                            curTask = null;
                            batchSaveCount = 0;
                            // If BeginTransaction fails after a commit, batch mode is switched off
                            // for the contacts that are left. Those contacts then take the
                            // per-item path, and the finally block skips the commit.
                            m_supportBatchSave = dstTransaction.BeginTransaction();
                        }
                    }
                    catch (Exception exception)
                    {
                        // A contact whose copy throws still moves the progress on by one, but it
                        // is marked as failed, and the loop goes on with the next contact.
                        ShowProgressStep(1, true);
                        this.curContactItem.Step = DetialStepStates.Failed;
                        PhoneTransferTrace.Log(string.Format("Failed to save contact {0}. ", srcContact.FullName) + exception.Message);
                        PhoneTransferTrace.Log(exception.StackTrace);
                    }
                }
                this.curContactItem = null;
                // The whole-list save runs only outside batch mode, and only when the destination
                // supports List saves.
                if (!this.m_supportBatchSave)
                {
                    // The list save passes OnBatchSave as its completion handler; that handler
                    // sets an item's Step only when the event's UserState is a TransferItem.
                    if ((((IMobileSync)dstContacts).SupportSyncMethods & MobileSyncMethods.List) == MobileSyncMethods.List)
                    {
                        this.curTask = ((IMobileListSync)dstContacts).Save(OnBatchSave, null, null);
                        if (curTask != null)
                        {
                            var result = this.curTask.WaitDone();
                        }
                        this.curTask = null;
                    }
                }
                // Finish is set here however many items failed. In batch mode the finally block
                // then runs and changes the state again.
                this.StepState = StepStates.Finish;
                return true;
            }
            finally
            {
                this.curContactItem = null;
                // m_supportBatchSave is read here rather than at the start, so a transaction that
                // failed to restart is not committed. A cancel rolls back only the current,
                // uncommitted batch; batches committed earlier stay in place.
                if (this.m_supportBatchSave)
                {
                    if (rootTask.IsCanceled)
                    {
                        dstTransaction.Rollback();
                    }
                    else
                    {
                        // This runs after the try block has set Finish, so in batch mode the step
                        // moves back to Synchron and returns to Finish only if OnBatchCommit sees
                        // a Completed result.
                        StepState = StepStates.Synchron;
                        this.curTask = dstTransaction.Commit(OnBatchCommit, null);
                        bool saveResult = this.curTask.WaitDone();
                        this.curTask = null;
                    }
                }
                Loger.WriteLine("End to SaveContactRecords, use time = " + DateTime.Now.Subtract(startTime), LogLevel.Info);
                Loger.WriteLine("End to SaveContactRecords.", LogLevel.Info);
            }
        }

        /// <summary>
        /// Any result other than Completed leaves the step in Synchron.
        /// </summary>
        void OnBatchCommit(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                this.StepState = StepStates.Finish;
            }
        }

        /// <summary>
        /// Replaces the sender with this list item and the user state with curContactItem before
        /// passing the percentage on, so handlers of the base event receive the contact that is
        /// being saved.
        /// </summary>
        protected override void OnSaveProgress(object sender, ProgressChangedEventArgs e)
        {
            base.OnSaveProgress(this, new ProgressChangedEventArgs(e.ProgressPercentage, this.curContactItem));
        }

        /// <summary>
        /// Item saves and the list save share one completion handler. SaveContactRecords hands the
        /// TransferItem to Save as its second argument, and OnBatchSave reads an item from
        /// e.UserState.
        /// </summary>
        private void OnItemSave(object sender, SyncCompletedEventArgs e)
        {
            OnBatchSave(sender, e);
        }


        private void OnBatchSave(object sender, SyncCompletedEventArgs e)
        {
            TransferItem transferItem = e.UserState as TransferItem;
            if (transferItem != null)
            {
                switch (e.Result)
                {
                    case SyncResult.Completed:
                        transferItem.Step = DetialStepStates.Finish;
                        break;
                    case SyncResult.Canceled:
                        transferItem.Step = DetialStepStates.Cancelled;
                        break;
                    default:
                        transferItem.Step = DetialStepStates.Failed;
                        break;
                }
            }
            // In batch mode every callback advances progress, even on failure. nSavedCount counts
            // only successes, so the step reaches Finish here only when every item succeeds.
            if (this.m_supportBatchSave)
            {
                bool isSuccess = e.Result == SyncResult.Completed;
                ShowProgressStep(1, true);
                if (isSuccess)
                {
                    this.nSavedCount++;
                    // Example: 100 items with one failed save leave nSavedCount at 99, so this
                    // handler never sets Finish and the final state is left to the commit
                    // callback.
                    if (this.nSavedCount == this.SubItems.Count)
                    {
                        this.StepState = StepStates.Finish;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the destination contact first, while every helper it calls takes the source first.
        /// Each list merge skips source entries whose ItemState is Completed and adds only values
        /// not already present; the picture and the remaining scalar fields follow their own fill
        /// rules.
        /// </summary>
        private void MergeContactInfo(IContact dstContact, IContact srcContact)
        {
            this.MergeContactPhoneNumbers(srcContact, dstContact);
            this.MergeContactEmails(srcContact, dstContact);
            this.MergeContactIMs(srcContact, dstContact);
            this.MergeContactDates(srcContact, dstContact);
            this.MergeContactAddresses(srcContact, dstContact);
            this.MergeContactOrgs(srcContact, dstContact);
            this.MergeContactWebsites(srcContact, dstContact);
            this.MergeContactSips(srcContact, dstContact);
            this.MergeContactNotes(srcContact, dstContact);
            this.CopyContactPicture(srcContact, dstContact);
            this.MergeContactNickNames(srcContact, dstContact);
            this.CopyContactOtherInfo(srcContact, dstContact);
        }

        /// <summary>
        /// Only non-empty text fields overwrite the destination. The times and the favorite flag
        /// are always copied.
        /// </summary>
        private void CopyContactOtherInfo(IContact srcContact, IContact dstContact)
        {
            // The times overwrite the matched contact's values, so a merged contact takes the
            // source creation and modification times.
            dstContact.CreateTime = srcContact.CreateTime;
            dstContact.ModifiedTime = srcContact.ModifiedTime;
            if (!string.IsNullOrEmpty(srcContact.FamilyPronunciation))
            {
                dstContact.FamilyPronunciation = srcContact.FamilyPronunciation;
            }
            dstContact.Favorited = srcContact.Favorited;
            if (!string.IsNullOrEmpty(srcContact.GivenPronunciation))
            {
                dstContact.GivenPronunciation = srcContact.GivenPronunciation;
            }
            if (!string.IsNullOrEmpty(srcContact.MiddlePronunciation))
            {
                dstContact.MiddlePronunciation = srcContact.MiddlePronunciation;
            }
            if (!string.IsNullOrEmpty(srcContact.MiddleName))
            {
                dstContact.MiddleName = srcContact.MiddleName;
            }
            if (!string.IsNullOrEmpty(srcContact.RingTone))
            {
                dstContact.RingTone = srcContact.RingTone;
            }
            if (!string.IsNullOrEmpty(srcContact.Suffix))
            {
                dstContact.Suffix = srcContact.Suffix;
            }
            if (!string.IsNullOrEmpty(srcContact.Prefix))
            {
                dstContact.Prefix = srcContact.Prefix;
            }
        }

        /// <summary>
        /// Whole-value match, ignoring case under the current culture. Example: "Bob" matches "bob"
        /// but not "Bob Jr".
        /// </summary>
        private bool CheckContactPropertyContains(IContactStringPropertyList propertys, string newStr)
        {
            foreach (IContactStringProperty property in propertys)
            {
                if (string.Equals(property.Value, newStr, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first entry of the list is ever examined, because both branches inside the loop
        /// return. targetProperty is that first entry, or null when the list is empty. The result
        /// is true only when that first value ends with content, using an ordinal, case-sensitive
        /// comparison.
        /// </summary>
        private bool TryFindIndexOfContactProperty(IContactStringPropertyList propertys, string content, out IContactStringProperty targetProperty)
        {
            targetProperty = null;
            foreach (IContactStringProperty property in propertys)
            {
                string value = property.Value;
                targetProperty = property;
                if (!string.IsNullOrEmpty(value))
                {
                    return value.EndsWith(content);
                }
                return false;
            }
            return false;
        }

        private void MergeContactNickNames(IContact srcContact, IContact dstContact)
        {
            foreach (IContactStringProperty nickName in srcContact.NickNames)
            {
                if (nickName.ItemState != DataItemState.Completed)
                {
                    if (!string.IsNullOrEmpty(nickName.Value))
                    {
                        if ((this.dstContactCaps & ContactCapacitabilities.ContactNickNameMulitple) == ContactCapacitabilities.ContactNickNameMulitple)
                        {
                            if (!this.CheckContactPropertyContains(dstContact.NickNames, nickName.Value))
                            {
                                IContactStringProperty tmp30 = dstContact.NickNames.Add(nickName.Value);
                            }
                        }
                        else
                        {
                            IContactStringProperty modifyProperty;
                            // On a device that allows a single nickname, a new nickname is
                            // appended to the first existing value on a new line, unless that
                            // value already ends with it. A new entry is added only when the list
                            // is empty.
                            if (!this.TryFindIndexOfContactProperty(dstContact.NickNames, nickName.Value, out modifyProperty))
                            {
                                // Example: existing nickname "Bo" and new "Bobby" give "Bo", a new
                                // line, then "Bobby"; merging "Bobby" again finds that the value
                                // already ends with it and changes nothing.
                                if (modifyProperty != null)
                                {
                                    modifyProperty.BeginEdit();
                                    modifyProperty.Value = modifyProperty.Value + Environment.NewLine + nickName.Value;
                                    modifyProperty.EndEdit();
                                }
                                else
                                {
                                    IContactStringProperty tmp96 = dstContact.NickNames.Add(nickName.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Picture string overwrites whenever the source has one, while picture data is copied
        /// only into a destination that has none.
        /// </summary>
        private void CopyContactPicture(IContact srcContact, IContact dstContact)
        {
            if (!string.IsNullOrEmpty(srcContact.Picture))
            {
                dstContact.Picture = srcContact.Picture;
            }
            if (srcContact.PictureData != null)
            {
                if (srcContact.PictureData.Length > 0)
                {
                    // The source picture data is used only when the destination has no picture
                    // data of its own.
                    if ((dstContact.PictureData == null) || (dstContact.PictureData.Length == 0))
                    {
                        dstContact.PictureData = srcContact.PictureData;
                    }
                }
            }
        }

        /// <summary>
        /// Numbers are compared with '-' and '_' removed, as in BothPhonesAreEqual. A match keeps
        /// the destination value as it is and only relabels it with the mapped label; with no match
        /// the source value is added unchanged, separators included. Example: "555-1234" against an
        /// existing "5551234" labelled differently rewrites only that entry's label.
        /// </summary>
        private void MergeContactPhoneNumbers(IContact srcContact, IContact dstContact)
        {
            foreach (IContactNormalProperty phonenumber in srcContact.PhoneNumbers)
            {
                if (phonenumber.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    // The label is mapped before the empty-value check, so the label lookup runs
                    // even for entries that are then skipped.
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, phonenumber.Name, this.destDevice, PropertyLabelType.Phone);
                    if (!string.IsNullOrEmpty(phonenumber.Value))
                    {
                        string srcPhonenumber = Regex.Replace(phonenumber.Value, @"-|_", string.Empty);
                        foreach (IContactNormalProperty targentProperty in dstContact.PhoneNumbers)
                        {
                            string targetPhonenumber = (!string.IsNullOrEmpty(targentProperty.Value)) ? Regex.Replace(targentProperty.Value, @"-|_", string.Empty) : string.Empty;
                            if (AppUtilities.IsPhoneTransferStringEqual(srcPhonenumber, targetPhonenumber))
                            {
                                hasEqual = true;
                                if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                                {
                                    targentProperty.BeginEdit();
                                    targentProperty.Name = dstLabelName;
                                    targentProperty.EndEdit();
                                }
                                break;
                            }
                        }
                        if (!hasEqual)
                        {
                            dstContact.PhoneNumbers.Add(dstLabelName, phonenumber.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the phone merge, including the '-' and '_' stripping. The label is
        /// mapped with the Phone label type here, while CopyContactSips maps SIP labels with the
        /// Sip type.
        /// </summary>
        private void MergeContactSips(IContact srcContact, IContact dstContact)
        {
            foreach (IContactNormalProperty sip in srcContact.Sips)
            {
                if (sip.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, sip.Name, this.destDevice, PropertyLabelType.Phone);
                    if (!string.IsNullOrEmpty(sip.Value))
                    {
                        string srcValue = Regex.Replace(sip.Value, @"-|_", string.Empty);
                        foreach (IContactNormalProperty targentProperty in dstContact.Sips)
                        {
                            string targetValue = (!string.IsNullOrEmpty(targentProperty.Value)) ? Regex.Replace(targentProperty.Value, @"-|_", string.Empty) : string.Empty;
                            if (AppUtilities.IsPhoneTransferStringEqual(srcValue, targetValue))
                            {
                                hasEqual = true;
                                if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                                {
                                    targentProperty.BeginEdit();
                                    targentProperty.Name = dstLabelName;
                                    targentProperty.EndEdit();
                                }
                                break;
                            }
                        }
                        if (!hasEqual)
                        {
                            dstContact.Sips.Add(dstLabelName, sip.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the phone merge, except that addresses are compared as they are, with no
        /// characters removed.
        /// </summary>
        private void MergeContactEmails(IContact srcContact, IContact dstContact)
        {
            foreach (IContactNormalProperty ctEmail in srcContact.Emails)
            {
                if (ctEmail.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, ctEmail.Name, this.destDevice, PropertyLabelType.Email);
                    if (!string.IsNullOrEmpty(ctEmail.Value))
                    {
                        foreach (IContactNormalProperty targentProperty in dstContact.Emails)
                        {
                            if (AppUtilities.IsPhoneTransferStringEqual(ctEmail.Value, targentProperty.Value))
                            {
                                hasEqual = true;
                                if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                                {
                                    targentProperty.BeginEdit();
                                    targentProperty.Name = dstLabelName;
                                    targentProperty.EndEdit();
                                }
                                break;
                            }
                        }
                        if (!hasEqual)
                        {
                            dstContact.Emails.Add(dstLabelName, ctEmail.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches on value only. ServiceProvider is neither compared nor copied here, while
        /// CopyContactIMs copies it for new contacts.
        /// </summary>
        private void MergeContactIMs(IContact srcContact, IContact dstContact)
        {
            foreach (IContactIMProperty imAddress in srcContact.IMAddresses)
            {
                if (imAddress.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, imAddress.Name, this.destDevice, PropertyLabelType.IM);
                    if (!string.IsNullOrEmpty(imAddress.Value))
                    {
                        foreach (IContactIMProperty targentProperty in dstContact.IMAddresses)
                        {
                            if (AppUtilities.IsPhoneTransferStringEqual(imAddress.Value, targentProperty.Value))
                            {
                                hasEqual = true;
                                if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                                {
                                    targentProperty.BeginEdit();
                                    targentProperty.Name = dstLabelName;
                                    targentProperty.EndEdit();
                                }
                                break;
                            }
                        }
                        if (!hasEqual)
                        {
                            IContactIMProperty newIM = dstContact.IMAddresses.Add(dstLabelName, imAddress.Value);
                        }
                    }
                }
            }
        }

        private void MergeContactDates(IContact srcContact, IContact dstContact)
        {
            foreach (IContactDateProperty date in srcContact.Dates)
            {
                if (date.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string srcLabelName;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, date.Name, this.destDevice, PropertyLabelType.Date, out srcLabelName);
                    foreach (IContactDateProperty targentProperty in dstContact.Dates)
                    {
                        string targetName;
                        string targetLabelName;
                        TryGetContactLabel(targentProperty.Name, this.destDevice, PropertyLabelType.Date, out targetName, out targetLabelName);
                        // Dates are compared by calendar day only, so the time of day is ignored.
                        // Two dates on the same day but with different labels are still treated as
                        // distinct, unless one of the two labels maps to the other.
                        if (date.Value.Date == targentProperty.Value.Date)
                        {
                            // Example: a source birthday and an existing anniversary on the same
                            // day have different labels, and neither maps to the other, so the
                            // loop moves on and the birthday is added as a new date.
                            if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                            {
                                // srcLabelName and targetLabelName are empty when the lookup
                                // fails, so two labels that are both unknown compare as equal
                                // here.
                                if (!string.Equals(srcLabelName, targetLabelName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    continue;
                                }
                            }
                            hasEqual = true;
                            if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                            {
                                targentProperty.BeginEdit();
                                targentProperty.Name = dstLabelName;
                                targentProperty.EndEdit();
                            }
                            break;
                        }
                    }
                    if (!hasEqual)
                    {
                        IContactDateProperty newDate = dstContact.Dates.Add(dstLabelName, date.Value);
                    }
                }
            }
        }

        /// <summary>
        /// All six fields must match: Street through AppUtilities.IsAddressStringEqual and the
        /// others through IsPhoneTransferStringEqual. The Address text and ExtendedData play no
        /// part in the match. There is no empty-value skip, so an address with only empty fields is
        /// merged like any other.
        /// </summary>
        private void MergeContactAddresses(IContact srcContact, IContact dstContact)
        {
            foreach (IAddressProperty address in srcContact.Addresses)
            {
                if (address.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, address.Name, this.destDevice, PropertyLabelType.Address);
                    foreach (IAddressProperty targentProperty in dstContact.Addresses)
                    {
                        if (AppUtilities.IsAddressStringEqual(address.Street, targentProperty.Street) &&
                            AppUtilities.IsPhoneTransferStringEqual(address.City, targentProperty.City) &&
                            AppUtilities.IsPhoneTransferStringEqual(address.Province, targentProperty.Province) &&
                            AppUtilities.IsPhoneTransferStringEqual(address.Country, targentProperty.Country) &&
                            AppUtilities.IsPhoneTransferStringEqual(address.PostalCode, targentProperty.PostalCode) &&
                            AppUtilities.IsPhoneTransferStringEqual(address.POBox, targentProperty.POBox))
                        {
                            hasEqual = true;
                            if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                            {
                                targentProperty.BeginEdit();
                                targentProperty.Name = dstLabelName;
                                targentProperty.EndEdit();
                            }
                            break;
                        }
                    }
                    if (!hasEqual)
                    {
                        // A new address gets Address, Country, Province, City, Street, PostalCode
                        // and POBox, but not ExtendedData, and Street is not filled from Address
                        // as it is in CopyContactAddresses.
                        IAddressProperty newAddress = dstContact.Addresses.Add(dstLabelName);
                        newAddress.Address = address.Address;
                        newAddress.Country = address.Country;
                        newAddress.Province = address.Province;
                        newAddress.City = address.City;
                        newAddress.Street = address.Street;
                        newAddress.PostalCode = address.PostalCode;
                        newAddress.POBox = address.POBox;
                    }
                }
            }
        }

        /// <summary>
        /// Five fields must match: Company, Title, Department, Job and OfficeLocation. Symbol and
        /// CompanyPronunciation are neither compared nor copied here, while CopyContactOrgs copies
        /// them for new contacts.
        /// </summary>
        private void MergeContactOrgs(IContact srcContact, IContact dstContact)
        {
            foreach (IOrganizationProperty organization in srcContact.Organizations)
            {
                if (organization.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, organization.Name, this.destDevice, PropertyLabelType.Organization);
                    foreach (IOrganizationProperty targentProperty in dstContact.Organizations)
                    {
                        if (AppUtilities.IsPhoneTransferStringEqual(organization.Company, targentProperty.Company) &&
                            AppUtilities.IsPhoneTransferStringEqual(organization.Title, targentProperty.Title) &&
                            AppUtilities.IsPhoneTransferStringEqual(organization.Department, targentProperty.Department) &&
                            AppUtilities.IsPhoneTransferStringEqual(organization.Job, targentProperty.Job) &&
                            AppUtilities.IsPhoneTransferStringEqual(organization.OfficeLocation, targentProperty.OfficeLocation))
                        {
                            hasEqual = true;
                            if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                            {
                                targentProperty.BeginEdit();
                                targentProperty.Name = dstLabelName;
                                targentProperty.EndEdit();
                            }
                            break;
                        }
                    }
                    if (!hasEqual)
                    {
                        IOrganizationProperty newOrganization = dstContact.Organizations.Add(dstLabelName, organization.Company, organization.Title);
                        newOrganization.Department = organization.Department;
                        newOrganization.Job = organization.Job;
                        newOrganization.OfficeLocation = organization.OfficeLocation;
                    }
                }
            }
        }

        /// <summary>
        /// A website matches on its value alone; a match only relabels the existing entry, and
        /// entries with an empty value are skipped.
        /// </summary>
        private void MergeContactWebsites(IContact srcContact, IContact dstContact)
        {
            foreach (IContactNormalProperty ctWebsite in srcContact.Websites)
            {
                if (ctWebsite.ItemState != DataItemState.Completed)
                {
                    bool hasEqual = false;
                    string dstLabelName = ChangeContactLabel(this.sourceDevice, ctWebsite.Name, this.destDevice, PropertyLabelType.Website);
                    if (!string.IsNullOrEmpty(ctWebsite.Value))
                    {
                        foreach (IContactNormalProperty targentProperty in dstContact.Websites)
                        {
                            if (AppUtilities.IsPhoneTransferStringEqual(ctWebsite.Value, targentProperty.Value))
                            {
                                hasEqual = true;
                                if (!AppUtilities.IsPhoneTransferStringEqual(dstLabelName, targentProperty.Name))
                                {
                                    targentProperty.BeginEdit();
                                    targentProperty.Name = dstLabelName;
                                    targentProperty.EndEdit();
                                }
                                break;
                            }
                        }
                        if (!hasEqual)
                        {
                            IContactNormalProperty tmp835 = dstContact.Websites.Add(dstLabelName, ctWebsite.Value);
                        }
                    }
                }
            }
        }

        private void MergeContactNotes(IContact srcContact, IContact dstContact)
        {
            foreach (IContactStringProperty ctNote in srcContact.Notes)
            {
                if (ctNote.ItemState != DataItemState.Completed)
                {
                    if (!string.IsNullOrEmpty(ctNote.Value))
                    {
                        // With multiple notes allowed, a note is added only when no existing note
                        // equals it, ignoring case.
                        if ((this.dstContactCaps & ContactCapacitabilities.ContactNotesMultiple) == ContactCapacitabilities.ContactNotesMultiple)
                        {
                            if (!this.CheckContactPropertyContains(dstContact.Notes, ctNote.Value))
                            {
                                IContactStringProperty tmp30 = dstContact.Notes.Add(ctNote.Value);
                            }
                        }
                        else
                        {
                            IContactStringProperty targetProperty;
                            // Single-note devices work the same way as nicknames: the text is
                            // appended to the first note on a new line, and a new note is added
                            // only when there is none.
                            if (!this.TryFindIndexOfContactProperty(dstContact.Notes, ctNote.Value, out targetProperty))
                            {
                                if (targetProperty != null)
                                {
                                    targetProperty.BeginEdit();
                                    targetProperty.Value = targetProperty.Value + Environment.NewLine + ctNote.Value;
                                    targetProperty.EndEdit();
                                }
                                else
                                {
                                    IContactStringProperty tmp97 = dstContact.Notes.Add(ctNote.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used only for new contacts, so there is no duplicate check: two equal source numbers
        /// give two destination entries. Entries whose ItemState is Completed are skipped, as in
        /// the merges.
        /// </summary>
        private void CopyContactPhoneNumbers(IContactNormalPropertyList phoneNumbers, IContact dstContact)
        {
            foreach (IContactNormalProperty phonenumber in phoneNumbers)
            {
                if (phonenumber.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, phonenumber.Name, destDevice, PropertyLabelType.Phone);
                    IContactNormalProperty newPhone = dstContact.PhoneNumbers.Add(labelName, phonenumber.Value);
                    // The Primary flag is copied for phones and emails only.
                    newPhone.Primary = phonenumber.Primary;
                }
            }
        }

        /// <summary>
        /// Like CopyContactAddresses, and unlike the other copy methods, this copies every entry
        /// whatever its ItemState.
        /// </summary>
        private void CopyContactSips(IContactNormalPropertyList sips, IContact dstContact)
        {
            foreach (IContactNormalProperty sip in sips)
            {
                string labelName = ChangeContactLabel(sourceDevice, sip.Name, destDevice, PropertyLabelType.Sip);
                IContactNormalProperty newSip = dstContact.Sips.Add(labelName, sip.Value);
            }
        }

        private void CopyContactEmails(IContactNormalPropertyList ctEmails, IContact dstContact)
        {
            foreach (IContactNormalProperty ctEmail in ctEmails)
            {
                if (ctEmail.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, ctEmail.Name, destDevice, PropertyLabelType.Email);
                    IContactNormalProperty newEmail = dstContact.Emails.Add(labelName, ctEmail.Value);
                    newEmail.Primary = ctEmail.Primary;
                }
            }
        }

        private void CopyContactWebsites(IContactNormalPropertyList ctWebsites, IContact dstContact)
        {
            foreach (IContactNormalProperty ctWebsite in ctWebsites)
            {
                if (ctWebsite.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, ctWebsite.Name, destDevice, PropertyLabelType.Website);
                    IContactNormalProperty newWebsite = dstContact.Websites.Add(labelName, ctWebsite.Value);
                }
            }
        }

        /// <summary>
        /// Each non-Completed nickname becomes its own entry; the single-nickname capability that
        /// MergeContactNickNames checks is not consulted here.
        /// </summary>
        private void CopyContactNickNames(IContactStringPropertyList nickNames, IContact dstContact)
        {
            foreach (IContactStringProperty nickName in nickNames)
            {
                if (nickName.ItemState != DataItemState.Completed)
                {
                    IContactStringProperty newNickName = dstContact.NickNames.Add(nickName.Value);
                }
            }
        }

        /// <summary>
        /// Notes are copied one entry each without checking the multiple-notes capability, unlike
        /// MergeContactNotes.
        /// </summary>
        private void CopyContactNotes(IContactStringPropertyList ctNotes, IContact dstContact)
        {
            foreach (IContactStringProperty ctNote in ctNotes)
            {
                if (ctNote.ItemState != DataItemState.Completed)
                {
                    IContactStringProperty newNote = dstContact.Notes.Add(ctNote.Value);
                }
            }
        }

        private void CopyContactBasePropertis(IContact srcContact, IContact dstContact)
        {
            // New contacts go into the default destination account when there is one; otherwise
            // the source account is kept.
            if (!string.IsNullOrEmpty(lastAccountName))
            {
                dstContact.AccountName = lastAccountName;
                dstContact.AccountType = lastAccountType;
            }
            else
            {
                dstContact.AccountName = srcContact.AccountName;
                dstContact.AccountType = srcContact.AccountType;
            }
            // Every remaining scalar is overwritten, even with empty or null source values,
            // whereas CopyContactOtherInfo skips empty text when merging into a matched contact.
            dstContact.CreateTime = srcContact.CreateTime;
            dstContact.ModifiedTime = srcContact.ModifiedTime;
            dstContact.Favorited = srcContact.Favorited;
            dstContact.FamilyPronunciation = srcContact.FamilyPronunciation;
            dstContact.GivenPronunciation = srcContact.GivenPronunciation;
            dstContact.MiddlePronunciation = srcContact.MiddlePronunciation;
            dstContact.MiddleName = srcContact.MiddleName;
            dstContact.FullName = srcContact.FullName;
            dstContact.Picture = srcContact.Picture;
            dstContact.PictureData = srcContact.PictureData;
            dstContact.RingTone = srcContact.RingTone;
            dstContact.Suffix = srcContact.Suffix;
            dstContact.Prefix = srcContact.Prefix;
        }

        /// <summary>
        /// Grouped contacts on a PC destination look each group up by name and by the contact's own
        /// account. On other destinations each source group is tested against every destination
        /// group with IsGroupEqual, so one source group can add several destination ids. An
        /// ungrouped contact of a non-local account gets the placeholder group that
        /// SaveGroupAccounts created for its account. An id already on the contact is never added
        /// twice.
        /// </summary>
        private void AddContactGroups(IContact srcContact, IContact dstContact)
        {
            if (srcContact.Groups.Count != 0)
            {
                if (destDevice.ConnectionMode == DeviceConnectionMode.PC)
                {
                    foreach (IContactGroupProperty group2 in srcContact.Groups)
                    {
                        // On PC destinations SaveGroups created the groups with the source account
                        // name, which is why this lookup passes the contact's own account.
                        IContactGroup matchGroup = this.FindMatchGroup(srcContact.AccountName, group2.Name);
                        if (matchGroup != null)
                        {
                            int groupID = matchGroup.Id;
                            if (!dstContact.Groups.Contains(groupID))
                            {
                                dstContact.Groups.Add(groupID);
                            }
                        }
                    }
                }
                else
                {
                    foreach (IContactGroupProperty group3 in srcContact.Groups)
                    {
                        foreach (IContactGroup dstGroup in this.destDevice.ContactManager.Groups)
                        {
                            if (this.IsGroupEqual(srcContact, group3, dstGroup))
                            {
                                int groupID = dstGroup.Id;
                                if (!dstContact.Groups.Contains(groupID))
                                {
                                    dstContact.Groups.Add(groupID);
                                }
                            }
                        }
                    }
                }
            }
            else if (this.GetAccountKind(srcContact.AccountName) != AccountKind.LocalAccount)
            {
                // Mirrors the naming in SaveGroupAccounts: "LOCAL_ACCOUNTTYPE_" plus the type when
                // the account has groups with members, otherwise the group named after the type.
                // Both lookups use lastAccountName, and -1 means that no group was found, in which
                // case nothing is added.
                if (this.GroundAccountContainsContacts(srcContact.AccountName))
                {
                    int grpID = -1;
                    string srcGroupName = "LOCAL_ACCOUNTTYPE";
                    if (!string.IsNullOrEmpty(srcContact.AccountType))
                    {
                        srcGroupName = this.ChangeFullGroupName(srcGroupName, srcContact.AccountName, srcContact.AccountType);
                        grpID = this.FindGroupIDByName(srcGroupName, this.lastAccountName);
                        // The group is added only when the account type is non-empty and the group
                        // exists.
                        if (grpID <= -1)
                        {
                            return;
                        }
                        if (!dstContact.Groups.Contains(grpID))
                        {
                            dstContact.Groups.Add(grpID);
                        }
                    }
                }
                else
                {
                    // Example: an ungrouped contact in a non-local account of type "t", where no
                    // group of that account has members, is put in the destination group named "t"
                    // under the default account, if that group exists.
                    int grpID = this.FindGroupIDByName(srcContact.AccountType, this.lastAccountName);
                    if (grpID > -1)
                    {
                        if (!dstContact.Groups.Contains(grpID))
                        {
                            dstContact.Groups.Add(grpID);
                        }
                    }
                }
            }
        }

        private bool IsGroupEqual(IContact srcCotact, IContactGroupProperty grouptarget, IContactGroup dstGroup)
        {
            // Only groups under the default destination account are considered. The match is tried
            // on the plain name for local accounts, then on the source group name, then on the
            // source group name with the account type added.
            if (AppUtilities.IsPhoneTransferStringEqual(dstGroup.AccountName, lastAccountName))
            {
                if (this.GetAccountKind(srcCotact.AccountName) == AccountKind.LocalAccount)
                {
                    if (AppUtilities.IsPhoneTransferStringEqual(grouptarget.Name, dstGroup.Name))
                    {
                        return true;
                    }
                }
                // The source group id is resolved to the source group's name. An id with no source
                // group gives an empty name, which ChangeFullGroupName below turns into just the
                // account type.
                var srcFullGroup = GetSourceContactGroupName(sourceDevice, grouptarget.GroupId);

                if (AppUtilities.IsPhoneTransferStringEqual(srcFullGroup, dstGroup.Name))
                {
                    return true;
                }
                srcFullGroup = this.ChangeFullGroupName(srcFullGroup, srcCotact.AccountName, srcCotact.AccountType);
                if (AppUtilities.IsPhoneTransferStringEqual(srcFullGroup, dstGroup.Name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the first destination group in list order that matches both the name
        /// and the account; callers treat any value above -1 as found.
        /// </summary>
        private int FindGroupIDByName(string fullGroupName, string accountName)
        {
            foreach (IContactGroup group in this.destDevice.ContactManager.Groups)
            {
                if (AppUtilities.IsPhoneTransferStringEqual(group.Name, fullGroupName))
                {
                    if (AppUtilities.IsPhoneTransferStringEqual(group.AccountName, accountName))
                    {
                        return group.Id;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The sourceDevice parameter hides the field of the same name; IsGroupEqual passes the
        /// field in, so both refer to the same device there.
        /// </summary>
        private string GetSourceContactGroupName(IMobileDevice sourceDevice, int groupID)
        {
            foreach (IContactGroup group in sourceDevice.ContactManager.Groups)
            {
                if (group.Id == groupID)
                {
                    return group.Name;
                }
            }
            return string.Empty;
        }
        private void CopyContactIMs(IContactIMPropertyList imAddresses, IContact dstContact)
        {
            foreach (IContactIMProperty imAddress in imAddresses)
            {
                if (imAddress.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, imAddress.Name, destDevice, PropertyLabelType.IM);
                    IContactIMProperty newIM = dstContact.IMAddresses.Add(labelName, imAddress.Value);
                    newIM.ServiceProvider = imAddress.ServiceProvider;
                }
            }
        }

        /// <summary>
        /// Title is passed to Add and then set again. Symbol, Job, CompanyPronunciation, Department
        /// and OfficeLocation are set after Add.
        /// </summary>
        private void CopyContactOrgs(IContactOrganizationPropertyList orgs, IContact dstContact)
        {
            foreach (IOrganizationProperty organization in orgs)
            {
                if (organization.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, organization.Name, destDevice, PropertyLabelType.Organization);
                    IOrganizationProperty newOrganization = dstContact.Organizations.Add(labelName, organization.Company, organization.Title);
                    newOrganization.Symbol = organization.Symbol;
                    newOrganization.Job = organization.Job;
                    newOrganization.Title = organization.Title;
                    newOrganization.CompanyPronunciation = organization.CompanyPronunciation;
                    newOrganization.Department = organization.Department;
                    newOrganization.OfficeLocation = organization.OfficeLocation;
                }
            }
        }

        /// <summary>
        /// Every address is copied whatever its ItemState, and ExtendedData is copied too, unlike
        /// the address merge.
        /// </summary>
        private void CopyContactAddresses(IContactAddressPropertyList addresses, IContact dstContact)
        {
            foreach (IAddressProperty address in addresses)
            {
                string labelName = ChangeContactLabel(sourceDevice, address.Name, destDevice, PropertyLabelType.Address);
                IAddressProperty newAddress = dstContact.Addresses.Add(labelName);
                newAddress.City = address.City;
                newAddress.Country = address.Country;
                newAddress.POBox = address.POBox;
                newAddress.PostalCode = address.PostalCode;
                newAddress.Province = address.Province;
                newAddress.ExtendedData = address.ExtendedData;
                newAddress.Address = address.Address;
                // When the source has no street, the full address text is used as the street.
                newAddress.Street = string.IsNullOrEmpty(address.Street) ? address.Address : address.Street;
            }
        }


        private void CopyContactDates(IContactDatePropertyList dates, IContact dstContact)
        {
            foreach (IContactDateProperty date in dates)
            {
                if (date.ItemState != DataItemState.Completed)
                {
                    string labelName = ChangeContactLabel(sourceDevice, date.Name, destDevice, PropertyLabelType.Date);

                    // A date is copied whole, including its time, while merging compares dates by
                    // day only.
                    IContactDateProperty newDate = dstContact.Dates.Add(labelName, Convert.ToDateTime(date.Value));
                }
            }
        }

        /// <summary>
        /// Maps a source property label to the destination's label for the same kind of field. The
        /// srcDevice and dstDevice parameters are not read; the item's own sourceDevice and
        /// destDevice are always used.
        /// </summary>
        private string ChangeContactLabel(IMobileDevice srcDevice, string label, IMobileDevice dstDevice, PropertyLabelType labelType)
        {
            string labelName;
            string name;
            if (TryGetContactLabel(label, this.sourceDevice, labelType, out name, out labelName))
            {
                return FindDestinationLabel(name, labelName, this.destDevice, labelType);
            }
            // Example: a source label id that is not in the source label list comes back
            // unchanged, so the destination receives the raw source id text.
            return label;
        }

        /// <summary>
        /// Same mapping as above, but the source label name is also handed back so
        /// MergeContactDates can compare labels by their text.
        /// </summary>
        private string ChangeContactLabel(IMobileDevice srcDevice, string label, IMobileDevice dstDevice, PropertyLabelType labelType, out string labelName)
        {
            string name;
            if (TryGetContactLabel(label, this.sourceDevice, labelType, out name, out labelName))
            {
                return FindDestinationLabel(name, labelName, this.destDevice, labelType);
            }
            return label;
        }

        private bool TryGetContactLabel(string label, IMobileDevice device, PropertyLabelType labelType, out string name, out string labelName)
        {
            int labelId;
            // A label that parses as an integer is looked up by id, and any other text is looked
            // up by name. When no label is found, both out values are empty and false is returned,
            // so callers keep the raw label text.
            if (int.TryParse(label, out labelId))
            {
                // Text such as "3" is always treated as an id and never falls back to a lookup by
                // name, so a custom label literally named "3" is not found by name.
                IContactPropertyLabel foundLabel = device.ContactManager.Labels.Find(labelId, labelType);
                if (foundLabel != null)
                {
                    name = foundLabel.Name;
                    labelName = foundLabel.LabelName;
                    return true;
                }
            }
            else
            {
                IContactPropertyLabel foundLabel = device.ContactManager.Labels.Find(label, labelType);
                if (foundLabel != null)
                {
                    name = foundLabel.Name;
                    labelName = foundLabel.LabelName;
                    return true;
                }
            }
            name = string.Empty;
            labelName = string.Empty;
            return false;
        }

        private string FindDestinationLabel(string name, string labelName, IMobileDevice device, PropertyLabelType labelType)
        {
            // GetLabels may return null, in which case the loop is skipped and the fallback at the
            // end is returned.
            IContactPropertyLabel[] labels = device.ContactManager.Labels.GetLabels(labelType);
            if (labels != null)
            {
                foreach (IContactPropertyLabel label in labels)
                {
                    // Label text on the destination is compared after stripping the resource
                    // string 5205, so a label matches whether or not it carries that text. A match
                    // counts if either the display label or the internal name agrees,
                    // case-insensitively.
                    string trimmedLabelName = !string.IsNullOrEmpty(label.LabelName) ? label.LabelName.Replace(ResourceStringTable.ReadEncodedString(5205), string.Empty) : label.LabelName;
                    string trimmedName = !string.IsNullOrEmpty(label.Name) ? label.Name.Replace(ResourceStringTable.ReadEncodedString(5205), string.Empty) : label.Name;
                    if (string.Compare(trimmedLabelName, labelName, true) != 0)
                    {
                        if (string.Compare(trimmedName, name, true) != 0)
                        {
                            continue;
                        }
                    }
                    // Predefined labels are referred to by their numeric id as text, which
                    // TryGetContactLabel parses back with int.TryParse. Custom labels are referred
                    // to by their label name.
                    if (label.Kind == PropertyLabelKind.Predefined)
                    {
                        return label.Id.ToString();
                    }
                    // A matching custom label whose Name equals its LabelName is skipped and the
                    // search goes on. If nothing else matches, the source label name is returned,
                    // or the internal name when the label name is empty.
                    if (!string.Equals(label.Name, label.LabelName))
                    {
                        return label.LabelName;
                    }
                }
            }
            // Example: source label text "Work" with internal name "work" and no destination match
            // returns "Work"; if the label text is empty, it returns "work".
            return string.IsNullOrEmpty(labelName) ? name : labelName;
        }
    }
}
