/*
 * Represents one message thread of an SMS manager, built either from a device response node or
 * locally. Contact names for the thread's numbers are resolved through the device's contact list
 * when needed. Load and Save exchange IQ packets over the owner's session, and Save hands its task
 * to the owner for delayed commit. A thread with Id 0 has no device counterpart, so it is loaded
 * and deleted locally. The owner's maxId field is shared by all threads and used to hand out local
 * ids.
 */
using System;
using System.Collections.Generic;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
	internal class SmsThread : DataItem<SmsThread.ThreadRecord>, ISmsThread
	{
		private SMSManager owner;
		private SmsItemList sms;
		private bool isAllThread;

		internal SmsThread(SMSManager owner, SmsThreadResponse.SmsThreadNode node)
		{
			this.owner = owner;
			this.sms = new SmsItemList(this);
			this.Record.FromNode(node);

			GetContactNames();

			// The owner's counter jumps well past any id seen from the device. With maxId 50 and
			// node.id 120, maxId becomes 1120, so the next locally created thread gets 1121.
			if (node.id > owner.maxId)
			{
				owner.maxId = node.id + 1000;
			}
		}

		internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
		{
			this.owner = owner;
			this.sms = new SmsItemList(this);
			// The id argument is not used; the thread takes owner.maxId + 1, and the counter is
			// advanced to that value.
			this.Record.id = owner.maxId = owner.maxId + 1;
			this.Record.numbers = numbers;
			this.Record.time = lastTime;

			GetContactNames();
		}

		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time)
			: this(owner, id, number, contactId, name, content, time, false)
		{
		}

		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time, bool isAllThread)
		{
			this.owner = owner;
			this.isAllThread = isAllThread;
			this.sms = new SmsItemList(this);
			this.Record.id = owner.maxId = owner.maxId + 1;
			this.Record.snippet = content;
			this.Record.time = time;

			string actualName = name;
			if (string.IsNullOrEmpty(actualName))
			{
				//补充联系人信息
				if (!string.IsNullOrEmpty(number))
				{
					IContact contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
					if (contact != null)
					{
						contactId = contact.Id;
						actualName = contact.FullName;
					}
				}
			}

			this.Record.numbers = new string[] { number };
			this.Record.names = new SmsContactName[1] { 
				new SmsContactName 
				{ 
					Number = number, 
					ContactId = contactId, 
					ContactName = actualName 
				} };
		}

		public class ThreadRecord : DataRecord
		{
			public int id = 0;
			public int msgcount = 0;
			public int unreadcount = 0;
			public string snippet;
			public System.DateTime time = DateTime.MinValue;
			public bool read = false;
			public string[] numbers;
			public SmsContactName[] names;

			public ThreadRecord()
			{}

			public void FromNode(SmsThreadResponse.SmsThreadNode node)
			{
				this.id = node.id;
				this.msgcount = node.msgcount;
				this.unreadcount = node.unreadcount;
				this.snippet = node.snippet;
				// Any nonzero read value counts as read.
				this.read = node.read == 0 ? false : true;

				if (node.numbers != null)
				{
					// A string such as "123;456" yields two numbers; a missing list becomes an
					// empty array, never null.
					this.numbers = node.numbers.Split(';');
				}
				else
				{
					this.numbers = new string[] { };
				}

				this.time = AndroidUtils.UTCToDateTime(node.time);
			}

			public SmsThreadResponse.SmsThreadNode ToNode(DataItemState state)
			{
				SmsThreadResponse.SmsThreadNode node = new SmsThreadResponse.SmsThreadNode();
				node.id = this.id;

				switch (state)
				{
					case DataItemState.Inserted:
						{
							// An insert sends every field with the Add state.
							node.state = DataUpdateState.Add;

							node.msgcount = this.msgcount;
							node.unreadcount = this.unreadcount;
							node.snippet = this.snippet;

							node.read = this.read ? 1 : 0;

							if (this.numbers != null)
							{
								node.numbers = string.Join(";", this.numbers);
							}

							node.time = AndroidUtils.DateTimeToUTC(this.time);
						}
						break;
					case DataItemState.Updated:
						{
							// An update carries only the id and the read flag and leaves
							// node.state unset.
							node.read = this.read ? 1 : 0;
						}
						break;
					case DataItemState.Deleted:
						{
							// A delete sends only the id with the Remove state; any other item
							// state yields a node holding just the id.
							node.state = DataUpdateState.Remove;
						}
						break;
				}

				return node;
			}
		}
		#region Properties

		internal SMSManager Owner
		{
			get { return owner; }
		}

		public ZALRELIN.Device.Android.Protocols.Session Session
		{
			get
			{
				return this.owner.Session;
			}
		}


		public int Id
		{
			get { return this.Record.id; }
			internal set { this.Record.id = value; }
		}

		public int MessageCount
		{
			get { return this.Record.msgcount; }
			set { this.Record.msgcount = value; }
		}

		public int UnReadCount
		{
			get { return this.Record.unreadcount; }
			set { this.Record.unreadcount = value; }
		}

		public string Snippet
		{
			get { return this.Record.snippet; }
			set { this.Record.snippet = value; }
		}

		public DateTime Time
		{
			get { return this.Record.time; }
			set { this.Record.time = value; }
		}

		public bool AllRead
		{
			get { return this.Record.read; }
			set { this.Record.read = value; }
		}

		public string[] Numbers
		{
			get { return this.Record.numbers; }
		}

		public string DisplayName
		{
			get
			{
				if (this.Record.names == null || this.Record.names.Length == 0)
				{
					// Names are filled lazily from Numbers on first use. GetContactNames does
					// nothing when there are no numbers, so an empty result stays empty.
					GetContactNames();
				}

				if (this.Record.names != null && this.Record.names.Length > 0)
				{
					return this.Record.names[0].ContactName;
				}

				return string.Empty;
			}
		}

		public SmsContactName[] Names
		{
			get
			{
				if (this.Record.names == null || this.Record.names.Length == 0)
				{
					GetContactNames();
				}

				return this.Record.names;
			}
			set
			{
				this.Record.names = value;
			}
		}

		public SmsItemList Items
		{
			get { return this.sms; }
		}

		ISmsItemList ISmsThread.Items
		{
			get { return this.sms; }
		}

		public bool IsAllThread
		{
			get { return this.isAllThread; }
		}

		#endregion Properties

		private void GetContactNames()
		{
			// The name list is rebuilt in the same order as the numbers. A number without a
			// contact gets an entry holding only that number.
			if (this.Record.numbers != null && this.Record.numbers.Length > 0)
			{
				ContactList contacts = this.owner.Device.ContactManager.Contacts;
				List<SmsContactName> names = new List<SmsContactName>();
				foreach (string number in this.Record.numbers)
				{
					IContact contact = contacts.FindByNumber(number);
					var name = (contact == null) ? new SmsContactName { Number = number } : new SmsContactName { Number = number, ContactId = contact.Id, ContactName = contact.FullName };
					names.Add(name);
				}
				this.Record.names = names.ToArray();
			}
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// Id 0 means the thread is not on the device, so its totals are recomputed from the
			// local items and a finished dummy task is returned. A detached thread is left
			// untouched.
			if (this.Id == 0)
			{
				if (this.ItemState != DataItemState.Detached)
				{
					int smsCount = this.Items.Count;
					if (smsCount > 0)
					{
						// Snippet and time come from the last item in the list.
						ISmsItem last = this.Items[smsCount - 1];
						this.Record.msgcount = smsCount;
						this.Record.unreadcount = this.Items.UnreadCount;
						this.Record.snippet = last.Body;
						this.Record.time = last.Time;
					}
					else
					{
						this.Record.msgcount = 0;
						this.Record.unreadcount = 0;
						this.Record.snippet = string.Empty;
						this.Record.time = System.DateTime.MinValue;
						this.Record.numbers = new string[0];
						this.Record.names = new SmsContactName[0];
					}
				}

				return new DummyAsyncTask(true, completed, userState);
			}

			// Otherwise the thread is read from the device, and OnLoadThread applies the answer.
			IQPacket packet = new IQPacket(IQPacketType.get, new SmsThreadQuery(MediaAction.read, this.Id));

			return this.Session.SendIQPacket(packet, OnLoadThread, completed, userState);
		}

		private void OnLoadThread(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				SmsThreadResponse response = e.GetResponse<SmsThreadResponse>();
				if (response.items != null && response.items.Length > 0)
				{
					// Only the first returned node is used, and AcceptChanges marks the record as
					// matching the device.
					SmsThreadResponse.SmsThreadNode node = response.items[0];
					this.Record.FromNode(node);
					this.AcceptChanges();
				}
				else
				{
					if (this.ItemState != DataItemState.Detached)
					{
						// An empty answer clears the thread only if it has no local items. The
						// reset is wrapped in BeginEdit and EndEdit and then accepted.
						if (this.Items.Count == 0)
						{
							this.BeginEdit();			
							this.Record.msgcount = 0;
							this.Record.unreadcount = 0;
							this.Record.snippet = string.Empty;
							this.Record.time = System.DateTime.MinValue;
							this.Record.numbers = new string[0];
							this.Record.names = new SmsContactName[0];
							this.EndEdit();
							this.AcceptChanges();
						}
					}
				}
			}
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			IQQueryTask task = this.GetSaveTask(completed, userState);
			// The task is queued on the owner for a delayed commit rather than sent here.
			this.owner.AddTaskDelayCommit(task);

			return task;
		}

		public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			switch (this.ItemState)
			{
				case DataItemState.Inserted:
					{
						return this.GetSaveTask(MediaAction.add, OnAddThread, completed, userState);
					}
				case DataItemState.Deleted:
					{
						if (this.Id != 0)
						{
							return this.GetSaveTask(MediaAction.remove, OnDeleteSms, completed, userState);
						}
						else
						{
							// A deleted thread that never reached the device is accepted at once
							// and reported to completed as an OK delete, with no task returned.
							// Unchanged or other states also return null.
							this.AcceptChanges();

							if (completed != null)
								completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.OK, 0, string.Empty, SyncItemAction.Delete));

						}

						break;
					}
				case DataItemState.Updated:
					{
						return this.GetSaveTask(MediaAction.update, OnUpdateThread, completed, userState);
					}
			}

			return null;
		}

		private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
		{
			// ToNode picks which fields to send according to ItemState, so the packet follows the
			// state the item is in now.
			IQPacket packet = new IQPacket(IQPacketType.set, new SmsThreadUpdateQuery(action, this.Record.ToNode(this.ItemState)));
			DataItemIQQueryTask task = new DataItemIQQueryTask(this, packet, callback, completed, userState);

			return task;
		}

		private void OnAddThread(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				SmsThreadResponse response = e.GetResponse<SmsThreadResponse>();
				if (response.items != null)
				{
					foreach (var node in response.items)
					{
						this.BeginEdit();
						// The id assigned by the device replaces the local one, and the loop
						// returns after the first node.
						this.Id = node.id;
						this.EndEdit();
						this.AcceptChanges();
						return;
					}
				}
			}

			this.BeginEdit();
			// A failed answer or one with no items resets Id to 0, so later Load and delete calls
			// treat the thread as local only.
			this.Id = 0;
			this.EndEdit();
			this.AcceptChanges();
		}

		private void OnUpdateThread(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				// The thread list's statistics are marked stale after any successful update.
				this.owner.Threads.MarkStatDirtied();

				// Counts are rebuilt only when the item list is synchronized. For example, three
				// items with one unread give MessageCount 3 and UnReadCount 1.
				if (this.Items.SyncState == SyncState.Synchronized)
				{
					int unread = 0;
					int count = 0;
					foreach (SmsItem item in this.Items)
					{
						count++;
						if (!item.Read)
						{
							unread++;
						}
					}

					this.UnReadCount = unread;
					this.MessageCount = count;
					this.AcceptChanges();
				}
			}
		}

		private void OnDeleteSms(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				this.owner.Threads.MarkStatDirtied();
			}
		}

		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
		{
			if (!string.IsNullOrEmpty(toNumber) && !string.IsNullOrEmpty(content))
			{
				// The item is added to the thread before it is sent. An empty number or body sends
				// nothing, sets task to null and returns null.
				SmsItem smsItem = this.Items.Add(smsType, toNumber, content);
				task = smsItem.Send(this.owner.Session, completed);
				return smsItem;
			}
			else
			{
				task = null;
			}

			return null;
		}
	}
}
