/*
 * Declares an editable data item that attaches to and detaches from a DataItemListInternal owner
 * and tracks edits and changes, plus a collection interface exposing Modified, RejectChanges and a
 * commit event.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	public interface IDataItem
	{
		object Record { get; }

		void Attach(DataItemListInternal owner);
		
		void Detach();

		void BeginEdit();
		
		void EndEdit();

		void CancelEdit();

		void AcceptChanges();

		void RejectChanges();

		void Delete();

		void SetModified();

		DataItemState ItemState { get;}

		bool Modified { get;}
	}

	public interface IDataItemList : ICollection
	{
		bool Modified { get;}

		void RejectChanges();

		event DataItemCommitEventHandler ItemCommited;
	}
}
