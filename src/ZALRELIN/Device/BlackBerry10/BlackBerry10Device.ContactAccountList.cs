/*
 * Exposes a device's contact accounts as a searchable list that cannot be added to: both Add
 * overloads throw NotSupportedException and sync support is reported as read-only.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry10 {
	internal class ContactAccountList : List<IContactAccount>, IContactAccountList
	{
		#region Fields

		private BlackBerry10Device device;

		private SyncState syncState;
		private int syncVersion;

		#endregion

		internal ContactAccountList(BlackBerry10Device device)
		{
			this.device = device;
		}

		#region IMobileReadSync Members

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			return null;
		}

		#endregion

		#region IContactAccountList Members

		public IContactAccount Add()
		{
			throw new NotSupportedException();
		}

		public IContactAccount Add(string name)
		{
			throw new NotSupportedException();
		}
	
		/// <summary>
		/// Scans the list in order with a case-insensitive String.Compare and returns the first
		/// account whose Name matches, or null when none does or the list is empty.
		/// </summary>
		public IContactAccount Find(string accountName)
		{
			foreach (IContactAccount a in this)
				if (String.Compare(a.Name, accountName, true) == 0)
					return a;

			return null;
		}
	
		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.DeviceDB | MobileSyncMethods.WebDAV; }
		}

		public SyncState SyncState
		{
			get
			{
				return syncState;
			}
			internal set
			{
				syncState = value;
			}
		}

		public int SyncVersion
		{
			get { return syncVersion; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.ReadOnly; }
		}

		/// <summary>
		/// Forwards to List&lt;T&gt;.RemoveAt, so an index outside 0..Count-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		void IContactAccountList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		IContactAccount IContactAccountList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
}
