using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A read-only view of the call record; only Save, which each platform supplies, writes
	/// anything back.
	/// </summary>
	public abstract class BaseCalllog<T> : DataItem<T>, ICallItem where T : BaseCalllogRecord, new()
	{
		public int Id
		{
			get { return Record.id; }
		}

		public string Number
		{
			get { return Record.number; }
		}

		public DateTime Time
		{
			get { return Record.time; }
		}

		public TimeSpan Duration
		{
			get { return Record.duration; }
		}

		public CallType CallType
		{
			get { return Record.calltype; }
		}

		public int ContactId
		{
			get { return Record.contactid; }
		}

		public string ContactName
		{
			get { return Record.contactname; }
		}

		public abstract IAsyncTask Save(SyncItemCompletedHandler completed, object userState);
	}
}
