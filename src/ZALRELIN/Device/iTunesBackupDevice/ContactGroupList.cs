/*
 * Keeps the contact groups of a ContactManager, creates new ones bound to that manager and finds
 * them by name or id. Load and both Save overloads return null, and the two-argument Save forwards
 * to the three-argument one with no per-item handler. OnLoadStart applies a throttle shared
 * through the owner: a load may start only when more than 500 ms have passed since the last
 * accepted one.
 */
using System;
using System.ComponentModel;

namespace ZALRELIN.Device.iTunesBackupDevice {
	class ContactGroupList : DataItemList<ContactGroup, IContactGroup>
		, IContactGroupList
		, IMobileListSync
		, IMobileReadSync
		, IMobileWriteSync {
		ContactManager owner;
		iTunesBackupDevice device;

		/// <summary>
		/// The device is read from the owner, so the owner must already have its Device set when
		/// the list is built.
		/// </summary>
		internal ContactGroupList(ContactManager owner) {
			this.owner = owner;
			this.device = owner.Device;
		}

		#region Load

		public IAsyncTask Load(SyncCompletedHandler callback, object userState) {
			return null;
		}
		#endregion

		/// <summary>
		/// Lets a load go ahead only if more than 500 ms have passed since owner.lastDownLoadTime,
		/// and then stamps the current time; for example ticks 10000 with a last stamp of 9700 give
		/// 300, so Cancel is set and the stamp stays unchanged.
		/// </summary>
		void OnLoadStart(object sender, CancelEventArgs args){
            var sub_time= Environment.TickCount - owner.lastDownLoadTime;
            var rst= (sub_time > (50 * 10));
			if (rst) {
                owner.lastDownLoadTime = Environment.TickCount;
			}

            args.Cancel = (!rst);
		}

		#region Add
		public IContactGroup Add() {
			ContactGroup gr = new ContactGroup(owner);
			this.Add(gr);
			return gr;
		}

		/// <summary>
		/// The group is created through Add(), so it is already in the list before its name is set.
		/// </summary>
		public IContactGroup Add(string name) {
			IContactGroup gr = this.Add();
			gr.Name = name;

			return gr;
		}
		#endregion

		#region Find
		
		IContactGroup IContactGroupList.Find(string name) {
			return this.Find(name);
		}

		public ContactGroup Find(string name) {
			foreach (ContactGroup g in this) {
				if (string.Compare(g.Name, name, true) == 0) {
					return g;
				}
			}

			return null;
		}
		#endregion

		#region Find
		IContactGroup IContactGroupList.Find(int id) {
			return Find(id);
		}

		public ContactGroup Find(int id) {
			foreach (ContactGroup g in this) {
				if (g.Id == id) {
					return g;
				}
			}

			return null;
		}
		#endregion

		#region Save
		/// <summary>
		/// Save the specified allCompleted and userState.
		/// </summary>
		/// <param name="allCompleted">All completed.</param>
		/// <param name="userState">User state.</param>
		public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState) {
			return Save(allCompleted, null, userState);
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted
			, SyncItemCompletedHandler itemCompleted
			, object userState) {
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

		public MobileSyncSupports SyncSupports {
			get {
				return MobileSyncSupports.Contact;
			}
		}


		void IContactGroupList.RemoveAt(int index) {
			RemoveAt(index);
		}

		IContactGroup IContactGroupList.this[int index] {
			get {
				return this[index];
			}
		}
		int IMobileReadSync.SyncVersion {
			get {
				return base.SyncVersion;
			}
		}
		#endregion
	}
}
