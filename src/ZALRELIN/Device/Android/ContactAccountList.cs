/*
 * Holds the device's contact accounts as a read-only list filled by an asynchronous session query.
 * Load marks the list as loading and sends the request with OnLoadAccounts as the response
 * handler. That handler rebuilds the list and sets the sync state and version.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class ContactAccountList : List<IContactAccount>, IContactAccountList
    {
        AndroidDevice device;

        SyncState syncState;
        int syncVersion;

        internal ContactAccountList(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Sets Loading before sending so a caller polling SyncState sees the pending request.
        /// OnLoadAccounts later changes it to Loaded or LoadFailed.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;
            return ContactOperator.LoadAccounts(device.Session, OnLoadAccounts, callback, userState);
        }

        internal void OnLoadAccounts(object sender, IQResponseEventArgs args)
        {
            // Only a successful response clears and refills the list. Any other state keeps the
            // previous accounts and records LoadFailed.
            if (args.State == IQResponseType.response)
            {
                this.Clear();
                ContactAccountResponse resp = args.GetResponse<ContactAccountResponse>();
                if (resp.items != null)
                {
                    foreach (ContactAccountResponse.AccountNode node in resp.items)
                    {
                        ContactAccount item = new ContactAccount(node);
                        this.Add(item);
                    }
                }
                // Incremented once per successful load, e.g. from 2 to 3, so a caller holding an
                // older version can tell the contents were rebuilt.
                syncVersion++;
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.LoadFailed;
            }
        }

        /// <summary>
        /// Accounts cannot be created through this list; both Add overloads throw, consistent with
        /// SyncSupports reporting only Read.
        /// </summary>
        public IContactAccount Add()
        {
            throw new NotSupportedException();
        }

        public IContactAccount Add(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Case-insensitive linear search by Name that returns the first match, or null when none
        /// matches.
        /// </summary>
        public IContactAccount Find(string accountName)
        {
            foreach (IContactAccount item in this)
            {
                if (String.Compare(item.Name, accountName, true) == 0)
                {
                    return item;
                }
            }
            return null;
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

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        void IContactAccountList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }
    }
}
