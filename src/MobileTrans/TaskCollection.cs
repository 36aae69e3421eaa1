/*
 * Keeps an ordered list of task items for a task manager, guarded by one reader-writer lock that
 * waits without timeout. Reading members take the reader lock and writing members the writer lock.
 * BeginRead/EndRead and BeginWrite/EndWrite are public, so callers can hold a lock across several
 * calls. Adding or inserting attaches the item to the manager and removing detaches it, and the
 * manager's added or removed event then reports the item and its index.
 */
using System;
using System.Collections;
using System.Threading;

namespace MobileTrans
{
	public class TaskCollection: IList
	{
		/// <summary>
		/// May be null: every path that raises an event checks it first, while AttachOwner still
		/// receives it as it is.
		/// </summary>
		private TaskManager manager;
		private ArrayList items;
		/// <summary>
		/// One lock for every member. ReaderWriterLock lets the thread holding the writer lock take
		/// reader and writer locks again, which RemoveById relies on.
		/// </summary>
		private ReaderWriterLock threadLock;

		public TaskCollection( TaskManager taskManager )
		{
			threadLock = new ReaderWriterLock ();
			items = new ArrayList ();
			manager = taskManager;
		}

		#region IList Members

		bool IList.IsFixedSize {
			get {
				return false;
			}
		}

		bool IList.IsReadOnly {
			get {
				return false;
			}
		}

		object IList.this [int index] {
			get {
				return this [index];
			}
			set {
				this [index] = (TaskItem)value;
			}
		}

		#endregion

		#region ICollection Members

		bool ICollection.IsSynchronized {
			get {
				return items.IsSynchronized;
			}
		}

		public TaskItem this [int index] {
			get {
				return (TaskItem)items [index];
			}
			set {
				items [index] = value;
			}
		}

		public int Count {
			get {
				BeginRead ();
				try
				{
					return items.Count;
				}
				finally
				{
					EndRead ();
				}
			}
		}

		public Object SyncRoot {
			get {
				return items.SyncRoot;
			}
		}

		public void BeginRead ()
		{
			threadLock.AcquireReaderLock ( Timeout.Infinite );
		}
		
		public void EndRead ()
		{
			threadLock.ReleaseReaderLock ();
		}
		
		public void BeginWrite ()
		{
			threadLock.AcquireWriterLock ( Timeout.Infinite );
		}
		
		public void EndWrite ()
		{
			threadLock.ReleaseWriterLock ();
		}

		/// <summary>
		/// The action runs while the reader lock is held, so it must not call a writing member on
		/// the same thread, or AcquireWriterLock would wait forever on that thread's own reader
		/// lock.
		/// </summary>
		public void Foreach(Action<TaskItem> action)
		{
			BeginRead ();
			try
			{
				TaskItem item;
				foreach (object obj in items)
				{
					item = (TaskItem)obj;
					action (item);
				}
			}
			finally
			{
				EndRead ();
			}
		}

		public void Foreach(Predicate<TaskItem> condition, Action<TaskItem> action)
		{
			BeginRead ();
			try
			{
				TaskItem item;
				foreach (object obj in items)
				{
					item = (TaskItem)obj;
					if (condition (item))
					{
						action (item);
					}
				}
			}
			finally
			{
				EndRead ();
			}
		}

		public bool Exists(Predicate<TaskItem> condition)
		{
			return Find (condition) != null;
		}

		/// <summary>
		/// Returns the first item in list order for which condition is true, or null when nothing
		/// matches or the list is empty.
		/// </summary>
		public TaskItem Find(Predicate<TaskItem> condition)
		{
			BeginRead ();
			try
			{
				TaskItem item;
				foreach (object obj in items)
				{
					item = (TaskItem)obj;
					if (condition (item))
					{
						return item;
					}
				}
			}
			finally
			{
				EndRead ();
			}

			return null;
		}

		public bool Contains(Predicate<TaskItem> condition)
		{
			BeginRead ();
			try
			{
				TaskItem item;
				foreach (object obj in items)
				{
					item = (TaskItem)obj;
					if (condition (item))
					{
						return true;
					}
				}
			}
			finally
			{
				EndRead ();
			}

			return false;
		}

		public int CountThat<TaskType>() where TaskType: TaskItem
		{
			return CountThat ((task)=>task is TaskType);
		}

		/// <summary>
		/// Counts over a snapshot from ToArray taken under the reader lock, and the foreach casts
		/// each element to TaskItem.
		/// </summary>
		public int CountThat(Predicate<TaskItem> condition)
		{
			int result = 0;

			BeginRead ();
			try
			{
				object [ ] copy = items.ToArray ();
				foreach (TaskItem item in copy)
				{
					if (condition (item))
					{
						result += 1;
					}
				}
			}
			finally
			{
				EndRead ();
			}

			return result;
		}

		public int ActiveTaskCountThat(Predicate<TaskItem> condition)
		{
			// IsWorking is tested first, so condition is called only for working items.
			return CountThat(item => item.IsWorking && condition(item));
		}

		public int ActiveTaskCountThat<TaskType>() where TaskType: TaskItem
		{
			return ActiveTaskCountThat ((task)=>task is TaskType);
		}
		
		/// <summary>
		/// Each value goes through Add separately, so one added event is raised per item and the
		/// lock is released between items.
		/// </summary>
		public void AddRange ( TaskItem [ ] values )
		{
			foreach ( TaskItem value in values )
			{
				int index = Add ( value );
			}
		}
		
