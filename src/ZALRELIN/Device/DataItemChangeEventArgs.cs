using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A change of a list or of one of its items.
	/// </summary>
	public class DataItemChangeEventArgs : EventArgs
	{
		public DataItemChangeEventArgs(DataItemAction action, IDataItem item)
		{
			Action = action;
			Item = item;
		}

		public DataItemAction Action { get; private set; }

		public IDataItem Item { get; private set; }
	}
}
