using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// An item whose record is change-tracked. A new item is Detached; in a list it is Added until its
	/// changes are accepted, then Unchanged; an edit makes it Modified and Delete makes it Deleted.
	/// Accepting keeps the record as the new original (and takes a deleted item out of its list);
	/// rejecting restores the original (and takes an added item out of its list).
	/// </summary>
	public abstract class DataItem<T> : IDataItem where T : class, ICloneable, new()
	{
		private T record;
		private T originalRecord;
		private T editRecord;
		private DataItemState itemState = DataItemState.Detached;
		private DataItemListInternal owner;

		protected DataItem()
			: this(new T())
		{
		}

		protected DataItem(T record)
		{
			this.record = record;
		}

		public virtual T Record
		{
			get { return record; }
			protected internal set { record = value; }
		}

		object IDataItem.Record
		{
			get { return this.Record; }
		}

		/// <summary>
		/// The record as it was when the changes were last accepted; the current one if there is none.
		/// </summary>
		public T OriginalRecord
		{
			get { return originalRecord ?? record; }
		}

		public DataItemState ItemState
		{
			get { return itemState; }
		}

		public bool Modified
		{
			get
			{
				return itemState == DataItemState.Added || itemState == DataItemState.Modified
					|| itemState == DataItemState.Deleted;
			}
		}

		public void Attach(DataItemListInternal owner)
		{
			this.owner = owner;
			if (itemState == DataItemState.Detached)
			{
				itemState = DataItemState.Added;
			}
		}

		public void Detach()
		{
			this.owner = null;
			itemState = DataItemState.Detached;
		}

		public void BeginEdit()
		{
			editRecord = (T)record.Clone();
		}

		public void EndEdit()
		{
			if (editRecord != null)
			{
				editRecord = null;
				SetModified();
			}
		}

		public void CancelEdit()
		{
			if (editRecord != null)
			{
				record = editRecord;
				editRecord = null;
			}
		}

		public virtual void AcceptChanges()
		{
			DataItemListInternal owner = this.owner;
			switch (itemState)
			{
				case DataItemState.Deleted:
					if (owner != null)
					{
						owner.RemoveItem(this);
					}
					Detach();
					return;
				case DataItemState.Added:
				case DataItemState.Modified:
					itemState = DataItemState.Unchanged;
					break;
			}
			originalRecord = (T)record.Clone();
			if (owner != null)
			{
				owner.NotifyCommited(this);
				owner.NotifyChanged(DataItemAction.Commit, this);
			}
		}

		public virtual void RejectChanges()
		{
			DataItemListInternal owner = this.owner;
			switch (itemState)
			{
				case DataItemState.Added:
					if (owner != null)
					{
						owner.RemoveItem(this);
					}
					Detach();
					return;
				case DataItemState.Modified:
				case DataItemState.Deleted:
					if (originalRecord != null)
					{
						record = (T)originalRecord.Clone();
					}
					itemState = DataItemState.Unchanged;
					break;
			}
			if (owner != null)
			{
				owner.NotifyChanged(DataItemAction.Rollback, this);
			}
		}

		public virtual void Delete()
		{
			switch (itemState)
			{
				case DataItemState.Added:
					DataItemListInternal owner = this.owner;
					if (owner != null)
					{
						owner.RemoveItem(this);
						owner.NotifyChanged(DataItemAction.Delete, this);
					}
					Detach();
					break;
				case DataItemState.Unchanged:
				case DataItemState.Modified:
					itemState = DataItemState.Deleted;
					if (this.owner != null)
					{
						this.owner.NotifyChanged(DataItemAction.Delete, this);
					}
					break;
			}
		}

		public void SetModified()
		{
			if (itemState == DataItemState.Unchanged)
			{
				itemState = DataItemState.Modified;
			}
			if (owner != null)
			{
				owner.NotifyChanged(DataItemAction.Change, this);
			}
		}
	}
}
