/*
 * Background task that refills the CallManager's call log from the device database. It clears the
 * list, wraps each record from CalllogDB in a CallItem added to the list, and marks the list
 * Loaded.
 */
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	class CalllogDBLoadTask : AsyncTask
	{
		private CallManager owner;
		private string localDBPath;
		private VersionKind version;

		public CalllogDBLoadTask(CallManager manager, string dir, VersionKind version, SyncCompletedHandler completed, object userState)
		: base(completed, userState)
		{
			this.owner = manager;
			// A root folder; CalllogDB appends the versioned subfolder and file name.
			this.localDBPath = dir;
			this.version = version;
		}

		protected override bool OnWork(object workUserState)
		{
			this.owner.CallLog.ListClear();

			// Loads data from Calllog database
			CalllogDB calllogDb = new CalllogDB(this.version, this.localDBPath);
			foreach (BaseCalllogRecord record in calllogDb.GetCalllogList())
			{
				CallItem item = new CallItem(this.owner);
				item.Record = record;
				this.owner.CallLog.Add(item);
				item.AcceptChanges();
			}

			this.owner.CallLog.SyncState = SyncState.Loaded;

			// Returns true even when the database is missing or the query failed, since CalllogDB
			// then returns fewer records instead of throwing.
			return true;
		}
	}
}
