/*
 * Gives the backup device a call log stored in one property-list file, read and written through
 * the device's FileManager. In PrepareSave, CalllogManager decides whether the list must be loaded
 * or cleared before a save. CallItemList loads and saves the file, and it numbers new calls above
 * the highest id it has seen. CallItem stores times in UTC and durations in seconds. Call control
 * is absent: Hangup throws, the call-in event keeps no handlers, and the capabilities are None.
 */
using System;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
	/// <summary>
	/// Call manager for desktop, can perform changing operations partialy.
	/// </summary>
	class CalllogManager : ICallManager, IMobilePrepareSaveSync {
		private BackupDevice device;
		private CallItemList callList;

		public CalllogManager (BackupDevice device) {
			this.device = device;
			this.callList = new CallItemList (this);
		}

		public IAsyncTask ClearAll (SyncCompletedHandler completed, object userState) {
			AsyncTask task = new AsyncTask (new AsyncTaskWorkCallback (ClearWork), null, completed, userState);
			task.Start ();
			return task;
		}
		/// <summary>
		/// Runs inside the AsyncTask started by ClearAll. It empties the list, marks the list
		/// Loaded so PrepareSave will not read the file again, raises the list version, and reports
		/// success.
		/// </summary>
		private bool ClearWork (AsyncTask task, object userState) {
			this.callList.ListClear ();
			callList.SyncState = SyncState.Loaded;
			callList.IncVersion ();

			return true;
		}
		// IMobilePrepareSaveSync
		public IAsyncTask PrepareSave (PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			// There isn't way to get call type data of backup in desktop,
			// so default only operation of call items can.

			switch (purpose) {
				// A list not loaded yet is read first, so appended calls join the saved ones.
				case PurposeOfPrepareSave.EnsureLoaded:
					if (this.callList.SyncState == SyncState.Loaded) {
						return new DummyAsyncTask (true, completed, userState);
					}
					return callList.Load (completed, userState);

				case PurposeOfPrepareSave.SaveOptional:
					if (this.callList.SyncState == SyncState.Loaded) {
						return new DummyAsyncTask (true, completed, userState);
					} else {
						return callList.Load (completed, userState);
					}

				// Empties the list through the background ClearAll task instead of loading it.
				case PurposeOfPrepareSave.ResetIfSavingNow:
					return this.ClearAll (completed, userState);

				default:
					throw new ArgumentOutOfRangeException ("Purpose");

			}
		}

		// ICallManager
		public BackupDevice Device {
			get { return this.device; }
		}
		public ICallItemList CallLog {
			get { return this.callList; }
		}
		public IAsyncTask Hangup (SyncCompletedHandler completed) {
			throw new NotSupportedException ();
		}
		public event CallInEventHandler CallInNotification {
			add {}
			remove {}
		}
		public CallCapacitabilities Capacitabilities {
			get { return CallCapacitabilities.None; }
		}
	}

	// CallItemList
	////////////////
	/// <summary>List of call log</summary>
	class CallItemList : ReadWriteSyncItemList<CallItem, ICallItem>, ICallItemList {
		private const string CallListName = "Calllogs.list";
		private CalllogManager owner; 
		/// <summary>
		/// The highest call id seen: set from loaded records and raised by Add. It only grows, so
		/// each id handed out stays above every id loaded so far.
		/// </summary>
		private int maxId;

		public CallItemList (CalllogManager owner) {
			this.owner = owner;
		}

		//----------------------------
		protected override bool OnSave (AsyncTask task, object userState) {
			// Gathers every item's record into one CalllogContent and writes it to Calllogs.list.
			// AcceptChanges runs only when SavePList reports success, and that result goes back to
			// the task.
			CalllogContent contents = new CalllogContent ();
			contents.Calllog = base.GetRecords<CalllogRecord> ();

			bool result = owner.Device.FileManager.SavePList (CallListName, contents);
			if (result)
				AcceptChanges ();
			return result;
		}
		protected override bool OnLoad (AsyncTask task, object userState) {
			// The list is emptied before reading, so a reload replaces the items rather than
			// adding to them. When LoadPList returns null, the list stays empty and the load still
			// returns true.
			base.ListClear();

			CalllogContent contents = owner.Device.FileManager.LoadPList<CalllogContent> (CallListName);
			if (contents != null) {
				if (contents.Calllog != null) {
					foreach (CalllogRecord record in contents.Calllog) {
						CallItem item = new CallItem (owner, record);
						ListAdd (item);
						// Each item read from the file is accepted right after it is added.
						item.AcceptChanges ();
						// With loaded ids 3, 7 and 5, maxId ends at 7, so the next Add gives 8.
						if (item.Id > maxId)
							maxId = item.Id;
					}
				}
				return true;
			}
			return true;
		}

		// ICallItemList
		public ICallItem Add (string number, DateTime time, TimeSpan duration, CallType calltype) {
			CallItem item = new CallItem (owner, number, time, duration, calltype);
			// The pre-increment both gives the id and records it; with maxId at 7, the call gets 8
			// and maxId becomes 8.
			item.Id = ++maxId;
			base.Add (item);

			return item;
		}
		/// <summary>
		/// Stops at the first item with the id and returns null when none matches.
		/// </summary>
		public ICallItem Find (int id) {
			ICallItem find = null;
			foreach (ICallItem item in this) {
				if (item.Id == id) {
					find = item;
					break;
				}
			}
			return find;
		}

		void ICallItemList.Clear () {
			base.Clear ();
		}
		bool ICallItemList.Remove (ICallItem value) {
			return base.Remove (value);
		}
		void ICallItemList.RemoveAt (int index) {
			base.RemoveAt (index);
		}

		ICallItem ICallItemList.this[int index] {
			get { return base [index]; }
		}
	}

	// CallItem
	////////////
	class CallItem : DeviceObject<CalllogRecord>, ICallItem {
		private CalllogManager owner;

		public CallItem (CalllogManager owner, CalllogRecord callLog) {
			this.owner = owner;
			this.Record = callLog;
		}
		public CallItem (CalllogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype) {
			this.owner = owner;
			this.Record.Number = number;
			// The time is stored in UTC, and the Time getter turns it back into local time.
			this.Record.Time = Util.LocalToUtc (time);
			// Stored as seconds: 2 minutes 30 seconds is kept as 150 and read back with
			// TimeSpan.FromSeconds.
			this.Record.Duration = duration.TotalSeconds;
			this.Record.CallType = calltype;
		}

		// ICallItem
		public string Number {
			get { return Record.Number; }
		}
		public DateTime Time {
			get { return Util.UtcToLocal (Record.Time); }
		}
		public TimeSpan Duration {
			get { return TimeSpan.FromSeconds (Record.Duration); }
		}
		public CallType CallType {
			get { return Record.CallType; }
		}
		public int ContactId {
			get { return Record.ContactId; }
		}
		public string ContactName {
			get { return Record.ContactName; }
		}
		// For assigning
		public int Id {
			get { return Record.Id; }
			set { Record.Id = value; }
		}
		// IMobileItemSync
		IAsyncTask IMobileItemSync.Save (SyncItemCompletedHandler callback, object userState) {
			return Save (callback, userState);
		}
	}
}
