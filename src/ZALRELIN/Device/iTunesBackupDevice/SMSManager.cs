/*
 * Provides message access for a backup device: it owns the SmsThreadList that loads conversations
 * from the backup, and it counts messages across those threads. It reports only Sync and Clear as
 * capabilities. Sending returns nulls, and subscribers to the notification event are ignored.
 * ClearAll empties the thread list in memory only.
 */
using Syromex.IOSDatabase.Photos;
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class SMSManager : ISmsManager, IMobilePrepareSaveSync
	{
		private iTunesBackupDevice device;

		private const SmsCapacitabilities capacitities = SmsCapacitabilities.Sync | SmsCapacitabilities.Add | SmsCapacitabilities.Remove | SmsCapacitabilities.Clear | SmsCapacitabilities.SmsChanged | SmsCapacitabilities.Send;

		private SmsThreadList threads;

		public iTunesBackupDevice Device
		{
			get
			{
				return device;
			}
		}

		public ISmsThreadList Threads
		{
			get
			{
				return threads;
			}
		}

		public ISmsItemList AllSms
		{
			get
			{
				return null;
			}
		}

		public SmsCapacitabilities Capacitabilities
		{
			get
			{
				return SmsCapacitabilities.Sync | SmsCapacitabilities.Clear;
			}
		}

		public int SMSCount
		{
			get
			{
				int num = 0;
				// Sums the item counts of whatever threads the list currently enumerates.
				foreach (SmsThread thread in (ISmsThreadList)threads)
				{
					num += thread.Items.Count;
				}
				return num;
			}
		}

		public event SmsNotificationEventHandler SmsNotification
		{
			add
			{
			}
			remove
			{
			}
		}

		public SMSManager(iTunesBackupDevice device)
		{
			this.device = device;
			threads = new SmsThreadList(this);
		}

		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
		{
			task = null;
			return null;
		}

		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			// Uses ListClear, the same call the loader makes before reloading, and then returns a
			// DummyAsyncTask with a true result.
			threads.ListClear();
			return new DummyAsyncTask(result: true, callback, userState);
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}
	}
}
