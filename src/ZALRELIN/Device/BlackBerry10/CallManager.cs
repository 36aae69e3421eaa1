/*
 * Exposes the BlackBerry 10 call log as a read-only manager. It owns one CallItemList, reports no
 * call capabilities, and throws NotSupportedException for clearing, hanging up and preparing a
 * save. The path given at construction is handed back through UnzipPath.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Call manager interface implementation. BB10 only support read operation.
	/// </summary>
	class CallManager : ICallManager, IMobilePrepareSaveSync
	{
		public event ZALRELIN.Device.CallInEventHandler CallInNotification;
		private BlackBerry10Device device;
		private CallItemList list;

		private const CallCapacitabilities capacitabilities = CallCapacitabilities.None;
		private string dbPath;


		public CallManager(BlackBerry10Device device, string dbPath)
		{
			this.device = device;
			// The list is created with this manager as its owner.
			list = new CallItemList(this);
			this.dbPath = dbPath;
		}

		/// <summary>
		/// Only the list is reset; the device and path stay as they were.
		/// </summary>
		internal void Reset()
		{
			list.Reset();
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public CallItemList CallLog
		{
			get { return list; }
		}

		ICallItemList ICallManager.CallLog
		{
			get { return list; }
		}

		public BlackBerry10Device Device
		{
			get { return device; }
		}

		public CallCapacitabilities Capacitabilities
		{
			get { return capacitabilities; }
		}

		public IAsyncTask Hangup(SyncCompletedHandler completed)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns the dbPath given to the constructor unchanged.
		/// </summary>
		public string UnzipPath
		{
			get { return dbPath; }
		}
	} // end class
}
