/*
 * Keeps a device's contact groups in a list that is loaded from and saved back through the device
 * session. Load sends a group query whose handler OnLoadGroups rebuilds the list. Save bundles one
 * save task per changed group into a single multi-query task, and OnSaveGroups records the outcome
 * in SyncState. InitDict builds an id lookup over the owner's groups, and FindByDict reads from
 * it. InitDict must therefore run before FindByDict.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList
    {
        ContactManager owner;
        AndroidDevice device;
        SyncState syncState;

        /// <summary>
        /// Id-to-group index built by InitDict; it stays null until InitDict runs.
        /// </summary>
        Dictionary<int, ContactGroup> groupsDict;

        internal ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
            this.device = owner.Device;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;
            return ContactOperator.LoadGroups(device.Session, OnLoadGroups, callback, userState);
        }

        internal void OnLoadGroups(object sender, IQResponseEventArgs args)
        {
            // Only a successful response replaces the contents. On failure the current groups stay
            // and SyncState becomes LoadFailed.
            if (args.State == IQResponseType.response)
            {
                this.ListClear();
                ContactGroupResponse resp = args.GetResponse<ContactGroupResponse>();
                if (resp.items != null)
                {
                    foreach (ContactGroupNode node in resp.items)
                    {
                        ContactGroup item = new ContactGroup(owner, node);
                        this.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.LoadFailed;
            }
        }

        /// <summary>
        /// The dictionary is sized from this list's Count but filled from owner.Groups. When two
        /// groups share an Id, only the first is indexed and has its MemberCount reset to zero, and
        /// the later one keeps its count.
        /// </summary>
        public void InitDict()
        {
            groupsDict = new Dictionary<int, ContactGroup>(this.Count);
            foreach (ContactGroup node in owner.Groups)
            {
                if (!groupsDict.ContainsKey(node.Id))
                {
                    groupsDict.Add(node.Id, node);
                    node.MemberCount = 0;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id because TryGetValue leaves v at its default. Calling this
        /// before InitDict throws, since groupsDict is still null.
        /// </summary>
        public ContactGroup FindByDict(int groupId)
        {
            ContactGroup v;
            bool result = groupsDict.TryGetValue(groupId, out v);
            return v;
        }

        /// <summary>
        /// The new group is put in the list and returned so the caller can fill it in before
        /// calling Save.
        /// </summary>
        public IContactGroup Add()
        {
            ContactGroup item = new ContactGroup(owner);
            Add(item);
            return item;
        }

        public IContactGroup Add(string name)
        {
            ContactGroup item = new ContactGroup(owner, name);
            Add(item);
            return item;
        }

        IContactGroup IContactGroupList.Find(string name)
        {
            return Find(name);
        }

        /// <summary>
        /// Case-insensitive name match; the first hit wins, and null is returned when none matches.
        /// </summary>
        public ContactGroup Find(string name)
        {
            foreach (ContactGroup item in this)
            {
                if (String.Compare(item.Name, name, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        IContactGroup IContactGroupList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear scan by Id that needs no InitDict, unlike FindByDict.
        /// </summary>
        public ContactGroup Find(int id)
        {
            foreach (ContactGroup item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            return Save(allCompleted, null, userState);
        }
        /// <summary>
        /// A save task is added for every item GetChanges yields, and only then is the combined
        /// task started and returned. With no changes, the task starts with no queries.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            this.syncState = SyncState.Saving;
            MultiIQQueryTask task = new MultiIQQueryTask(device.Session, OnSaveGroups, allCompleted, userState);
            foreach (ContactGroup item in this.GetChanges())
            {
                task.Add(item.GetSaveTask(itemCompleted, userState));
            }
            task.Start();
            return task;
        }
        void OnSaveGroups(object sender, SyncCompletedEventArgs e)
        {
            // A successful save puts the list back in the Loaded state.
            if (e.Result == SyncResult.Succeed)
            {
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.LoadFailed;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Synchronous | MobileSyncMethods.Asynchronous; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
        }

        void IContactGroupList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get { return this[index]; }
        }

        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }
    }
}
