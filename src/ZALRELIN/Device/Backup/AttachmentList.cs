/*
 * Holds the attachments of one SMS item. Its load and save hooks do nothing and report success, so
 * the list is filled from the owning item's record rather than loaded on its own.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using System.Collections.Generic;


namespace ZALRELIN.Device.Backup
{
    internal class AttachmentList : ReadWriteSyncItemList<Attachment, IAttachment>, IAttachmentList
    {
        private SmsItem smsItem;
		/// <summary>
		/// Ids are counted per list, starting at 1. The counter is raised past the ids of
		/// attachments added from a record through the base Add, so new ids do not repeat them.
		/// </summary>
		private int maxId = 0;

		public AttachmentList(SmsItem smsItem)
		{
            this.smsItem = smsItem;
        }

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState)
		{
			return true;
        }

        public IAttachment Add(String title, String fileName, String mimeType, MediaType mediaType)
		{
			Attachment attachment = new Attachment(this.smsItem, title, fileName, mimeType, mediaType);
			// Each Add rescans the whole list. For example, with ids 1 and 5 and maxId 0, maxId
			// becomes 5 and the new attachment gets id 6.
			foreach (Attachment existing in this)
			{
				if (existing.Id > maxId)
				{
					maxId = (int)existing.Id;
				}
			}
			attachment.Id = ++maxId;
			
			switch (attachment.MimeType)
			{
				case "text/plain":
					this.Add(attachment);
					break;
				default:
					this.Add(attachment);
					break;
			}

			return attachment;
		}

        /// <summary>
        /// Linear scan using Object.Equals; returns the first match, or null when nothing matches.
        /// </summary>
        public IAttachment Find(Object id)
        {
			foreach (IAttachment attachment in this)
			{
				if (Object.Equals(attachment.Id, id))
				{
					return attachment;
				}
			}
			return null;
		}

		/// <summary>
		/// The explicit IAttachmentList members forward to the base list.
		/// </summary>
		void IAttachmentList.Clear()
		{
			base.Clear();
		}

		Boolean IAttachmentList.Remove(IAttachment value)
		{
			return base.Remove(value);
		}

		void IAttachmentList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IAttachment IAttachmentList.this[int index]
		{
			get { return base[index]; }
		}

	}
}
