/*
 * Holds the contact, group, account and label lists for a BlackBerry 10 device and loads them
 * through LoadContactDBTask from the unzip folder. Load sets the state to Loading and starts the
 * task; OnLoadContacts then moves the state to Loaded or Error before the caller's callback runs.
 * EnsureLoad waits for a running load or starts a new one. Reset returns every state to None and
 * empties the lists. Clearing and prepare-save throw NotSupportedException.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	class ContactManager : IContactManager, IMobilePageReadSync, IMobilePrepareSaveSync
	{
		private BlackBerry10Device device;
		private ContactList contacts;
		private ContactGroupList groups;
		private ContactAccountList accounts;
		private ContactPropertyLabelList labels;
		private SyncState syncState;
		private IAsyncTask loadTask;
		private string unZipPath;

		public ContactManager(BlackBerry10Device device, string unZipPath)
		{
			this.device = device;
			this.unZipPath = unZipPath;
			accounts = new ContactAccountList(device);
			groups = new ContactGroupList(this);
			contacts = new ContactList(this, device);
			labels = new ContactPropertyLabelList();
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// Uses a page size of 100 and no page callback.
			return this.Load(100, null, completed, userState);
		}

		public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
		{
			// OnLoadContacts is combined first, so it runs before completed and the caller's
			// callback already sees Loaded or Error.
			SyncCompletedHandler handler = this.OnLoadContacts;
			if (completed != null)
			{
				handler += completed;
			}
			LoadContactDBTask loadTask = new LoadContactDBTask(this, this.unZipPath, device.BBVersion, handler, userState);
			this.loadTask = loadTask;
			// Set before Start so that an EnsureLoad call made meanwhile sees Loading and waits on
			// this task.
			this.syncState = SyncState.Loading;
			loadTask.Start();
			return loadTask;
		}

		/// <summary>
		/// If a load is running and the wait succeeds, returns true at once. Otherwise any state
		/// other than Loaded starts a fresh load and waits for it. Returns true straight away when
		/// already Loaded.
		/// </summary>
		public bool EnsureLoad()
		{
			bool WaitResult = false;
			// Copied to a local because OnLoadContacts sets the field to null when the task
			// finishes.
			IAsyncTask taskInProgress = this.loadTask;
			if (this.syncState == SyncState.Loading && taskInProgress != null)
			{
				WaitResult = taskInProgress.WaitDone();
				if (WaitResult)
				{
					return WaitResult;
				}
			}
			if (this.syncState != SyncState.Loaded)
			{
				IAsyncTask taskNew = this.Load(null, null);
				return taskNew.WaitDone();
			}
			return true;
		}

		internal void Reset()
		{
			// States go back to None before the lists are emptied, so the next EnsureLoad starts a
			// new load.
			this.syncState = SyncState.None;
			this.contacts.SyncState = SyncState.None;
			this.accounts.SyncState = SyncState.None;
			this.groups.SyncState = SyncState.None;

			this.accounts.Clear();
			this.groups.ListClear();
			this.contacts.ListClear();
		}

		private void OnLoadContacts(object sender, SyncCompletedEventArgs args)
		{
			// The finished task is dropped so that EnsureLoad no longer waits on it.
			this.loadTask = null;
			if (args.Result == SyncResult.Success)
			{
				this.syncState = SyncState.Loaded;
			}
			else
			{
				this.syncState = SyncState.Error;
			}
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public BlackBerry10Device Device
		{
			get { return this.device; }
		}

		public SyncState SyncState
		{
			get
			{
				return this.syncState;
			}
			set
			{
				this.syncState = value;
			}
		}

		public int SyncVersion
		{
			// Sum of the account, group and contact list versions; labels are not counted.
			get { return accounts.SyncVersion + groups.SyncVersion + contacts.SyncVersion; }
		}

		public MobileSyncSupports SyncSupports
		{
			// Load is the only supported operation.
			get { return MobileSyncSupports.Load; }
		}

		public ContactCapacitabilities Capacitabibities
		{
			get { return ContactCapacitabilities.Add | ContactCapacitabilities.Edit | ContactCapacitabilities.Accounts | ContactCapacitabilities.Groups; }
		}

		IContactAccountList IContactManager.Accounts
		{
			get { return accounts; }
		}

		public ContactAccountList Accounts
		{
			get { return accounts; }
		}

		public ContactGroupList Groups
		{
			get { return groups; }
		}

		IContactGroupList IContactManager.Groups
		{
			get { return groups; }
		}

		public ContactList Contacts
		{
			get { return contacts; }
		}

		IContactList IContactManager.Contacts
		{
			get { return contacts; }
		}

		public ContactPropertyLabelList Labels
		{
			get { return labels; }
		}

		IContactPropertyLabelList IContactManager.Labels
		{
			get { return labels; }
		}

	}
}
