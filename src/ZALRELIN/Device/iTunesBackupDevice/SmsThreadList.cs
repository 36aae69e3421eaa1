/*
 * Loads a backup's conversation threads and their messages from the SMS database on a background
 * task. OnLoad starts a LoadThreasTask and blocks until it finishes; if a load is already running,
 * it waits on that load instead. The task clears the list, returns an empty list in music mode,
 * then builds an SmsThread for each database thread and an SmsItem for each of its messages.
 * Threads added through Add receive ids from the maxId counter. Both Save overloads throw
 * NotImplementedException.
 */
using ZALRELIN.Device.iTunesBackupDevice.SmartPhone;
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class SmsThreadList : ReadSyncDataItemList<SmsThread, ISmsThread>, ISmsThreadList, ICollection, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		internal class LoadThreasTask : AsyncTask
		{
			private SmsThreadList threads;

			public LoadThreasTask(SmsThreadList threads)
			{
				this.threads = threads;
			}

			protected override bool OnWork(object workUserState)
			{
				bool success = true;
				// The state is set to Loading before clearing, so a concurrent OnLoad sees it and
				// joins this task.
				threads.SyncState = SyncState.Loading;
				threads.ListClear();
				if (threads.owner.Device.IsMusicMode)
				{
					threads.SyncState = SyncState.Loaded;
					return true;
				}
				try
				{
					SMSDB smsDB = new SMSDB(threads.owner.Device.BackupDiretoryInfo.SMSDBFullPath, threads.owner.Device.Version, new object(), threads.owner.Device.BackupDiretoryInfo.Status.UUID);
					SmsDBThread[] dbThreads = smsDB.GetThreads();
					if (dbThreads != null)
					{
						foreach (SmsDBThread threadRecord in dbThreads)
						{
							SmsThread smsThread = new SmsThread(threads.owner, threadRecord);
							// Messages are fetched per thread, using its id, chat room name and
							// service together.
							SmsDBItem[] threadItems = smsDB.GetThreadItems(threadRecord.id, threadRecord.ChatRoomName, threadRecord.service);
							if (threadItems != null)
							{
								foreach (SmsDBItem itemRecord in threadItems)
								{
									SmsItem smsItem = new SmsItem(smsThread, itemRecord);
									smsThread.Items.Add(smsItem);
									// Accepting changes right after the add makes a message read
									// from the backup count as unchanged, not as pending.
									smsItem.AcceptChanges();
								}
							}
							threads.ListAdd(smsThread);
						}
					}
				}
				catch
				{
					success = false;
					// After a failure, the state passes through LoadCanceled and is then set to
					// Loaded, as after success. The false result returned below is what reports
					// the failure.
					threads.SyncState = SyncState.LoadCanceled;
				}
				threads.SyncState = SyncState.Loaded;
				return base.OnWork(workUserState) && success;
			}
		}

		private SMSManager owner;

		private const string SMSListName = "Messages.list";

		private int maxId;

		private LoadThreasTask loadTask;

		internal SmsThreadList(SMSManager owner)
		{
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// An unfinished, uncancelled load is joined, and its result is returned, so two
			// callers do not load at the same time.
			if (syncState == SyncState.Loading && loadTask != null && !loadTask.IsCancelled)
			{
				return loadTask.WaitDone();
			}
			loadTask = new LoadThreasTask(this);
			loadTask.Start();
			bool result = loadTask.WaitDone();
			loadTask = null;
			return result;
		}

		ISmsThread ISmsThreadList.Find(int id)
		{
			return Find(id);
		}

		public SmsThread Find(int id)
		{
			foreach (SmsThread item in (IEnumerable<ISmsThread>)this)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		ISmsThread ISmsThreadList.Find(string[] numbers)
		{
			return Find(numbers);
		}

		public SmsThread Find(string[] numbers)
		{
			foreach (SmsThread item in (IEnumerable<ISmsThread>)this)
			{
				// Returns the first thread whose number list matches, according to
				// Utils.StringArrayEquals, or null.
				if (Utils.StringArrayEquals(item.Numbers, numbers))
				{
					return item;
				}
			}
			return null;
		}

		ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
		{
			SmsThread smsThread = new SmsThread(owner, id, numbers, lastTime);
			// The id argument is replaced by the next counter value. The first thread added this
			// way gets id 1.
			smsThread.Id = ++maxId;
			Add(smsThread);
			return smsThread;
		}

		ISmsThread ISmsThreadList.Add(int id)
		{
			// Creates an empty thread with no number, contact or content, stamped with the current
			// time.
			return Add(id, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
		}

		public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time)
		{
			SmsThread smsThread = new SmsThread(owner, id, number, contactId, name, content, time);
			smsThread.Id = ++maxId;
			Add(smsThread);
			return smsThread;
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get
			{
				return MobileSyncMethods.None;
			}
		}

		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		void ISmsThreadList.Clear()
		{
			Clear();
		}

		bool ISmsThreadList.Remove(ISmsThread value)
		{
			return Remove(value);
		}

		void ISmsThreadList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		ISmsThread ISmsThreadList.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
