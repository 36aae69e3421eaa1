/*
 * Gives the backup device one contact manager over four lists (contacts, groups, accounts and
 * property labels), each built with this manager as its owner. Load combines the load tasks of the
 * four lists into one MultiAsyncTask, and OnLoaded turns its result into SyncState. ClearAll
 * empties the lists at once. PrepareSave chooses between those two paths, and SyncVersion is
 * summed from the lists.
 */
using System;

using ZALRELIN;

namespace ZALRELIN.Device.Backup {
	/// <summary>
	/// Contact manager for desktop, can perform changing operations partialy.
	/// </summary>
	class ContactManager : IContactManager, IMobileReadSync, IMobilePrepareSaveSync {
		private BackupDevice device;
		private ContactList contactList;
		private ContactGroupList groupList;
		private ContactAccountList accountList;
		private ContactPropertyLabelList labelList;

		/// <summary>
		/// Set only by OnLoaded and ClearAll; PrepareSave reads it to decide whether a load is
		/// needed.
		/// </summary>
		private SyncState syncState;
		private int syncVersion;

		public ContactManager (BackupDevice device) {
			this.device = device;
			this.contactList	= new ContactList (this);
			this.groupList		= new ContactGroupList (this);
			this.accountList	= new ContactAccountList (this);
			this.labelList		= new ContactPropertyLabelList (this);
		}

		// IContactManager
		public IContactList Contacts {
			get { return this.contactList; }
		}
		public IContactGroupList Groups {
			get { return this.groupList; }
		}
		public IContactAccountList Accounts {
			get { return this.accountList; }
		}
		public IContactPropertyLabelList Labels {
			get { return this.labelList; }
		}

		public ContactCapacitabilities Capacitabibities {
			get { return ContactCapacitabilities.Readable | ContactCapacitabilities.Writeable; }
		}
		/// <summary>
		/// The list load tasks get no callbacks of their own: OnLoaded receives the combined
		/// result, and callback and userState go to the caller.
		/// </summary>
		public IAsyncTask Load (SyncCompletedHandler callback, object userState) {
			MultiAsyncTask task = new MultiAsyncTask (new SyncCompletedHandler (OnLoaded), callback, null, userState);
			task.Add (this.accountList.GetLoadTask (null, null));
			task.Add (this.groupList.GetLoadTask (null, null));
			task.Add (this.labelList.GetLoadTask (null, null));
			task.Add (this.contactList.GetLoadTask (null, null));
			task.Start ();
			
			return task;
		}
		/// <summary>
		/// Any result other than Successed sets Error, so a later PrepareSave with EnsureLoaded or
		/// SaveOptional loads again.
		/// </summary>
		private void OnLoaded (object sender, SyncCompletedEventArgs e) {
			if (e.Result == SyncResult.Successed) {
				this.syncState = SyncState.Loaded;
			} else {
				this.syncState = SyncState.Error;
			}
		}
		/// <summary>
		/// Empties all four lists synchronously and marks the manager Loaded, because the empty
		/// state needs no reading; the returned DummyAsyncTask carries true and the caller's
		/// callback.
		/// </summary>
		public IAsyncTask ClearAll (SyncCompletedHandler callback, object userState) {
			this.accountList.Clear ();
			this.contactList.ListClear ();
			this.groupList.ListClear ();
			this.labelList.Clear ();
			this.syncState = SyncState.Loaded;
			this.syncVersion ++;

			return new DummyAsyncTask (true, callback, userState);
		}
		// IMobilePrepareSaveSync
		public IAsyncTask PrepareSave (PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			// EnsureLoaded and SaveOptional behave alike: a manager that is already loaded gets a
			// DummyAsyncTask with true, and any other state runs Load. ResetIfSavingNow clears
			// instead of reading.
			switch (purpose) {
				case PurposeOfPrepareSave.EnsureLoaded:
					if (this.SyncState == SyncState.Loaded) {
						return new DummyAsyncTask (true, completed, userState);
					}
					return Load (completed, userState);

				case PurposeOfPrepareSave.SaveOptional:
					if (this.SyncState == SyncState.Loaded) {
						return new DummyAsyncTask (true, completed, userState);
					} else {
						return Load (completed, userState);
					}

				case PurposeOfPrepareSave.ResetIfSavingNow:
					return this.ClearAll (completed, userState);

				default:
					throw new ArgumentOutOfRangeException ("Purpose");

			}
		}
		// IMobileReadSync
		public BackupDevice Device {
			get { return this.device; }
		}
		public SyncState SyncState {
			get { return this.syncState; }
		}
		public int SyncVersion {
			// A change in any list changes this sum; for example, list versions 1, 2, 0 and 5 give
			// 8.
			get { return this.accountList.SyncVersion + this.groupList.SyncVersion + this.labelList.SyncVersion + this.contactList.SyncVersion; }
		}
		public MobileSyncSupports SyncSupports {
			get { return MobileSyncSupports.Readable | MobileSyncSupports.Writeable; }
		}
	}
}
