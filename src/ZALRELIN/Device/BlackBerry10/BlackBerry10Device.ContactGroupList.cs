/*
 * Holds a contact manager's groups as a typed list that can be searched by name or id and grown in
 * memory, while both Save overloads throw NotSupportedException and sync support is reported as
 * read-only. New groups are built around the owning ContactManager and appended to the list. The
 * device reference is taken from that owner at construction. The explicit IContactGroupList
 * members forward to the public typed methods or to the base list.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry10 {
	internal class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList
	{
		private ContactManager owner;
		private BlackBerry10Device device;
		private SyncState syncState;

		private Dictionary<int, ContactGroup> groupsDict;

		#region Constructor

		internal ContactGroupList(ContactManager owner)
		{
			this.owner = owner;
			this.device = owner.Device;
		}

		#endregion

		#region IMobileReadSync Members

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Returns null when the dictionary has not been created or has no entry for groupId,
		/// because TryGetValue leaves group at null on a miss.
		/// </summary>
		public ContactGroup FindByDict(int groupId)
		{
			ContactGroup group = null;
			if (groupsDict != null)
				groupsDict.TryGetValue(groupId, out group);
			return group;
		}

		#region IContactGroupList Members

		/// <summary>
		/// The new group is appended before it is returned, so it is immediately visible to the
		/// Find overloads.
		/// </summary>
		public IContactGroup Add()
		{
			ContactGroup newItem = new ContactGroup(owner);
			Add(newItem);
			return newItem;
		}

		public IContactGroup Add(string name)
		{
			ContactGroup newItem = new ContactGroup(owner, name);
			Add(newItem);
			return newItem;
		}

		IContactGroup IContactGroupList.Find(string name)
		{
			return Find(name);
		}

		/// <summary>
		/// Case-insensitive name comparison; when several groups share a name, the one earliest in
		/// the list is returned.
		/// </summary>
		public ContactGroup Find(string name)
		{
			foreach (ContactGroup g in this)
				if (String.Compare(g.Name, name, true) == 0)
					return g;

			return null;
		}

		IContactGroup IContactGroupList.Find(int id)
		{
			return Find(id);
		}

		/// <summary>
		/// Linear scan over the list that returns the first group whose Id equals id, or null.
		/// </summary>
		public ContactGroup Find(int id)
		{
			foreach (ContactGroup g in this) 
				if (g.Id == id)
					return g;
			return null;
		}


		public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotSupportedException();
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.DeviceDB | MobileSyncMethods.WebDAV; }
		}

		public SyncState SyncState
		{
			get { 	return syncState; }
			internal set { syncState = value; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.ReadOnly; }
		}

		void IContactGroupList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IContactGroup IContactGroupList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion

		/// <summary>
		/// SyncVersion is exposed only through the IMobileReadSync interface and comes from the
		/// DataItemList base.
		/// </summary>
		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}
	}
}
