/*
 * Copies text message threads, with their messages and attachments, from the source device's SMS
 * manager to the destination device's. PrepareTransfer loads the source threads and measures
 * attachment sizes on both sides. Transfer then loads again if needed, prepares the destination
 * through PrepareSave, and walks the threads, adding a destination thread and items for each. The
 * destination's sync-method flags decide how items are saved: one by one (remote mode), in a
 * single thread-list Save at the end (local mode only), or inside transactions committed in
 * batches. curTask holds whichever asynchronous task is running, and inTransaction and
 * currentCount decide how progress is scaled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using MobileTrans.UI;

using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;


using MonoMac.Foundation;
using MonoMac.AppKit;
using ZALRELIN.Common;
using SMSFeature = ZALRELIN.Device.SmsCapacitabilities;

namespace MobileTrans
{
	public class TransferSmsListItem : TransferMediaListItem
	{
		/// <summary>
		/// Last count passed to ShowProgressStep; progress handlers report only the difference from
		/// it, so steps are not counted twice.
		/// </summary>
		private int currentCount;
		private string saveDefaultSmsApp;
		private bool isDefaultSmsAppChanged;
		/// <summary>
		/// When set after a local-mode save, the save loop runs once more and clears it.
		/// </summary>
		private bool retrySave;

		private int startProgress;
		/// <summary>
		/// Bytes counted on the destination, filled only when CleanBeforeTransfer is set; returned
		/// by DestTotalSize.
		/// </summary>
		private long destReleasSpace;
		/// <summary>
		/// True while a destination transaction is open; saves then skip WaitDone and progress
		/// values are doubled.
		/// </summary>
		private bool inTransaction = false;
		/// <summary>
		/// True only when the transaction's BatchCount is zero or less; OnCommitProgress reports
		/// nothing otherwise.
		/// </summary>
		private bool needCommitProgress = false;

		/// <summary>
		/// Kept only during PrepareTransfer loads so Cancel can stop them.
		/// </summary>
		private IAsyncTask loadTask;

		public TransferSmsListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
			: base(initialID, srcDevice, dstDevice, rootTask)
		{
			listType = TransferContent.Sms;
		}

		protected override void Init()
		{
			GroupName = "Text messages";
            // TotalCount is zero when the source exposes no SMS manager.
            TotalCount = (this.sourceDevice.SmsManager == null) ? 0 : this.sourceDevice.SmsManager.SMSCount;
		}

		private int ShowSetDefaultSMSMessageBox()
		{
			Transface transface = rootTask.TransferUI;
			NSAlert alert = transface.CommonAlert(TransferAlertID.MsgStatusSetDefaultSMS);
			return alert.RunModal();
		}

		/// <summary>
		/// Returns the modal result; RestoreDefaultSmsApp treats 1 as a request to try again.
		/// </summary>
		private int ShowRestoreDefaultSMSMessageBox()
		{
			Transface transface = rootTask.TransferUI;
			NSAlert alert = transface.CommonAlert(TransferAlertID.MsgStatusRestoreDefaultSMS);
			return alert.RunModal();
		}


		[Export("RestoreDefaultSmsApp")]
		public void RestoreDefaultSmsApp()
		{
			IDefaultSMSAppManager cfg = destDevice.SmsManager as IDefaultSMSAppManager;
			// Acts only when the default app was changed and the destination supports setting it.
			if (isDefaultSmsAppChanged && cfg != null && cfg.SupportDefaultSmsApp)
			{
				// Writes the saved app name and re-reads it, comparing without case; while it
				// still differs the user is asked, and any answer other than 1, or a cancel, ends
				// the loop.
				while (!rootTask.IsCanceled && !string.Equals(cfg.DefaultSmsApp, saveDefaultSmsApp, StringComparison.InvariantCultureIgnoreCase))
				{
					cfg.DefaultSmsApp = saveDefaultSmsApp;
					if (ShowRestoreDefaultSMSMessageBox() != 1)
						break;
				}
			}
		}

		public override void Cleanup()
		{
		}

		/// <summary>
		/// Returns false if loading fails or the task is cancelled before any message is written.
		/// </summary>
		public override bool Transfer()
		{
			if (!LoadSmsInfo())
				return false;

			if (rootTask.IsCanceled)
				return false;

			return TransferSms();
		}

		public override void Cancel()
		{
			base.Cancel();
			// Stops a load that PrepareTransfer is waiting on, so its WaitDone returns.
			if (loadTask != null)
			{
				loadTask.Cancel();
			}
		}

		public override void PrepareTransfer()
		{
			StepState = StepStates.Loading;
			// The source load is skipped when the thread list is already in the Done state.
			if (sourceDevice.SmsManager != null && sourceDevice.SmsManager.Threads.SyncState != SyncState.Done)
			{
				if (rootTask.IsCanceled)
					return;
				PhoneTransferTrace.Log("[PT] LoadData: destDevice.SmsManager.Threads.Load");
				loadTask = (IAsyncTask)sourceDevice.SmsManager.Threads.Load(null, null);
				loadTask.ProgressChanged += new ProgressChangedEventHandler(OnLoadSMSProgress);
				// Blocks until the load ends; loadTask is cleared afterwards so Cancel no longer
				// reaches a finished task.
				loadTask.WaitDone();
				loadTask = null;
			}

			CalculateSpace(sourceDevice, ref needSpace);

            if (rootTask.CleanBeforeTransfer)
            {
                // Destination statistics are reloaded only when dirty or empty, so a cached size
                // is otherwise reused.
                IMobileStatistics stat = destDevice.SmsManager.Threads as IMobileStatistics;
                if (stat != null)
                {
                    if (stat.StatItem.IsDirtied || stat.StatItem.Count == 0)
                    {
                        loadTask = stat.LoadStat(null, null);
                        if (loadTask != null)
                        {
                            loadTask.WaitDone();
                        }
                        loadTask = null;
                    }
                }

                // Counted only for CleanBeforeTransfer, the case in which ClearAllMsg later asks
                // PrepareSave for replacing.
                CalculateSpace(destDevice, ref destReleasSpace);
            }

			StepState = StepStates.Loaded;
		}

		private void OnLoadSMSProgress(object obj, ProgressChangedEventArgs e)
		{
			// A cancel seen during a load stops curTask if one is set.
			if (rootTask.IsCanceled && curTask != null)
			{
				curTask.Cancel();
			}
		}

		/// <summary>
		/// Resets space to zero, adds the statistics size, and only if that still gives zero sums
		/// attachment sizes over every thread. For example, with no statistics and two attachments
		/// of 100 and 250 bytes the result is 350. Exceptions are swallowed, so space keeps
		/// whatever was summed so far.
		/// </summary>
		private void CalculateSpace(IMobileDevice device, ref long space)
		{
			try
			{
				space = 0;
				IMobileStatistics smsStat = device.SmsManager.Threads as IMobileStatistics;
				if (smsStat != null)
				{
					space += smsStat.StatItem.Size;
				}

				if (space == 0)
				{
					// The lock keeps the thread list from changing while it is enumerated.
					lock (device.SmsManager.Threads.SyncRoot)
					{
                        IEnumerator en = device.SmsManager.Threads.GetEnumerator();
                        while (en.MoveNext())
						{
                            ISmsThread trad = (ISmsThread)en.Current;

							// A thread whose items fail to enumerate is skipped; the running total
							// stays.
							try
							{
								foreach (ISmsItem sms in trad.Items)
								{
									if (sms.Attachments != null && sms.Attachments.Count > 0)
									{
										try
										{
											foreach (IAttachment attach in sms.Attachments)
											{
												space += attach.Size;
											}
										}
										catch
										{
										}
									}
								}
							}
							catch
							{
							}

							// Checked after each thread; an offline device ends the count with a
							// partial total.
							if (!device.IsOnline)
							{
								Console.WriteLine("device is offline while calcuting free space...");
								PhoneTransferTrace.Log("device is offline while calcuting free space...");
								break;
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Loads source threads only when the manager supports reading and they are not yet Done. A
		/// failed load returns false while still in the Loading state.
		/// </summary>
		private bool LoadSmsInfo()
		{
			bool result = true;
			StepState = StepStates.Loading;
			ISmsManager fromDevManager = sourceDevice.SmsManager;
			ISmsManager toDevManager = destDevice.SmsManager;

			if (sourceDevice.SmsManager != null && (sourceDevice.SmsManager.Capacitabilities & SMSFeature.SupportRead) == SMSFeature.SupportRead)
			{
                if (fromDevManager.Threads == null || fromDevManager.Threads.SyncState != SyncState.Done)
				{
					if (rootTask.IsCanceled)
						return false;

					PhoneTransferTrace.Log("[PT] TransferSms:  sSmsM.Threads.Load");

                    curTask = fromDevManager.Threads.Load(null, null);
					result = curTask.WaitDone();
					if (!result)
						return result;
					curTask = null;
				}
			}
			if (rootTask.IsCanceled)
				return false;

			StepState = StepStates.Loaded;

			return result;
		}

		/// <summary>
		/// Replaces destination messages when CleanBeforeTransfer is set, otherwise prepares for
		/// appending; the call blocks until PrepareSave finishes.
		/// </summary>
		private void ClearAllMsg()
		{
			if (destDevice.SmsManager != null)
			{
                PurposeOfPrepareSave purpose;
                if (rootTask.CleanBeforeTransfer)
                {
                    purpose = PurposeOfPrepareSave.PrepareSaveForReplacing;
                }
                else
                {
                    purpose = PurposeOfPrepareSave.PrepareSaveForAppending;
                }

				curTask = destDevice.SmsManager.PrepareSave(purpose, null, null);
				if (curTask != null)
				{
					curTask.WaitDone();
				}
				curTask = null;
			}
		}

		/// <summary>
		/// Returns the result of the final local-mode save when one is waited on, otherwise true;
		/// failures inside transactions show up only as StepState Failed.
		/// </summary>
		private bool TransferSms()
		{
			Loger.WriteLine("TransferSmsListItem TransferSms begin");

			int step = 0;
			bool result = true;
			StepState = StepStates.Start;

			ClearAllMsg();
			DateTime beginTime = DateTime.Now;

			ISmsManager fromDevManager = sourceDevice.SmsManager;
			ISmsManager toDevManager = destDevice.SmsManager;

			ISmsThreadList toThreads = destDevice.SmsManager.Threads;

			bool isToDeviceWPOS = destDevice.DeviceInfo.OSPlatform == MobilePlatformID.WinPhone;
			bool isFromDeviceIosOS = sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.IOS;

			MobileSyncMethods toDevSyncMethod = toDevManager.Threads.SupportSyncMethods;

			bool isRemoteMode = (toDevSyncMethod & MobileSyncMethods.RemoteMode) == MobileSyncMethods.RemoteMode;
			bool useTransaction = (toDevSyncMethod & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction;

			bool hasError = false;

			IMobileTransaction tran = null;
			// Transactions are used only when the flag is set and the manager implements
			// IMobileTransaction.
			if (useTransaction)
			{
				tran = toDevManager as IMobileTransaction;
				useTransaction = (tran != null);
			}

			// Without a transaction the batch size stays 1, but commits are guarded by
			// inTransaction, so none happen.
			int batchCommit = 1;
			if (useTransaction)
			{
				inTransaction = tran.BeginTransaction();
				batchCommit = tran.BatchCount;
			}

			int bactchCount = 0;
			needCommitProgress = (batchCommit <= 0);

			try
			{

				// Threads are copied from the highest index down to zero.
				for (int i = fromDevManager.Threads.Count - 1; i >= 0; i--)
				{

					if (rootTask.IsCanceled)
						return false;
					ISmsThread smsThread = fromDevManager.Threads[i];

					// Items of each thread are loaded only when needed, just before it is copied.
					if (smsThread.Items.SyncState != SyncState.Done)
					{
						PhoneTransferTrace.Log("[PT] TransferSms:  smsThread.Items.Load");
						curTask = smsThread.Items.Load(null, null);
						curTask.WaitDone();
						curTask = null;
					}

                    if (rootTask.IsCanceled)
                        return false;

					string[] numbers = smsThread.Numbers;
					// A thread with no numbers, or an empty first number, gets the single number
					// "Draft".
					bool noNumbers = numbers == null || numbers.Length == 0 || string.IsNullOrEmpty(numbers[0]);
					string[] threadNumbers = noNumbers ? new string[] { "Draft" } : numbers;

					ISmsThread destThread = toThreads.Add(smsThread.Id, threadNumbers, smsThread.Time);


					// In remote mode the new thread is saved at once; inside a transaction the
					// task is not waited on and the commit completes it.
					if ((toDevSyncMethod & MobileSyncMethods.RemoteMode) == MobileSyncMethods.RemoteMode)
					{
						curTask = destThread.Save(null, null);
						if (!inTransaction)
						{
							curTask.WaitDone();
						}
						curTask = null;
					}

					// bactchCount counts saved units: one per thread, one per message and one for
					// each dummy save.
					bactchCount++;

					foreach (ISmsItem sms in smsThread.Items)
					{
                        if (rootTask.IsCanceled)
                            return false;

                        string number = sms.Number;
						{
							// A message without a number falls back to the thread's first number.
							if (string.IsNullOrEmpty(number))
								number = (numbers != null && numbers.Length > 0) ? numbers[0] : sms.Number;
						}

						// Only an Android destination receives "Draft" when the number is still
						// empty.
						if (string.IsNullOrEmpty(number) &&
                            destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
						{
							number = "Draft";
						}

						step++;

						ISmsItem destItem = destThread.Items.Add(sms.SmsType, number, sms.Body);

                        SmsSendState sendState = sms.SendState;
                        // Messages still pending on an iOS source are written as failed sends.
                        if (isFromDeviceIosOS && sendState == SmsSendState.PendingSend)
                            sendState = SmsSendState.SendFailed;

                        destItem.SendState = sendState;
						destItem.Read = sms.Read;
						destItem.Time = sms.Time;

						destItem.Subject = sms.Subject;

						// Creates the destination attachment entries; the returned map holds only
						// those whose content must still be streamed.
						Dictionary<IAttachment, IAttachment> attach = AddAttachments(sms, destItem, inTransaction);
						bactchCount++;

						if (isRemoteMode)
						{
							PhoneTransferTrace.Log("[PT] TransferSms: dThread.Items.Save");
							curTask = destItem.Save(null, null);
							// A failed save is only noted, and only for received messages; copying
							// continues.
							if (!inTransaction && !curTask.WaitDone())
							{
								if (!hasError)
								{
									try
									{
										if (sms.SmsType == SmsType.Received)
										{
											hasError = true;
										}
									}
									catch (System.Exception)
									{
									}
								}
							}
							curTask = null;


							// Remote mode reports progress after each message, with a progress
							// value of 0.
							ShowProgressStep(1, true);
							OnSaveProgress(this, new ProgressChangedEventArgs(0, this));
						}
						else
						{
                            // Other modes report every second message with half the step count,
                            // e.g. step 6 reports 3; Sync connections report nothing here.
                            if (destDevice.ConnectionMode != DeviceConnectionMode.Sync && (step % 2 == 0))
							{
								ShowProgressStep(1, true);
								OnSaveProgress(this, new ProgressChangedEventArgs(step / 2, this));
							}
						}

						if (attach != null && attach.Count > 0)
						{
							// Before attachment content is written in a transaction, the pending
							// batch is committed, the counter reset and a new transaction begun.
							if (inTransaction && bactchCount > 0 && batchCommit > 0)
							{
								curTask = tran.Commit(OnBatchCommit, null);
								if (curTask != null)
								{
									curTask.WaitDone();
								}
								curTask = null;
								bactchCount = 0;

								inTransaction = tran.BeginTransaction();
							}

							TransferAttachments(sms, destItem, inTransaction, attach);
						}

                        // The threshold is batchCommit plus 2: with a BatchCount of 50, a commit
                        // happens once 52 units are pending.
                        if (inTransaction && batchCommit > 0 && bactchCount >= batchCommit + 2)
						{
							curTask = tran.Commit(OnBatchCommit, null);
							if (curTask != null)
							{
								curTask.WaitDone();
							}
							curTask = null;
							bactchCount = 0;

							inTransaction = tran.BeginTransaction();
						}
					}

					// For a Windows Phone destination outside Sync mode, a dummy message is added,
					// saved, deleted and saved again, adding two units; here the commit threshold
					// is batchCommit itself.
					if (isToDeviceWPOS &&
                        destDevice.ConnectionMode != DeviceConnectionMode.Sync)
					{
						string number = (numbers != null && numbers.Length > 0) ? numbers[0] : string.Empty;
						ISmsItem dummyItem = destThread.Items.Add(SmsType.Miscellaneous, number, "Dummy Message");
						curTask = dummyItem.Save(null, null);
						if (!inTransaction)
						{
							curTask.WaitDone();
						}
						curTask = null;
						bactchCount++;

						dummyItem.Delete();
						curTask = dummyItem.Save(null, null);
						if (curTask != null)
						{
							if (!inTransaction)
							{
								curTask.WaitDone();
							}
							curTask = null;
						}
						bactchCount++;

						if (inTransaction && batchCommit > 0 && bactchCount >= batchCommit)
						{
							curTask = tran.Commit(OnBatchCommit, null);
							if (curTask != null)
							{
								curTask.WaitDone();
							}
							curTask = null;
							bactchCount = 0;

							inTransaction = tran.BeginTransaction();
						}
					}
				}

                // Runs only when LocalMode is set and RemoteMode is not: the whole thread list is
                // saved once, with progress routed to OnProgress.
                if ((toDevSyncMethod & (MobileSyncMethods.LocalMode | MobileSyncMethods.RemoteMode)) == MobileSyncMethods.LocalMode)
                {
                    while (true)
                    {
                        PhoneTransferTrace.Log("[PT] TransferSms: dThread.Items.Save");
                        curTask = destDevice.SmsManager.Threads.Save(OnSaveSmsCompleted, null);
                        curTask.ProgressChanged += curTask_ProgressChanged;

                        // Inside a transaction the save is not waited on; the commit in the
                        // finally block completes it.
                        if (!inTransaction)
                        {
                            result = curTask.WaitDone();
                            curTask = null;
                        }

                        if (!retrySave)
                            break;
                        retrySave = false;
                    }
                }
			}
			finally
			{

                // Also runs on the early returns taken on cancel. A cancelled transfer is rolled
                // back and pending changes rejected; otherwise the open transaction is committed
                // with progress reporting.
                if (inTransaction)
                {
                    if (rootTask.IsCanceled)
                    {
                        Loger.WriteLine("[TransferSmsListItem] TransferSms Rollback");
                        tran.Rollback();
                        ((IDataItemList)destDevice.SmsManager.Threads).RejectChanges();
                    }
                    else
                    {
                        Loger.WriteLine("[TransferSmsListItem] TransferSms Commit transaction");
                        curTask = tran.Commit(OnCommitCallBackup, null);
                        curTask.ProgressChanged += new ProgressChangedEventHandler(OnCommitProgress);
                        curTask.WaitDone();
                        curTask = null;

                        // For an odd TotalCount on a destination other than Windows Phone, one
                        // extra unit is reported: TotalCount 7 with currentCount 3 reports 7.
                        if ((TotalCount & 0x01) != 0 && !isToDeviceWPOS)       //odd
                        {
                            OnSaveProgress(this, new ProgressChangedEventArgs(currentCount * 2 + 1, this));
                        }
                    }
                }
			}

			// A Failed state set by a commit callback is kept; otherwise the step finishes.
			if (StepState != StepStates.Failed)
				StepState = StepStates.Finish;

            TimeSpan interval = DateTime.Now.Subtract(beginTime);
            Loger.WriteLine("TransferSmsListItem TransferSms spend " + interval.ToString());
            Loger.WriteLine("TransferSmsListItem TransferSms end");
			return result;
		}

		/// <summary>
		/// A failed batch marks the step Failed and rejects pending changes, but the loop keeps
		/// copying.
		/// </summary>
		private void OnBatchCommit(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result != SyncResult.Done)
			{
				StepState = StepStates.Failed;
				((IDataItemList)destDevice.SmsManager.Threads).RejectChanges();
			}
		}

		/// <summary>
		/// Result of the final commit: Finish on success, otherwise Failed with pending changes
		/// rejected.
		/// </summary>
		private void OnCommitCallBackup(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Done)
			{
                StepState = StepStates.Finish;
			}
			else
			{
				StepState = StepStates.Failed;
				((IDataItemList)destDevice.SmsManager.Threads).RejectChanges();
			}
		}

		/// <summary>
		/// Maps commit percent onto half of TotalCount. With TotalCount 10 at 60%, count is 5 * 60
		/// / 100 = 3; the step grows by 3 minus currentCount, and 6 is reported because 6 is
		/// greater than 5.
		/// </summary>
		private void OnCommitProgress(object obj, ProgressChangedEventArgs e)
		{
			if (needCommitProgress)
			{
				int count = (TotalCount / 2) * e.ProgressPercentage / 100;

				ShowProgressStep(count - currentCount, true);
				currentCount = count;

				if (inTransaction && (currentCount * 2 > TotalCount / 2))
				{
					OnSaveProgress(this, new ProgressChangedEventArgs(currentCount * 2, this));
				}
			}
		}

		/// <summary>
		/// For a Windows Phone destination, appends each message number that is not already present
		/// once spaces and trailing semicolons are trimmed; the untrimmed number is what gets
		/// added. Other platforms get the input array back.
		/// </summary>
		private string[] CheckNumbersByOsPlatform(ISmsThread sourceThread, string[] destNumbers)
		{
            if (destDevice != null && destDevice.DeviceInfo.OSPlatform == MobilePlatformID.WinPhone)
			{
				List<string> numbers = new List<string>(destNumbers);

                foreach (ISmsItem sms in sourceThread.Items)
				{
					if (!numbers.Contains(sms.Number.Trim().TrimEnd(';')))
						numbers.Add(sms.Number);
				}
				return numbers.ToArray();
			}
			return destNumbers;
		}

		/// <summary>
		/// Only errors carrying a nonzero code are shown, and the alert is raised on the main
		/// thread.
		/// </summary>
		private void OnSaveSmsCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Error)
			{
				if (e.ErrorCode != 0)
				{
                    InvokeOnMainThread(() => {
                        SafeSaveSmsCompleted(sender, e);
                    });
				}
			}
		}

		/// <summary>
		/// Marks the step Failed and picks an alert by SMS error code; the Done and other results
		/// show nothing.
		/// </summary>
		private void SafeSaveSmsCompleted(object sender, SyncCompletedEventArgs e)
		{
			Transface transface = rootTask.TransferUI;

			NSAlert alert = null;
			switch (e.Result)
			{
				case SyncResult.Done:
					return;

				case SyncResult.Error:
					StepState = StepStates.Failed;

					switch ((SMSErrorCode)e.ErrorCode)
					{
						case SMSErrorCode.ContactExceedMaximumLength:
							alert = transface.CommonAlertWithString(TransferAlertID.MsgStatusContactExceedMaximumLength, e.ErrorText);
							break;
						case SMSErrorCode.NotEnoughSpace:
							alert = transface.CommonAlert(TransferAlertID.MsgStatusSpecialContactLong);
							break;
						case SMSErrorCode.ContentExceedMaximumLength:
							alert = transface.CommonAlert(TransferAlertID.MsgStatusSmsContentExceedLimited);
							break;
						default:
							alert = transface.CommonAlert(TransferAlertID.MsgStatusDefaultMessage);
							break;
					}
					break;

				default:
					break;
			}

			if (alert != null)
			{
				Console.WriteLine("SaveSmsCompleted failed with errorCode:" + e.ErrorCode);
				alert.RunModal();
			}
		}

		void curTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			OnProgress(sender, e);
		}

		/// <summary>
		/// Outside a transaction, the percent is mapped onto TotalCount: 25% of 200 gives 50, and
		/// the step grows by 50 minus currentCount. A "reboot" UserState sets the tip text, and any
		/// other string clears it. Inside a transaction, the stored count is only reported doubled.
		/// </summary>
		private void OnProgress(object sender, ProgressChangedEventArgs e)
		{
			if (!inTransaction)
			{
				int count = (TotalCount * e.ProgressPercentage) / 100;
				ShowProgressStep(count - currentCount, true);
				currentCount = count;
				if (!string.IsNullOrEmpty(e.UserState as string))
				{
					switch ((string)e.UserState)
					{
						case "reboot":
							rootTask.TransferTipInfo = "reboot";
							break;
						default:
							rootTask.TransferTipInfo = string.Empty;
							break;
					}
				}
			}

			if (!inTransaction)
			{
				OnSaveProgress(this, new ProgressChangedEventArgs(currentCount, this));
			}
			else
			{
				OnSaveProgress(this, new ProgressChangedEventArgs(currentCount * 2, this));
			}
		}

		public override long TotalSize
		{
			get { return needSpace; }
		}

		public override long DestTotalSize
		{
			get { return destReleasSpace; }
		}

		/// <summary>
		/// Skips SMIL parts, adds an extension from the MIME type when the name has none, and
		/// replaces invalid name characters with spaces. Attachments with an empty name, or vCards,
		/// are copied by Assign and left out of the map; the rest are mapped for streaming. Returns
		/// null when there are no attachments, and a failing attachment is skipped.
		/// </summary>
		private Dictionary<IAttachment, IAttachment> AddAttachments(ISmsItem sourceItem, ISmsItem destItem, bool inTransaction)
		{
			if (sourceItem.Attachments == null || sourceItem.Attachments.Count == 0)
				return null;

			Dictionary<IAttachment, IAttachment> attachs = new Dictionary<IAttachment, IAttachment>();

			foreach (IAttachment attach in sourceItem.Attachments)
			{
				try
				{
					if (string.Equals(attach.MimeType, "application/smil"))
						continue;

					string fileName = attach.FileName;
					if (!string.IsNullOrEmpty(fileName))
					{
						if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
						{
							string ext = ZALRELIN.Common.MimeTypes.ExtensionByMimeType(attach.MimeType);
							if (!string.IsNullOrEmpty(ext))
								fileName = fileName + "." + ext;
						}
					}

					string destFileName = PathUtils.ReplaceFileNameInvalidChars(fileName, ' ');

					if (string.IsNullOrEmpty(destFileName) ||
						(attach.MediaType == MediaType.VCard))
					{
						IAttachment attachCopy = destItem.Attachments.Add(attach.Title, destFileName, attach.MimeType, attach.MediaType);
						IAssignable<IAttachment> assign = attachCopy as IAssignable<IAttachment>;
						if (assign != null)
						{
							assign.Assign(attach);
						}
					}
					else
					{
						IAttachment attachCopy = destItem.Attachments.Add(attach.Title, destFileName, attach.MimeType, attach.MediaType);
						attachs.Add(attach, attachCopy);
					}
				}
				catch(Exception)
				{
				}
			}
			return attachs;
		}

		/// <summary>
		/// A destination attachment whose content fails to transfer is removed from the message.
		/// </summary>
		protected void TransferAttachments(ISmsItem sourceItem, ISmsItem destItem, bool inTransaction, Dictionary<IAttachment, IAttachment> attachments)
		{
			bool result = true;
			if (attachments != null)
			{
				foreach (KeyValuePair<IAttachment, IAttachment> p in attachments)
				{
					IAttachment attachSrc = p.Key;
					IAttachment attachDst = p.Value;

					result = TransferAttachment(attachSrc, attachDst, inTransaction);
					if (!result)
					{
						destItem.Attachments.Remove(attachDst);
					}
				}
			}
		}

		/// <summary>
		/// Copies metadata by Assign, then streams through Put when the destination pulls data,
		/// otherwise opens the source and writes it. The stream is passed as user state so
		/// OnUploadCompleted can close it. Cancellation or an exception returns false, with
		/// exceptions logged.
		/// </summary>
		protected bool TransferAttachment(IFileMedia sourceMedia, IFileMedia destMedia, bool inTransaction)
		{
			Stream st = null;
			try
			{
				IAssignable<IFileMedia> assignDestMedia = destMedia as IAssignable<IFileMedia>;
				if (assignDestMedia != null)
				{
					assignDestMedia.Assign(sourceMedia);
				}

				bool result = false;
				IPullStreamModePut putter = destMedia as IPullStreamModePut;

				if (putter != null)
				{
					if (rootTask.IsCanceled)
						return false;

					DeviceStreamSource source = new DeviceStreamSource(sourceMedia);

					curTask = putter.Put(source, OnUploadCompleted, st);
					result = curTask != null && curTask.WaitDone();
				}
				else
				{
					st = sourceMedia.Open(FileStreamAccess.Read, FileOptions.SequentialScan);

					if (rootTask.IsCanceled)
						return false;

					if (st.CanRead)
					{
						curTask = destMedia.Write(st, OnUploadCompleted, st);
						result = curTask != null && curTask.WaitDone();
					}
				}

				return result;
			}
			catch (System.Exception ex)
			{
				Loger.Write("TransferAttachment Error: ", ex);
			}
			return false;
		}

		/// <summary>
		/// Closes the stream that TransferAttachment passed as user state; errors during close are
		/// ignored.
		/// </summary>
		private void OnUploadCompleted(object sender, SyncCompletedEventArgs e)
		{
			try
			{
				Stream st = e.UserState as Stream;
				if (st != null)
				{
					st.Close();
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
