/*
 * Wraps one conversation record from the backup's message database and gives access to its fields.
 * Every constructor creates the message list with this thread as its parent, so a change to a
 * message can mark the thread modified. The thread list's loader builds threads from database
 * records, and also fills each thread's messages. The other constructors build a new thread,
 * either from numbers and a time or from one number whose contact name is looked up. Times are
 * stored on the record in UTC and read back as local time. Load, Save and SendSms do no work here.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;
using Util = Syromex.IOSDatabase.Photos.Util;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	/// <summary>
	/// One conversation, with its messages in Items.
	/// </summary>
	internal class SmsThread : DataItem<SmsDBThread>, ISmsThread, IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
		private SMSManager owner;

		private SmsItemList sms;

		/// <summary>
		/// Only the eight-argument constructor sets this; every other path leaves it false.
		/// </summary>
		private bool isAllThread;

		internal SMSManager Owner
		{
			get
			{
				return owner;
			}
		}

		public int Id
		{
			get
			{
				return Record.id;
			}
			internal set
			{
				Record.id = value;
			}
		}

		public int MessageCount
		{
			get
			{
				return Record.messageCount;
			}
			set
			{
				Record.messageCount = value;
			}
		}

		public int UnReadCount
		{
			get
			{
				return Record.unReadCount;
			}
			set
			{
				Record.unReadCount = value;
			}
		}

		public string Snippet
		{
			get
			{
				return Record.snippet;
			}
			set
			{
				Record.snippet = value;
			}
		}

		/// <summary>
		/// The record holds UTC, so the getter converts to local time and the setter converts back
		/// before storing.
		/// </summary>
		public DateTime Time
		{
			get
			{
				return Util.UtcToLocal(Record.time);
			}
			set
			{
				Record.time = Util.LocalToUtc(value);
			}
		}

		public bool AllRead
		{
			get
			{
				return Record.allRead;
			}
			set
			{
				Record.allRead = value;
			}
		}

		public string[] Numbers
		{
			get
			{
				return Record.numbers;
			}
		}

		public string DisplayName
		{
			get
			{
				return Record.displayName;
			}
		}

		public SmsItemList Items
		{
			get
			{
				return sms;
			}
		}

		ISmsItemList ISmsThread.Items
		{
			get
			{
				return sms;
			}
		}

		public bool IsAllThread
		{
			get
			{
				return isAllThread;
			}
		}

		/// <summary>
		/// Always null; contact names are not resolved for threads of a backup.
		/// </summary>
		public SmsContactName[] Names
		{
			get
			{
				return null;
			}
		}

		internal SmsThread(SMSManager owner, SmsDBThread msgThread)
		{
			this.owner = owner;
			sms = new SmsItemList(this);
			Record = msgThread;
		}

		internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
		{
			this.owner = owner;
			sms = new SmsItemList(this);
			// The thread list's Add overwrites this id with its own counter straight after
			// construction.
			Record.id = id;
			Record.numbers = numbers;
			// lastTime is taken as local time and stored as UTC, like the Time setter.
			Record.time = Util.LocalToUtc(lastTime);
		}

		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time)
			: this(owner, id, number, contactId, name, content, time, isAllThread: false)
		{
		}

		/// <summary>
		/// The contact name found here is written to the record as DisplayName; the contact id is not
		/// kept on the record.
		/// </summary>
		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time, bool isAllThread)
		{
			this.owner = owner;
			this.isAllThread = isAllThread;
			sms = new SmsItemList(this);
			Record.id = id;
			Record.snippet = content;
			Record.time = Util.LocalToUtc(time);
			string text = name;
			// A non-empty name is used as given. With no name and number "123", a contact found
			// for "123" supplies the display name. If no contact is found, the display name stays
			// empty.
			if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(number))
			{
				// The contact lookup runs only when no name is given and there is a number.
				IContact iContact = owner.Device.ContactManager.Contacts.FindByNumber(number);
				if (iContact != null)
				{
					contactId = ((IIntIdKeyDataItem)iContact).Id;
					text = iContact.FullName;
				}
			}
			// The numbers array always has exactly one entry, even when the number is empty. The
			// list's Add(int) passes string.Empty, so such a thread gets {""}.
			Record.numbers = new string[1]
			{
				number
			};
			Record.displayName = text;
		}

		public override void AcceptChanges()
		{
			base.AcceptChanges();
			// Accepting the messages as well as the thread clears their change state together.
			sms.AcceptChanges();
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// The task is built with result false and does nothing; messages reach a thread only
			// through the thread list's load task.
			return new DummyAsyncTask(result: false, completed, userState);
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(result: false, completed, userState);
		}

		/// <summary>
		/// Nothing is sent: the out task is set to null and the returned message is null.
		/// </summary>
		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
		{
			task = null;
			return null;
		}
	}
}
