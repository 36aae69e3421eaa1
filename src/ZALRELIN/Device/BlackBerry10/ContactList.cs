/*
 * Holds the contacts of one BlackBerry 10 contact manager in memory, with lookups by id and by
 * phone number and creation of contacts with generated ids. Load does not fill the list and Save
 * throws, so the contacts come from elsewhere, and SyncSupports reports None. SyncState has an
 * internal setter, so manager code can mark the list Loaded, and that is what makes EnsureLoad
 * return true.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	class ContactList : DataItemList<Contact, IContact>, IContactList
	{
		#region Private Field

		/// <summary>
		/// Passed to every Contact created by Add, so that contact's group names are resolved
		/// through this manager.
		/// </summary>
		private ContactManager owner;
		private BlackBerry10Device device;
		private SyncState syncState;
		/// <summary>
		/// Static, so it is shared by every ContactList: it holds the id most recently generated
		/// and seeds the next one.
		/// </summary>
		private static int rainid;

		#endregion

		#region Constructor

		internal ContactList(ContactManager owner, BlackBerry10Device device)
		{
			this.owner = owner;
			this.device = device;
		}

		#endregion

		#region Public Method

		/// <summary>
		/// Returns true at once when the list is already Loaded; otherwise the result depends on
		/// the task that Load returns.
		/// </summary>
		public bool EnsureLoad()
		{
			if (this.syncState != SyncState.Loaded)
			{
				IAsyncTask taskNew = this.Load(null, null);
				// Load here returns null, so this returns false whenever the list is not yet
				// Loaded.
				return taskNew != null && taskNew.WaitDone(-1);
			}
			return true;
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// Uses a page size of 100 and no page handler.
			return this.Load(100, null, completed, userState);
		}

		public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
		{
			// Contacts are filled by the manager's load task, not through this list.
			return null;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
		{
			throw new NotSupportedException();
		}

		private void OnSaveContacts(object sender, SyncCompletedEventArgs args)
		{
			if (args.Result == SyncResult.Success)
			{
				this.syncState = SyncState.Loaded;
			}
		}

		public IContact FindByNumber(string number)
		{
			foreach (Contact item in this)
			{
				foreach (IContactNormalProperty property in item.PhoneNumbers)
				{
					// Returns the first contact whose number matches loosely; later matches are
					// ignored.
					if (PhoneNumberUtils.compare(property.Value, number, false))
					{
						return item;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same loose comparison and search order as FindByNumber, but returns the full
		/// name of the first match, or null when no number matches or the list is empty.
		/// </summary>
		public string GetContactNameByNumber(string number)
		{
			foreach (Contact item in this)
			{
				foreach (IContactNormalProperty property in item.PhoneNumbers)
				{
					if (PhoneNumberUtils.compare(property.Value, number, false))
					{
						return item.FullName;
					}
				}
			}

			return null;		
		}

		IContact IContactList.Find(int id)
		{
			return this.Find(id);
		}

		/// <summary>
		/// Linear scan that returns the first contact with this id, or null when none has it.
		/// </summary>
		public Contact Find(int id)
		{
			foreach (Contact item in this)
			{
				if(item.Id == id)
				{
					return item;
				}
			}

			return null;
		}
		#endregion

		#region IContactList Members

		public IContact Add()
		{
			Contact item = new Contact(this.owner);
			// Seeded from the previous id, so the sequence of ids repeats the same way on every
			// run and may collide with loaded contact ids.
			Random random = new Random(rainid);
			// Each call replaces the shared value, so the next Add in any list is seeded from this
			// new id.
			rainid = random.Next();
			item.Id = rainid;
			this.Add(item);
			return item;
		}

		/// <summary>
		/// The names are set after the contact is already in the list.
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

		#region IMobileListSync Members

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.Async; }
		}

		public SyncState SyncState
		{
			get { return this.syncState; }
			internal set { this.syncState = value; }
		}

		/// <summary>
		/// Neither load nor save is advertised, since Load returns null and both Save overloads
		/// throw.
		/// </summary>
		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.None; }
		}

		#endregion

		#region IContactList Members


		void IContactList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		#endregion

		#region IContactList Members

		IContact IContactList.this[int index]
		{
			get { return this[index]; }
		}

		#endregion

		#region IMobileReadSync Members

		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}

		#endregion
	}
}
