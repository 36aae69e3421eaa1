/*
 * Keeps the call log entries of one BlackBerry 10 call manager as an in-memory list that can only
 * be loaded, never saved. Load marks the list as Loading and starts a CalllogDBLoadTask built from
 * the manager, which fills the list. Reset returns the list to the unloaded state and empties it.
 * Add and Find work on the list in memory, and the explicit interface members forward to the typed
 * versions.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	class CallItemList : DataItemList<CallItem, ICallItem>, ICallItemList
	{
		/// <summary>
		/// Handed to each CallItem made by Add, and to the load task along with its unzip path and
		/// device version.
		/// </summary>
		private CallManager owner;
		private SyncState syncState = SyncState.None;

		public CallItemList(CallManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Empties the list and sets the state back to None, so a later Load starts from an empty
		/// list.
		/// </summary>
		internal void Reset()
		{
			this.syncState = SyncState.None;
			base.ListClear();
		}

		/// <summary>
		/// Sets Loading before starting the task; the task itself sets Loaded when it finishes.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			this.syncState = SyncState.Loading;

			// The callback and userState go to the task unchanged.
			CalllogDBLoadTask task = new CalllogDBLoadTask(owner, owner.UnzipPath, owner.Device.BBVersion, callback, userState);
			task.Start();

			// The task is already started when it is returned, so callers wait on it or use the
			// callback and do not start it again.
			return task;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
		{
			throw new NotSupportedException();
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.Async; }
		}

		public SyncState SyncState
		{
			get { return this.syncState; }
			internal set { this.syncState = value; }
		}

		public MobileSyncSupports SyncSupports
		{
			// Save is not advertised here because both Save overloads throw NotSupportedException.
			get { return MobileSyncSupports.Load; }
		}

		/// <summary>
		/// The item is appended before it is returned, with no check for an existing entry with the
		/// same number and time.
		/// </summary>
		public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
		{
			CallItem item = new CallItem(owner, number, time, duration, calltype);
			this.Add(item);
			return item;
		}

		/// <summary>
		/// Linear search; returns null when no item has the id.
		/// </summary>
		public CallItem Find(int id)
		{
			foreach (CallItem item in this)
			{
				if(item.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives null for an unknown id, as the typed Find does.
		/// </summary>
		ICallItem ICallItemList.Find(int id)
		{
			return this.Find(id);
		}

		void ICallItemList.Clear()
		{
			this.Clear();
		}

		bool ICallItemList.Remove(ICallItem value)
		{
			return this.Remove(value);
		}

		void ICallItemList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		ICallItem ICallItemList.this[int index]
		{
			get { return this[index]; }
		}

		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}
	}
}
