/*
 * Wraps one BlackBerry 10 call log record as a call item that cannot be saved. An item is built
 * either empty, for a record assigned later, or from explicit number, time, duration and type
 * values.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Call item implementation.
	/// </summary>
	class CallItem : BaseCalllog<BaseCalllogRecord>, ICallItem
	{
		private CallManager owner;

		public CallItem(CallManager owner)
		{
			this.owner = owner;
		}

		public CallItem(CallManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
		{
			this.owner = owner;
			Record.number = number;
			Record.time = time;
			Record.duration = duration;
			Record.calltype = calltype;
			// The id comes from a Random seeded with a new Guid's hash, so it is not tied to any
			// database row and two items can share an id.
			Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		/// <summary>
		/// Saving is never supported; every call throws.
		/// </summary>
		public override IAsyncTask Save(ZALRELIN.Device.SyncItemCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}
	}

} // end namespace
