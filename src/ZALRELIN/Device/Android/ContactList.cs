/*
 * Holds the device's contacts and loads them page by page. Each page is handled under the SyncRoot
 * lock. The first page clears the list and reinitialises the group dictionary, and every loaded
 * contact adds one to the MemberCount of each known group it belongs to. Save gathers the save
 * task of every changed contact into one MultiIQQueryTask. The phone-number lookups scan all
 * contacts and compare numbers with PhoneNumberUtils.compare. New contacts get ids from a random
 * sequence shared by all lists.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;
using System.Collections;
using ZALRELIN.Common;
namespace ZALRELIN.Device.Android {
    internal class ContactList :DataItemList<Contact, IContact>, IContactList {
        
        private ContactManager owner;
        private AndroidDevice device;
        private SyncState syncState;

        internal ContactList(ContactManager owner, AndroidDevice device) {
            this.owner = owner;
            this.device = device;
        }

        #region IMobileListSync 成员

        /// <summary>
        /// Blocks the calling thread on the load task's WaitDone(-1) and returns its result. It
        /// starts a new load whenever the state is anything but Synchronized, including while a
        /// load is already running.
        /// </summary>
        public bool EnsureLoad() {
            if (this.syncState != SyncState.Synchronized) {
                IAsyncTask task = Load(null, null);
                return task.WaitDone(-1);
            } else
                return true;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
            // Uses a page size of 100 and no per-page handler.
            return this.Load(100, null, completed, userState);
        }
        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState) {
            syncState = SyncState.Syncing;
            IQPacket packet = new IQPacket(IQPacketType.get,
                new ContactQuery(MediaAction.sync, pageSize));

            return device.Session.SendIQPacket(packet, OnLoadContacts, pageCompleted, completed, userState);
        }

        /// <summary>
        /// Handles each page of a contact reply. It is called for this list's own Load and also for
        /// the contact query inside ContactManager.Load.
        /// </summary>
        internal void OnLoadContacts(object sender, IQResponseEventArgs args) {
            if (args.State == IQResponseType.response) {
                lock (this.SyncRoot) {
                    ContactResponse res = args.GetResponse<ContactResponse>();
                    bool pageing = res.IsPaging;
                    // Clearing on the first page lets later pages append. Resetting the group
                    // dictionary here means member counts are rebuilt from this load.
                    if (res.IsFirstPage) {

                        this.ListClear();
                        this.owner.Groups.InitDict();
                    }

                    ArrayList pageLoadedContacts = null;

                    if (res.items != null) {
                        // The page list is built only for paged replies. For an unpaged reply,
                        // PageItems ends up null.
                        if (res.IsPaging)
                            pageLoadedContacts = new ArrayList(res.items.Length);

                        foreach (ContactResponse.ContactNode node in res.items) {
                            Contact contact = new Contact(owner, node);
                            this.ListAdd(contact);

                            if (pageing)
                                pageLoadedContacts.Add(contact);

                            // Group ids that are not in the dictionary are skipped and not
                            // counted.
                            foreach (IContactGroupProperty group in contact.Groups) {
                                ContactGroup g = this.owner.Groups.FindByDict(group.GroupId);
                                if (g != null)
                                    g.MemberCount += 1;
                            }

                            contact.AcceptChanges();
                        }
                    }
                    args.PageItems = pageLoadedContacts;
                    // Set on the last page (an unpaged response is its own last page), so a paged
                    // load reads Synchronized only once every page has arrived.
                    if (res.IsLastPage)
                        syncState = SyncState.Synchronized;
                }
            } else {
                // On an error the items already loaded stay in the list.
                syncState = SyncState.SyncExceptionError;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState) {
            return this.Save(callback, null, userState);
        }

        /// <summary>
        /// If the save fails, syncState stays SaveSyncing, because OnSaveContacts handles only
        /// success.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState) {
            this.syncState = SyncState.SaveSyncing;
            MultiIQQueryTask tasks = new MultiIQQueryTask(
                this.device.Session, OnSaveContacts, allCompleted, userState);
            foreach (Contact item in this.GetChanges()) {
                tasks.Add(item.GetSaveTask(callback, userState));
            }
            tasks.Start();
            return tasks;
        }

        private void OnSaveContacts(object sender, SyncCompletedEventArgs args) {
            if (args.Result == SyncResult.Success) {
                this.syncState = SyncState.Synchronized;
            }
        }


        /// <summary>
        /// Returns the first contact with any phone number that matches, checking contacts in list
        /// order, or null if none matches.
        /// </summary>
        public IContact FindByNumber(string number) {
            foreach (Contact c in this) {
                foreach (IContactNormalProperty p in c.PhoneNumbers) {
                    if (PhoneNumberUtils.compare(p.Value, number, false))
                        return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as FindByNumber, but returns the contact's FullName.
        /// </summary>
        public string GetContactNameByNumber(string number) {
            foreach (Contact c in this) {
                foreach (IContactNormalProperty p in c.PhoneNumbers) {
                    if (PhoneNumberUtils.compare(p.Value, number, false))
                        return c.FullName;
                }
            }
            return null;
        }



        #endregion

        #region IContactList 成员

        IContact IContactList.Find(int id) {
            return this.Find(id);
        }

        /// <summary>
        /// Linear search by id that returns the first match, or null.
        /// </summary>
        public Contact Find(int id) {
            foreach (Contact item in this) {
                if (item.Id == id) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The static rainid seeds a new Random, and the first value it draws becomes both the new
        /// id and the seed for the next call. The first call is seeded with 0, so the ids follow
        /// the same sequence every time the process starts.
        /// </summary>
        public IContact Add() {
            Contact item = new Contact(owner);

            Random random = new Random(rainid);
            rainid = random.Next();
            item.Id = rainid;

            this.Add(item);
            return item;
        }

        /// <summary>
        /// Adds a contact the same way as Add() and then sets the three name parts.
        /// </summary>
        public IContact Add(string givenName, string middleName, string familyName) {
            IContact contact = this.Add();
            contact.GivenName = givenName;
            contact.MiddleName = middleName;
            contact.FamilyName = familyName;
            return contact;
        }

        public MobileSyncMethods SupportSyncMethods {
            get { return MobileSyncMethods.PassiveReadWrite; }
        }

        public SyncState SyncState {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.ReadWrite; }
        }

        void IContactList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        IContact IContactList.this[int index] {
            get { return this[index]; }
        }

        int IMobileReadSync.SyncVersion {
            get { return this.SyncVersion; }
        }

        #endregion

        /// <summary>
        /// Shared by every ContactList instance and holds the last id handed out by Add.
        /// </summary>
        private static int rainid = 0;
    }
}
