/*
 * Keeps the contacts of a ContactManager and finds them by id, by phone number or by email. New
 * contacts get a generated id and a local account before they are appended. Load and Save return
 * null. OnLoadStart applies the same 500 ms throttle on the owner's lastDownLoadTime as the group
 * list, so both lists share one stamp.
 */
using System;
using System.ComponentModel;
using Mono.Data.Sqlite;
using ZALRELIN.Common;

using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice {
	class ContactList : DataItemList<Contact, IContact>
		, IContactList
		, IMobileListSync
		, IMobileReadSync
		, IMobileWriteSync {
		ContactManager owner;
		iTunesBackupDevice device;

		internal ContactList(ContactManager owner, iTunesBackupDevice device) {
			this.owner = owner;
			this.device = device;
		}

		#region LoadTaskComplete
		void LoadTaskComplete(object sender, EventArgs e) {
			
		}
		#endregion

        void OnLoadStart(object sender, CancelEventArgs args){
            var sub_time= Environment.TickCount - owner.lastDownLoadTime;
            var rst = (sub_time > (50 * 10));
			if (rst) {
                owner.lastDownLoadTime = Environment.TickCount;
			}

            args.Cancel = (!rst);
		}
		#region Load
		public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
			return null;
		}
		#endregion

		#region Save
		public IAsyncTask Save(SyncCompletedHandler callback, object userState) {
			return Save(callback, null, userState);
		}


		public IAsyncTask Save(SyncCompletedHandler completed
			, SyncItemCompletedHandler itemCallback
			, object userState) {
			return null;
		}
		#endregion

		#region FindByNumber
		/// <summary>
		/// Returns the first contact, in list order, that has any phone number
		/// PhoneNumberUtils.compare matches against number, or null.
		/// </summary>
		public IContact FindByNumber(string number) {
			foreach (Contact c in this) {
				foreach (IContactNormalProperty p in c.PhoneNumbers) {
					if (PhoneNumberUtils.compare(p.Value, number, false)) {
						return c;
					}
				}
			}

			return null;
		}
		#endregion


		/// <summary>
		/// Finds a contact by phone number or email.
		/// </summary>
		/// <returns>The matching contact, or null.</returns>
		/// <param name="number">Phone number or email.</param>
		public IContact FindByNumberOrEmail(string number) {
			// The input is tested for an email shape inside the loop, once per contact. Emails are
			// compared ignoring case with the invariant culture, and any other input is compared
			// as a phone number.
			foreach (Contact c in this) {
				if (IOSUtils.IsEmail(number)) {
					foreach (IContactNormalProperty email in c.Emails) {
						if (string.Equals(email.Value, number, StringComparison.InvariantCultureIgnoreCase)) {
							return c;
						}
					}
				} else {
					foreach (IContactNormalProperty p in c.PhoneNumbers) {
						if (PhoneNumberUtils.compare(p.Value, number, false)) {
							return c;
						}
					}
				}
			}

			return null;
		}

		#region IContactList
        IContact IContactList.Find(int id) {
			return Find(id);
		}
		#endregion

		#region Find
		public Contact Find(int id) {
			foreach (Contact c in this) {
				if (c.Id == id) {
					return c;
				}
			}
			
			return null;
		}
		#endregion

        /// <summary>
        /// The last id handed out. It is static, so every ContactList shares it, and it starts at
        /// 0.
        /// </summary>
        static int rainid;
		#region Add
		public IContact Add() {
			var c = new Contact(owner);
            // Seeding Random with the previous id makes the id sequence the same on every run,
            // starting from the value drawn with seed 0.
            Random r = new Random(rainid);
            rainid = r.Next();
            c.Id = rainid;
			c.AccountName = "Local";
			c.AccountId = 0;
			c.AccountType = DORLAVIO.Localization.ML.GetText("INF_PhoneAccount", "iDevice");
			this.Add(c);
			return c;
		}

		public IContact Add(string givenName
			, string middleName
			, string familyName) {
			// Names are set after Add(), so the contact already has its id and Local account.
			IContact c = this.Add();
			c.GivenName = givenName;
			c.MiddleName = middleName;
			c.FamilyName = familyName;

			return c;
		}
		#endregion

		#region IMobileReadSync Members
		public MobileSyncMethods SupportSyncMethods {
			get {
				return MobileSyncMethods.Primary | MobileSyncMethods.Local;
			}
		}

		SyncState state = SyncState.None;
		public SyncState SyncState {
			get {
				return state;
			}
		}

		internal void SetSyncState(SyncState state) {
			this.state = state;
		}

		public MobileSyncSupports SyncSupports {
			get {
				return MobileSyncSupports.Contact;
			}
		}

		void IContactList.RemoveAt(int index) {
			RemoveAt(index);
		}

		IContact IContactList.this[int index] {
			get {
				return this[index];
			}
		}

		/// <summary>
		/// This explicit implementation forwards to the version kept by DataItemList rather than to
		/// a field of this class.
		/// </summary>
		int IMobileReadSync.SyncVersion {
			get {
				return base.SyncVersion;
			}
		}
		#endregion
	}
}
