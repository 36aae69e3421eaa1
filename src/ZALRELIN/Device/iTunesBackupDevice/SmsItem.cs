/*
 * Presents one SmsDBItem record as a message within a conversation thread. Time is stored in UTC
 * and shown in local time. Type and send state are converted between database and interface values
 * by Util. Only the constructor that takes a record builds the attachment list, creating one
 * Attachment for each database attachment; the other constructors leave Attachments null. Save
 * does not write anything and returns a DummyAsyncTask with a false result.
 */
using System;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class SmsItem : DataItem<SmsDBItem>, ISmsItem, IMsgItem, IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
		private SmsThread thread;

		private AttachmentList attachmentList;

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

		public string Number
		{
			get
			{
				// Trailing semicolons are removed on read: "5551234;;" becomes "5551234". The
				// setter stores the value unchanged.
				return Record.number.TrimEnd(';');
			}
			set
			{
				Record.number = value;
			}
		}

		public string Body
		{
			get
			{
				return Record.body;
			}
			set
			{
				Record.body = value;
			}
		}

		public SmsType SmsType
		{
			get
			{
				return Util.ChangeDBSmsTypeToInterfaceSmsType(Record.smsType);
			}
			set
			{
				Record.smsType = Util.ChangeSmsTypeToDBSmsType(value);
			}
		}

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

		public SmsSendState SendState
		{
			get
			{
				return Util.ChangeDBSmsSendStateToInterfaceSmsSendState(Record.sendState);
			}
			set
			{
				Record.sendState = Util.ChangeSmsSendStateToSmsDBSendState(value);
			}
		}

		public string ContactId
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public int ThreadId
		{
			get
			{
				// A message with no thread reports thread id 0.
				if (thread != null)
				{
					return thread.Id;
				}
				return 0;
			}
		}

		public bool Locked
		{
			get
			{
				return Record.locked;
			}
			set
			{
				Record.locked = value;
			}
		}

		public bool Read
		{
			get
			{
				return Record.read;
			}
			set
			{
				Record.read = value;
			}
		}

		public IAttachmentList Attachments
		{
			get
			{
				return attachmentList;
			}
		}

		public SmsThread Thread
		{
			get
			{
				return thread;
			}
			set
			{
				thread = value;
			}
		}

		public string Subject
		{
			get
			{
				return Record.subject;
			}
			set
			{
				Record.subject = value;
			}
		}

		internal SmsItem(SmsThread thread)
		{
			this.thread = thread;
			// Only the thread id is copied into the record. The message id is assigned separately,
			// as SmsItemList.Add does.
			Record.threadId = thread.Id;
		}

		internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
		{
			this.thread = thread;
			Record.number = toNumber;
			Record.body = content;
			Record.smsType = Util.ChangeSmsTypeToDBSmsType(smsType);
			Record.threadId = thread.Id;
		}

		internal SmsItem(SmsThread thread, SmsDBItem record)
		{
			this.thread = thread;
			Record = record;
			attachmentList = new AttachmentList(this);
			foreach (AttachmentDBItem attachmentDBItem in record.attachments)
			{
				attachmentList.Add(new Attachment(this, attachmentDBItem));
			}
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(result: false, completed, userState);
		}
	}
}
