namespace ZALRELIN.Device
{
	/// <summary>
	/// Completion of the save of one item; the item is the SyncObject.
	/// </summary>
	public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
	{
		private SyncItemAction action;

		public SyncItemCompletedEventArgs(object userState, object item, SyncResult result,
			int errorCode, string errorText, SyncItemAction action)
			: base(userState, item, result, errorCode, errorText, null)
		{
			this.action = action;
		}

		public SyncItemAction Action
		{
			get { return action; }
		}
	}
}
