using System.Threading;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The part of a data item list that its items talk to: the version counter, and the change and
	/// commit events that an item's edits raise.
	/// </summary>
	public abstract class DataItemListInternal
	{
		private int syncVersion;

		public event DataItemChangeEventHandler ItemChanged;

		public event DataItemCommitEventHandler ItemCommited;

		public int SyncVersion
		{
			get { return syncVersion; }
		}

		public int IncVersion()
		{
			return Interlocked.Increment(ref syncVersion);
		}

		/// <summary>
		/// An item left the list by itself (an added item deleted or rejected, a deleted one accepted).
		/// </summary>
		internal abstract void RemoveItem(IDataItem item);

		internal void NotifyChanged(DataItemAction action, IDataItem item)
		{
			OnItemChanged(new DataItemChangeEventArgs(action, item));
		}

		internal void NotifyCommited(IDataItem item)
		{
			OnItemCommited(new DataItemCommitEventArgs(item));
		}

		protected virtual void OnItemChanged(DataItemChangeEventArgs e)
		{
			DataItemChangeEventHandler handler = ItemChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected virtual void OnItemCommited(DataItemCommitEventArgs e)
		{
			DataItemCommitEventHandler handler = ItemCommited;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
