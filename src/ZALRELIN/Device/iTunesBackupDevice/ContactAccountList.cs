/*
 * Holds a backup device's contact accounts as a plain list and reports its sync status. Load only
 * marks the list synchronized and bumps its version without changing its contents. Adding accounts
 * always throws NotSupportedException, and lookups go by name ignoring case.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice {
	class ContactAccountList : List<IContactAccount>
		, IContactAccountList
		, IMobileReadSync {
		iTunesBackupDevice device;

		internal ContactAccountList(iTunesBackupDevice device) {
			this.device = device;
		}

		#region Load
		/// <summary>
		/// Each call increments syncVersion, so callers can compare versions to see that a load
		/// happened; callback and userState go to a DummyAsyncTask built with true.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState) {
			state = SyncState.Synchronized;
			syncVersion++;

			return new DummyAsyncTask(true, callback, userState) ;
		}
		#endregion

		#region Add
		public IContactAccount Add() {
			throw new NotSupportedException();
		}

		public IContactAccount Add(string name) {
			throw new NotSupportedException();
		}
		#endregion

		#region Find
		/// <summary>
		/// Returns the first account whose name matches ignoring case, or null when none matches or
		/// the list is empty.
		/// </summary>
		public IContactAccount Find(string accountName) {
			foreach (var a in this) {
				if (string.Compare(a.Name, accountName, true) == 0) {
					return a;
				}
			}
			return null;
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

		int syncVersion = 0;
		public int SyncVersion {
			get {
				return syncVersion;
			}
		}

		public MobileSyncSupports SyncSupports {
			get {
				return MobileSyncSupports.ContactAccount;
			}
		}
		#endregion

		#region IContactAccountList Members
		void IContactAccountList.RemoveAt(int index) {
			this.RemoveAt(index);
		}

		IContactAccount IContactAccountList.this[int index] {
			get {
				return this[index];
			}
		}
		#endregion
	}
}
