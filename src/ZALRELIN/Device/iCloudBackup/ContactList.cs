/*
 * Holds the contacts of one ContactManager for an iCloud backup device as a DataItemList of
 * Contact items exposed through IContact. Add creates a contact bound to the owner, gives it a
 * pseudo-random id and a local phone account, then appends it; the three-name overload builds on
 * that. Lookups walk the list in order and return the first match by id, by phone number through
 * PhoneNumberUtils.compare, or by email when the search text is recognised as one. Load and both
 * Save overloads return null, and a load-start handler applies the same 500-tick read limit stored
 * on the owner.
 */
using System;
using System.ComponentModel;
using DORLAVIO.Localization;

namespace ZALRELIN.Device.iCloudBackup
{
    class ContactList : DataItemList<Contact, IContact>, IContactList
    {
        ContactManager owner;
        iCloudBackupDevice device;
        SyncState syncState = SyncState.NotSynced;
        /// <summary>
        /// Static, so every ContactList shares it; each Add uses it as the seed for the next id and
        /// then overwrites it with that id.
        /// </summary>
        static int rainid=0;
        internal ContactList(ContactManager owner, iCloudBackupDevice device)
        {
            this.owner = owner;
            this.device = device;
        }

        void LoadTaskComplete(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Reads are refused until TickCount has moved more than 500 past owner.lastDownLoadTime;
        /// an allowed read stores the new time on the owner, which the group list also reads.
        /// </summary>
        private void OnLoadStart(object sender, CancelEventArgs args)
        {
            bool readAllow = Environment.TickCount - owner.lastDownLoadTime > 500;
            if (readAllow)
            {
                owner.lastDownLoadTime = Environment.TickCount;
            }
            args.Cancel = !readAllow;
        }



        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }


        /// <summary>
        /// Returns the first contact with any phone number that PhoneNumberUtils.compare matches
        /// against number, with false as its third argument; null when no contact matches.
        /// </summary>
        public IContact FindByNumber(string number)
        {
            Contact contact;
            foreach(IContact icontact in this)
            {
                contact = (Contact)icontact;
                foreach (IContactNormalProperty item in contact.PhoneNumbers)
                {
                    if (ZALRELIN.Common.PhoneNumberUtils.compare(item.Value, number, false))
                    {
                        return contact;
                    }
                }
               
            }
          
            return null;
        }

        /// <summary>
        /// The email test looks only at the search string: when it passes, emails are compared as
        /// exact text ignoring case under the invariant culture, and otherwise phone numbers are
        /// compared as in FindByNumber.
        /// </summary>
        public IContact FindByNumberOrEmail(string number)
        {
            Contact contact;
            foreach (IContact icontact in this)
            {
                contact = (Contact)icontact;
                if (Syromex.IOSDatabase.Photos.IOSUtils.IsEmail(number))
                {
                    foreach (IContactNormalProperty item in contact.Emails)
                    {
                        if (string.Equals(item.Value, number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return contact;
                        }
                    }
                }
                else
                {
                    foreach (IContactNormalProperty item in contact.PhoneNumbers)
                    {
                        if (ZALRELIN.Common.PhoneNumberUtils.compare(item.Value, number, false))
                        {
                            return contact;
                        }
                    }
                }
            }
            return null;
        }

        #region IContactList Members
        IContact IContactList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Returns the first contact whose Id equals id, or null when there is none.
        /// </summary>
        public Contact Find(int id)
        {
            Contact contact;
            foreach (IContact icontact in this)
            {
                contact = (Contact)icontact;
                if (contact.Id == id)
                {
                    return contact;
                }
            }
            return null;
        }

       

        public IContact Add()
        {
            Contact contact = new Contact(this.owner);
            // Seeding with the previous id makes every id depend only on the one before it: the
            // first Add in a process seeds with 0, so each process starts the same sequence of
            // ids.
            Random r=new Random(rainid);
            rainid = r.Next();
            contact.Id = rainid;
            // New contacts go into a local account with id 0, and the account type is text
            // localized through ML.GetText.
            contact.AccountName = "Local";
            contact.AccountId = 0;
            contact.AccountType = ML.GetText("INF_PhoneAccount", "iDevice");

            // The contact is appended only after its id and account fields are set.
            Add(contact);
            return contact;
        }

        /// <summary>
        /// The name parts are set after Add, so the contact already has its id and is in the list.
        /// </summary>
        public IContact Add(string givenName, string middleName, string familyName)
        {
            IContact contact = Add();
            contact.GivenName = givenName;
            contact.MiddleName = middleName;
            contact.FamilyName = familyName;

            return contact;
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

        #region IContactList Members


        void IContactList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IContact IContactList.this[int index]
        {
            get
            {
                // Using as gives null instead of an exception when the stored item is not a
                // Contact.
                return base[index] as Contact;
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
