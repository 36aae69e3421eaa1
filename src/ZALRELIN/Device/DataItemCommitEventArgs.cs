using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// An item of a list whose changes were accepted.
	/// </summary>
	public class DataItemCommitEventArgs : EventArgs
	{
		public DataItemCommitEventArgs(IDataItem item)
		{
			Item = item;
		}

		public IDataItem Item { get; private set; }
	}
}
