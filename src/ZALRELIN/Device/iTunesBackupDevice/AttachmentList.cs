/*
 * Holds the attachments of one message. Add builds an Attachment tied to the owning message and
 * appends it, and the explicit IAttachmentList members pass through to the base list's Clear,
 * Remove, RemoveAt and indexer. Find walks the list in order and returns the first match. The sync
 * properties report read support and no sync methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	/// <summary>
	/// Attachments of one message; only reading is supported, and loading or saving throws.
	/// </summary>
	internal class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList, ICollection, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		/// <summary>
		/// The owning message. Add passes it to each new attachment, which uses it to reach the
		/// device's file manager and the message time.
		/// </summary>
		private SmsItem smsItem;

		private SyncState syncState;

		/// <summary>
		/// Explicit implementation that hands read sync the base list's version value.
		/// </summary>
		int IMobileReadSync.SyncVersion
		{
			get
			{
				return base.SyncVersion;
			}
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get
			{
				return MobileSyncMethods.None;
			}
		}

		public SyncState SyncState
		{
			get
			{
				return syncState;
			}
			// Only code in this assembly can set it; this class never does.
			internal set
			{
				syncState = value;
			}
		}

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.Read;
			}
		}

		public AttachmentList(SmsItem smsItem)
		{
			this.smsItem = smsItem;
		}

		void IAttachmentList.Clear()
		{
			Clear();
		}

		public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
		{
			Attachment attachment = new Attachment(smsItem, title, fileName, mimeType, mediaType);
			Add(attachment);
			return attachment;
		}

		bool IAttachmentList.Remove(IAttachment value)
		{
			return Remove(value);
		}

		void IAttachmentList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		IAttachment IAttachmentList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		/// <summary>
		/// Gives null when no attachment has the id, including on an empty list.
		/// </summary>
		public IAttachment Find(object id)
		{
			foreach (IAttachment item in (IEnumerable<IAttachment>)this)
			{
				// Ids are compared by value, so boxed ids with the same value
				// match.
				if (object.Equals(((IObjectIdKeyDataItem)item).Id, id))
				{
					return item;
				}
			}
			return null;
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}
	}
}
