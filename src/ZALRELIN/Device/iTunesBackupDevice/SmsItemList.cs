/*
 * Holds the messages of one thread. Adding, modifying or deleting an item marks the owning thread
 * modified when it was unchanged, so the thread's change state follows its messages. The load and
 * save hooks do nothing and report success, because the thread list's loader fills the items. New
 * items created here get ids from a counter kept by this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;
using Util = Syromex.IOSDatabase.Photos.Util;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList, ICollection, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		private SmsThread thread;

		private int maxId;

		internal SmsItemList(SmsThread thread)
		{
			this.thread = thread;
		}

		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);
			switch (e.Action)
			{
			case DataItemAction.Delete:
			case DataItemAction.Add:
			case DataItemAction.Modify:
				// Only an Unchanged thread is switched to modified. A thread in any other state
				// keeps it.
				if (thread.ItemState == DataItemState.Unchanged)
				{
					thread.SetModified();
				}
				break;
			}
		}

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState)
		{
			return true;
		}

		ISmsItem ISmsItemList.Find(int id)
		{
			return Find(id);
		}

		public SmsItem Find(int id)
		{
			// Linear scan that returns the first message with that id, or null.
			foreach (SmsItem item in (IEnumerable<ISmsItem>)this)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		public SmsItem Add()
		{
			SmsItem smsItem = new SmsItem(thread);
			// maxId starts at 0, so the first call gives id 1 and the next gives 2. Items added by
			// other means do not raise the counter.
			smsItem.Id = ++maxId;
			Add(smsItem);
			return smsItem;
		}

		public SmsItem Add(SmsType smsType, string number, string body)
		{
			SmsItem smsItem = Add();
			smsItem.SmsType = smsType;
			smsItem.Number = number;
			smsItem.Body = body;
			smsItem.Time = Util.LocalToUtc(DateTime.Now);
			smsItem.SendState = SmsSendState.None;
			return smsItem;
		}

		ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
		{
			return Add(smsType, number, body);
		}

		public int UnreadCount
		{
			get
			{
				int num = 0;
				foreach (ISmsItem item in (IEnumerable<ISmsItem>)this)
				{
					// Counts the messages whose Read flag is false.
					if (!item.Read)
					{
						num++;
					}
				}
				return num;
			}
		}

		void ISmsItemList.Clear()
		{
			Clear();
		}

		bool ISmsItemList.Remove(ISmsItem value)
		{
			return Remove(value);
		}

		void ISmsItemList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		ISmsItem ISmsItemList.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
