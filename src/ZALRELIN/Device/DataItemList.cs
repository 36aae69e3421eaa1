using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A list of change-tracked items. ListAdd/ListClear/ListRemove fill the list as a load does,
	/// without change events; Add/Remove/Clear are edits and raise ItemChanged. Deleted items stay in
	/// the list, so that GetChanges reports them, until their deletion is accepted.
	/// </summary>
	public abstract class DataItemList<TItem, TI> : DataItemListInternal, IDataItemList, IList<TI>
		where TItem : class, IDataItem, TI
	{
		private readonly List<TItem> items = new List<TItem>();

		protected DataItemList()
		{
		}

		protected DataItemList(IEnumerable<TI> collection)
		{
			if (collection != null)
			{
				foreach (TI item in collection)
				{
					ICloneable cloneable = item as ICloneable;
					ListAdd((TItem)(cloneable != null ? cloneable.Clone() : item));
				}
			}
		}

		public int Count
		{
			get { return items.Count; }
		}

		public TItem this[int index]
		{
			get { return items[index]; }
		}

		TI IList<TI>.this[int index]
		{
			get { return items[index]; }
			set { throw new NotSupportedException(); }
		}

		public bool Modified
		{
			get { return items.Exists(item => item.Modified); }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#region Filling the list (no change events)

		public void ListAdd(TItem item)
		{
			items.Add(item);
			item.Attach(this);
		}

		public void ListRemove(TItem item)
		{
			if (items.Remove(item))
			{
				item.Detach();
			}
		}

		public void ListRemoveAt(int index)
		{
			ListRemove(items[index]);
		}

		public void ListClear()
		{
			foreach (TItem item in items)
			{
				item.Detach();
			}
			items.Clear();
		}

		public void ListSort(Comparison<TItem> comparison)
		{
			items.Sort(comparison);
		}

		public void ListSort(IComparer<TItem> comparer)
		{
			items.Sort(comparer);
		}

		#endregion

		#region Edits

		public void Add(TItem item)
		{
			ListAdd(item);
			NotifyChanged(DataItemAction.Add, item);
		}

		void ICollection<TI>.Add(TI item)
		{
			Add((TItem)item);
		}

		public void Insert(int index, TI item)
		{
			TItem dataItem = (TItem)item;
			items.Insert(index, dataItem);
			dataItem.Attach(this);
			NotifyChanged(DataItemAction.Add, dataItem);
		}

		public bool Remove(TI item)
		{
			TItem dataItem = item as TItem;
			if (dataItem == null || !items.Contains(dataItem))
			{
				return false;
			}
			ListRemove(dataItem);
			NotifyChanged(DataItemAction.Delete, dataItem);
			return true;
		}

		public void RemoveAt(int index)
		{
			Remove(items[index]);
		}

		public void Clear()
		{
			ListClear();
			NotifyChanged(DataItemAction.Clear, null);
		}

		public bool Contains(TI item)
		{
			TItem dataItem = item as TItem;
			return dataItem != null && items.Contains(dataItem);
		}

		public int IndexOf(TI item)
		{
			TItem dataItem = item as TItem;
			return dataItem == null ? -1 : items.IndexOf(dataItem);
		}

		/// <summary>
		/// The first item whose Id (int, long or object key) equals id; null if none.
		/// </summary>
		public TItem Find(object id)
		{
			foreach (TItem item in items)
			{
				object key = null;
				if (item is IIntIdKeyDataItem)
				{
					key = ((IIntIdKeyDataItem)item).Id;
				}
				else if (item is ILongIdKeyDataItem)
				{
					key = ((ILongIdKeyDataItem)item).Id;
				}
				else if (item is IObjectIdKeyDataItem)
				{
					key = ((IObjectIdKeyDataItem)item).Id;
				}
				if (key != null && (key.Equals(id) || (id != null && key.ToString() == id.ToString())))
				{
					return item;
				}
			}
			return null;
		}

		#endregion

		#region Changes

		/// <summary>
		/// The items added, modified or deleted since their changes were last accepted.
		/// </summary>
		public TItem[] GetChanges()
		{
			return items.FindAll(item => item.Modified).ToArray();
		}

		/// <summary>
		/// The sub-items to send with an owner in the given state: none for a deleted owner, the
		/// changes for a modified one, and every item that isn't deleted otherwise.
		/// </summary>
		public TItem[] GetSubChanges(DataItemState ownerState)
		{
			switch (ownerState)
			{
				case DataItemState.Deleted:
					return new TItem[0];
				case DataItemState.Modified:
					return GetChanges();
			}
			return items.FindAll(item => item.ItemState != DataItemState.Deleted).ToArray();
		}

		/// <summary>
		/// The records of the items that aren't deleted, in list order.
		/// </summary>
		public R[] GetRecords<R>()
		{
			List<R> records = new List<R>();
			foreach (TItem item in items)
			{
				if (item.ItemState != DataItemState.Deleted)
				{
					records.Add((R)item.Record);
				}
			}
			return records.ToArray();
		}

		public void AcceptChanges()
		{
			foreach (TItem item in items.ToArray())
			{
				item.AcceptChanges();
			}
		}

		public void RejectChanges()
		{
			foreach (TItem item in items.ToArray())
			{
				item.RejectChanges();
			}
		}

		internal override void RemoveItem(IDataItem item)
		{
			items.Remove((TItem)item);
		}

		#endregion

		public void CopyTo(TI[] array, int arrayIndex)
		{
			foreach (TItem item in items)
			{
				array[arrayIndex++] = item;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return ((ICollection)items).SyncRoot; }
		}

		public IEnumerator<TI> GetEnumerator()
		{
			foreach (TItem item in items.ToArray())
			{
				yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
