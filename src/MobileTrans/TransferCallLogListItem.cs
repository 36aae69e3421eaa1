/*
 * Copies call log entries from a source device to a destination device as one step of a larger
 * transfer task. Init sizes the step from the source log count, and Transfer runs synchronously:
 * it prepares the destination, opening it or cleaning it when the root task asks, then adds each
 * numbered entry. Entries are saved one by one or in one batch, depending on the sync methods the
 * destination supports. StepState moves through Loading, Loaded and Start to Finish or Failed, and
 * rootTask.IsCanceled is checked between stages and between entries.
 */
using System;
using ZALRELIN.Device;
using SyncMethods = ZALRELIN.Device.MobileSyncMethods;
using MobileTrans.UI;

namespace MobileTrans
{
	public class TransferCallLogListItem : TransferListItem
	{ 
		public TransferCallLogListItem(int initialID,
			IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask) 
			: base(initialID, srcDevice, dstDevice, rootTask)
		{
			this.listType = TransferContent.call_log_number;
		}

		protected override void Init()
		{
			this.GroupName = "CallManager";		
			// Zero when the source has no call manager, so the step has nothing to count.
			TotalCount = (null != sourceDevice.CallManager) ?
			sourceDevice.CallManager.CallLog.Count : 0;
		}

		public override bool Transfer()
		{
			transferCallLogSync();
			// Returns true whatever happens; the outcome is reported only through StepState.
			return true;
		}

		private void transferCallLogSync()
		{
			StepState = StepStates.Loading;
			if (null != destDevice.CallManager)
			{
				PurposeOfPrepareSave prepareSave = PurposeOfPrepareSave.open;
				if (rootTask.CleanBeforeTransfer)
				{
					prepareSave = PurposeOfPrepareSave.clean;
				}
				// A null prepare task is not waited on; curTask is cleared afterwards either way.
				curTask = destDevice.CallManager.PrepareSave(
					prepareSave, null, null);
				if (null != curTask)
				{
					curTask.WaitDone();
				}
				curTask = null;
			}
			StepState = StepStates.Loaded;
			if (rootTask.IsCanceled)
			{
				return;
			}

			StepState = StepStates.Start;
			// A missing destination manager fails the step, while a missing source manager
			// finishes it with nothing copied.
			if (null == destDevice.CallManager)
			{
				StepState = StepStates.Failed;
				return;
			}
			if (null == sourceDevice.CallManager)
			{
				StepState = StepStates.Finish;
				return;
			}

			bool supportSingleItemSave = (SyncMethods.save_one_after_stored
				== (destDevice.CallManager.CallLog.SupportSyncMethods & SyncMethods.save_one_after_stored));
			
			foreach (ICallItem item in sourceDevice.CallManager.CallLog)
			{
				// Entries without a number are skipped and add no progress.
				if (string.IsNullOrEmpty(item.Number))
				{
					continue;
				}
				if (rootTask.IsCanceled)
				{
					return;
				}				
				TimeSpan duration = item.Duration;
				// A negative duration is stored as its absolute value, so -30 seconds becomes 30
				// seconds.
				if (duration.Ticks < 0)
				{
					duration = new TimeSpan(Math.Abs(item.Duration.Ticks));
				}
				ICallItem callItem = destDevice.CallManager.CallLog.Add(
					item.Number, item.Time, duration, item.CallType);
				PhoneTransferTrace.Log("add a call log to dest device.");
				if (supportSingleItemSave)
				{
					curTask = callItem.Save(null, null);
					curTask.WaitDone();
					curTask = null;
				}
				ShowProgressStep(1, true);
				OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(0, this));
			}
			
			// The batch save runs only when multiple_save is set and save_one_after_stored is not.
			// If both flags are set, the entries were already saved one by one. If the batch task
			// is null or WaitDone returns false, StepState stays at Start.
			if ((destDevice.CallManager.CallLog.SupportSyncMethods
				& (SyncMethods.multiple_save | SyncMethods.save_one_after_stored)) == SyncMethods.multiple_save)
			{
				IAsyncTask task = destDevice.CallManager.CallLog.Save(OnBatchSave, null);
				curTask = task;
				if ((null != task) && task.WaitDone())
				{
					StepState = StepStates.Finish;
				}
				curTask = null;
			}
			else
			{
				StepState = StepStates.Finish;
			}
		}
	}
}
