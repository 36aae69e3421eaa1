/*
 * Keeps the contact groups of one ContactManager for an iCloud backup device, built on
 * DataItemList with ContactGroup items exposed as IContactGroup. New groups are created against
 * the owner and appended in memory. Lookups scan the list in order, by name ignoring case or by
 * numeric id. Load and both Save overloads return null rather than a task, and the read version is
 * the one kept by the base list. A load-start handler limits how often reads run through a
 * timestamp stored on the owner, which the contact list uses as well.
 */
using System;
using System.ComponentModel;
using Syromex.IOSDatabase;

namespace ZALRELIN.Device.iCloudBackup
{
    class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList
    {
        ContactManager owner;
        iCloudBackupDevice device;
        SyncState syncState = SyncState.NotSynced;
        internal ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
            // The device is taken from the owner, so the owner must be non-null when the list is
            // built.
            this.device = owner.Device;
        }


        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        /// <summary>
        /// A read is allowed only when more than 500 TickCount units have passed since
        /// owner.lastDownLoadTime. For example, a last read at 10000 and a current tick of 10400
        /// give 400, so args.Cancel becomes true and the stored time stays unchanged. An allowed
        /// read stores the current tick, which starts the next window.
        /// </summary>
        private void OnLoadStart(object sender, CancelEventArgs args)
        {
            bool readAllow =  Environment.TickCount - owner.lastDownLoadTime> 500;
            if (readAllow)
            {
                owner.lastDownLoadTime = Environment.TickCount;
            }
            args.Cancel = !readAllow;
        }

        #region IContactGroupList Members

        public IContactGroup Add()
        {
            ContactGroup group = new ContactGroup(owner);
            base.Add(group);
            return group;
        }

        /// <summary>
        /// The name is set after Add, so the group is already in the list and bound to the owner
        /// when it is named.
        /// </summary>
        public IContactGroup Add(string name)
        {
            IContactGroup group = Add();
            group.Name = name;

            return group;
        }

        IContactGroup IContactGroupList.Find(string name)
        {
            return Find(name);
        }

        /// <summary>
        /// Each item is cast to ContactGroup, and the first one whose Name matches ignoring case is
        /// returned; null when none does.
        /// </summary>
        public ContactGroup Find(string name)
        {
            ContactGroup group;
            foreach (IContactGroup igroup in this)
            {
                group = (ContactGroup)igroup;
                if (string.Compare(group.Name, name, true) == 0)
                {
                    return group;
                }
            }
            return null;
        }

        IContactGroup IContactGroupList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Returns the first group whose Id equals id, or null when the list holds no such group.
        /// </summary>
        public ContactGroup Find(int id)
        {
            ContactGroup group;
            foreach (IContactGroup igroup in this)
            {
                group = (ContactGroup)igroup;
                if (group.Id == id)
                {
                    return group;
                }
            }
            return null;
        }

        #endregion

        #region IMobileWriteSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            // Forwards to the full overload with no per-item callback.
            return Save(allCompleted, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        #endregion

        #region IMobileSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Copy | MobileSyncMethods.TwoWay;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }

        internal void SetSyncState(SyncState state)
        {
            this.syncState = state;
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Mobile | MobileSyncSupports.UserLibrary;
            }
        }

        #endregion

        #region IContactGroupList Members


        void IContactGroupList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get
            {
                // Using as gives null instead of an exception when the stored item is not a
                // ContactGroup.
                return base[index] as ContactGroup;
            }
        }

        #endregion

        #region IMobileReadSync Members
        /// <summary>
        /// Reports the version kept by the DataItemList base.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }


        #endregion
    }
}