		public int Add ( TaskItem value )
		{
			int index = -1;
			
			BeginWrite ();
			try
			{
				index = items.Add ( value );
				value.AttachOwner ( manager );
			}
			finally
			{
				EndWrite ();
			}

			// Raised after EndWrite, so handlers run without this method holding the lock; index
			// is the position ArrayList.Add returned.
			if ( manager != null )
			{
				manager.RaiseTaskAdded ( new TaskListEventArgs ( value, TaskListChangeType.Add, index ) );
			}

			return index;
		}

		public bool Contains ( TaskItem value )
		{
			return items.Contains ( value );
		}

		public int IndexOf ( TaskItem value )
		{
			return items.IndexOf ( value );
		}

		public int IndexOfId ( int id )
		{
			BeginRead();
			try
			{
				for(int i=0; i < items.Count; i++)
				{
					TaskItem item = (TaskItem)items[i];
					if(item.Id == id)
					{
						return i;
					}
				}
			}
			finally
			{
				EndRead();
			}

			return -1;
		}

		public int RemoveById(int id)
		{
			BeginWrite();
			try
			{
				// IndexOfId takes a reader lock and RemoveAt a writer lock again; both succeed
				// because this thread already holds the writer lock.
				int index = IndexOfId(id);
				if(index >= 0)
				{
					RemoveAt(index);
				}
				return index;
			}
			finally
			{
				EndWrite();
			}
		}

		public void Insert ( int index, TaskItem value )
		{
			BeginWrite ();
			try
			{
				items.Insert ( index, value );
				value.AttachOwner ( manager );
			}
			finally
			{
				EndWrite ();
			}

			if ( manager != null )
			{
				manager.RaiseTaskAdded ( new TaskListEventArgs ( value, TaskListChangeType.Add, index ) );
			}
		}
		
		public void Move(int fromIndex, int toIndex)
		{
			if(fromIndex == toIndex)
			{
				return;
			}

			BeginWrite();
			try
			{
				TaskItem item = (TaskItem)items[fromIndex];
				items.RemoveAt (fromIndex);
				// Removing the item shifts later positions down by one, so a forward target is
				// adjusted: for [A,B,C,D], Move(0,2) removes A to give [B,C,D], toIndex becomes 1,
				// and the result is [B,A,C,D].
				if(fromIndex < toIndex)
				{
					toIndex--;
				}
				items.Insert(toIndex, item);
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Callers hold the writer lock. The removed event is raised here only when disposing is
		/// true, which only Clear passes; Remove and RemoveAt raise it themselves after releasing
		/// the lock.
		/// </summary>
		private void RemoveItem ( TaskItem item, int index, bool disposing )
		{
			if ( item != null )
			{
				if ( index >= 0 )
				{
					TaskManager token = manager;
					items.RemoveAt ( index );
					item.DetachOwner ();

					if ( disposing && token != null )
					{
						token.RaiseTaskRemoved ( new TaskListEventArgs ( item, TaskListChangeType.Remove, index ) );
					}
				}
			}
		}

		public void Remove ( TaskItem value )
		{
			TaskManager token = manager;
			int index = -1;
			
			BeginWrite ();
			try
			{
				// When value is absent, index is -1, RemoveItem does nothing, and the removed
				// event below is still raised with -1.
				index = IndexOf ( value );
				RemoveItem ( value, index, false );
			}
			finally
			{
				EndWrite ();
			}

			if ( token != null )
			{
				token.RaiseTaskRemoved ( new TaskListEventArgs ( value, TaskListChangeType.Remove, index ) );
			}
		}

		public void Clear ()
		{
			BeginWrite ();
			try
			{
				// Going from the last index down keeps the indexes of items not yet removed
				// unchanged; with three items, indexes 2, 1 and 0 are removed in turn.
				for ( int i=items.Count-1; i>=0; --i )
				{
					TaskItem item = (TaskItem)items [ i ];
					RemoveItem ( item, i, true );
				}
			}
			finally
			{
				EndWrite ();
			}
		}

		public void RemoveAt(int index)
		{
			TaskItem removing = null;
			
			BeginWrite ();
			try
			{
				removing = (TaskItem)items [ index ];
				RemoveItem ( removing, index, false );
			}
			finally
			{
				EndWrite ();
			}

			if ( manager != null )
			{
				manager.RaiseTaskRemoved ( new TaskListEventArgs ( removing, TaskListChangeType.Remove, index ) );
			}
		}
		
		int IList.Add ( object value )
		{
			return Add ( ( TaskItem ) value );
		}

		bool IList.Contains ( object value )
		{
			return items.Contains ( value );
		}

		int IList.IndexOf ( object value )
		{
			return items.IndexOf ( value );
		}

		void IList.Insert ( int index, object value )
		{
			Insert ( index, ( TaskItem ) value );
		}

		void IList.Remove ( object value ) 
		{
			Remove ( ( TaskItem ) value );
		}

		public void CopyTo ( Array array, int index ) 
		{
			BeginRead ();
			try
			{
				items.CopyTo ( array, index );
			}
			finally
			{
				EndRead ();
			}
		}
		
		public TaskItem [ ] CopyTo ( )
		{
			BeginRead ();
			try
			{
				// The array is sized under the same reader lock as the copy, so its length matches
				// the items copied.
				TaskItem [ ] result = new TaskItem [ items.Count ];
				items.CopyTo( result );
				return result;
			}
			finally
			{
				EndRead ();
			}
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			BeginRead ();
			try
			{
				return items.GetEnumerator();
			}
			finally
			{
				EndRead ();
			}
		}
		#endregion
	}
}
