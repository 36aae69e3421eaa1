/*
 * Represents one conversation and its message list, backed by a MsgThreadRecord. A thread can be
 * built from a stored record, from an id with a number list and last time, or from a single number
 * with display data. In the last case, a missing name is looked up in the device contacts. Load
 * and Save return DummyAsyncTasks. AcceptChanges is passed on to the item list, so the thread and
 * its messages are accepted together.
 */
using ZALRELIN.Device.Backup.Serialization;
using System;
using System.ComponentModel;

namespace ZALRELIN.Device.Backup
{
    internal class SmsThread : DataItem<MsgThreadRecord>, ISmsThread
    {
        private SMSManager owner;
        private SmsItemList items;

		private Boolean isAllThread;

        /// <summary>
        /// Uses the stored record as is; unlike the other constructors, it converts no time.
        /// </summary>
        internal SmsThread(SMSManager owner, MsgThreadRecord msgThread)
        {
            this.owner = owner;
            items = new SmsItemList(this);
            Record = msgThread;
        }

        internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
        {
            this.owner = owner;
			items = new SmsItemList(this);
			Record.Id = id;
            Record.Numbers = numbers;
			// lastTime is treated as local time and stored as UTC.
			Record.Time = Util.LocalToUtc(lastTime);
			
        }

        /// <summary>
        /// Same as the full constructor, with isAllThread set to false.
        /// </summary>
        internal SmsThread(SMSManager owner, Int32 id, String number, Int32 contactId, String name, String content, DateTime time)
            : this(owner, id, number, contactId, name, content, time, false) { }

		/// <summary>
		/// When no name is given, the number is looked up in the device contacts. The name is
		/// written to the record as DisplayName, the number as a one-element Numbers array; the
		/// contact id is not kept.
		/// </summary>
		internal SmsThread(SMSManager owner, Int32 id, String number, Int32 contactId, String name, String content, DateTime time, Boolean isAllThread)
        {
            this.owner = owner;
			this.isAllThread = isAllThread;
			items = new SmsItemList(this);
			Record.Id = id;
			Record.Snippet = content;
			Record.Time = Util.LocalToUtc(time);

			
			if (String.IsNullOrEmpty(name))
			{
				if (!String.IsNullOrEmpty(number))
				{
					// Needs the owner's device and its contact manager. When no contact has the
					// number, the name stays null or empty.
					IContact c = owner.Device.ContactManager.Contacts.FindByNumber(number);
					if (c != null)
					{
						contactId = c.Id;
						name = c.FullName;
					}
				}
			}
			// Numbers always has exactly one element; a null number gives an array holding one
			// null.
			Record.Numbers = new string[]{number};
			Record.DisplayName = name;
		}

		/// <summary>
		/// The thread itself is accepted first, then its item list.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			this.Items.AcceptChanges();
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}

        public ISmsItem SendSms(String toNumber, String content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
			task = null;
            return null;
            
        }

        #region Properties
        internal SMSManager Owner
        {
            get { return this.owner; }
        }

        public Int32 Id
		{
			get { return Record.Id; }
        	internal set { Record.Id = value; }
		}

		/// <summary>
		/// MessageCount, UnReadCount and AllRead are values stored on the record; they are not
		/// computed from Items.
		/// </summary>
		public int MessageCount
		{
			get { return Record.MessageCount; }
			set { Record.MessageCount = value; }
		}

        public int UnReadCount
        {
            get { return Record.UnReadCount; }
            set { Record.UnReadCount = value; }
        }

        public String Snippet
		{
			get { return Record.Snippet; }
			set { Record.Snippet = value; }
		}

		public DateTime Time
		{
			get { return Util.UtcToLocal(Record.Time); }
			set { Record.Time = Util.LocalToUtc(value); }
		}

        public Boolean AllRead
		{
			get { return Record.AllRead; }
		    set { Record.AllRead = value; }
		}

		public String[] Numbers
		{
			get { return Record.Numbers; }
		}

        public String DisplayName
        {
			get { return Record.DisplayName; }
        }
        
        public SmsItemList Items
        {
			get { return this.items; }
        }

		ISmsItemList ISmsThread.Items
		{
			get { return this.items; }
		}

        public Boolean IsAllThread
        {
			get { return this.isAllThread; }
        }
		
		public SmsContactName[] Names
		{
			get { return null; }
		}
		#endregion

	}
}
