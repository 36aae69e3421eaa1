/*
 * Wraps one message attachment from the backup's SMS database, or one built from a title, file
 * name and MIME type, and exposes it as readable file media. AttachmentRecord fills in the fields:
 * a default MIME type when none is stored, a lowercased MIME type, a media type looked up from it,
 * and a file extension taken from the MIME type when the name lacks one. Content comes from
 * AttachmentStream, which opens a file when Path was set to a different location and otherwise
 * opens the attachment through a new SMSDB, keeping that stream in originAttaStream. Size reads
 * the length from whichever stream AttachmentStream gives, and Read and Write pass the record
 * location to the device's FileManager.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackupDevice.SmartPhone;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	internal class Attachment : DataItem<Attachment.AttachmentRecord>, IAttachment, IFileMedia, IBaseMedia, IDataItem, IMobileItemSync, IObjectIdKeyDataItem
	{
		public class AttachmentRecord : DataRecord
		{
			public string fileName = string.Empty;

			public string path = string.Empty;

			public string @extension;

			public string mimeType = string.Empty;

			public string text = string.Empty;

			public object id;

			public AttachmentDBItemType type;

			public MediaType mediaType;

			public AttachmentRecord()
			{
			}

			public AttachmentRecord(AttachmentDBItem attachmentDBItem)
			{
				id = attachmentDBItem.id;
				path = attachmentDBItem.location;
				fileName = attachmentDBItem.filename;
				mimeType = attachmentDBItem.mimeType;
				// An empty MIME type is replaced by a fixed default before the lowercasing and
				// lookups below, so those steps run on a non-empty value.
				if (string.IsNullOrEmpty(mimeType))
				{
					mimeType = "text/ws";
				}
				text = attachmentDBItem.value;
				if (!string.IsNullOrEmpty(mimeType))
				{
					// Trimming and lowercasing first lets a stored value such as " Image/JPEG "
					// match the same table entry as "image/jpeg".
					mimeType = mimeType.Trim().ToLower();
					mediaType = MimeTypes.MediaTypeByMimeType(mimeType);
				}
				// Only a name without an extension gets one added. For example, "IMG_1" with MIME
				// type "image/jpeg" becomes "IMG_1.jpg" if the lookup returns "jpg". If the lookup
				// returns nothing, the name stays unchanged.
				if (string.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
				{
					string mimeExtension = MimeTypes.ExtensionByMimeType(mimeType);
					if (!string.IsNullOrEmpty(mimeExtension))
					{
						fileName = fileName + "." + mimeExtension;
					}
				}
				// The extension is stored without its dot, such as "jpg". It is empty when the
				// name still has no extension.
				extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
			}
		}

		private SmsItem smsItem;

		private AttachmentDBItem attachmentDBItem;

		private Stream originAttaStream;

		private string path;

		public Stream AttachmentStream
		{
			get
			{
				// The field path matches the record location until Path is assigned something
				// else. After that, every call opens that file from disk and returns a new stream,
				// and the caller must dispose it.
				if (path != null && (attachmentDBItem == null || path != attachmentDBItem.location))
				{
					return File.OpenRead(path);
				}
				try
				{
					// The database stream is cached in originAttaStream and reused while it can
					// still seek. A stream that can no longer seek is closed, and the attachment
					// is fetched again.
					if (originAttaStream == null || !originAttaStream.CanSeek)
					{
						if (originAttaStream != null)
						{
							originAttaStream.Close();
						}
						// The database is reached through the owning message's thread, then
						// manager, then device, so smsItem and that chain must be set before the
						// stream is read.
						SMSDB smsDB = new SMSDB(smsItem.Thread.Owner.Device.BackupDiretoryInfo.SMSDBFullPath, smsItem.Thread.Owner.Device.Version, new object(), smsItem.Thread.Owner.Device.BackupDiretoryInfo.Status.UUID);
						originAttaStream = smsDB.GetAttachmentStream(attachmentDBItem);
					}
					return originAttaStream;
				}
				catch
				{
					// Any failure while opening is swallowed, so callers get null instead of an
					// exception and must check for it.
					return null;
				}
			}
		}

		public AttachmentDBItemType Type
		{
			get
			{
				return Record.type;
			}
		}

		public string MimeType
		{
			get
			{
				return Record.mimeType;
			}
		}

		public string Location
		{
			get
			{
				return Record.path;
			}
		}

		public object Id
		{
			get
			{
				return Record.id;
			}
		}

		public string FileName
		{
			get
			{
				return Record.fileName;
			}
			set
			{
				Record.fileName = value;
			}
		}

		public string Path
		{
			get
			{
				return Record.path;
			}
			// Setting Path changes only the field that AttachmentStream checks. The getter still
			// reports the record's location.
			set
			{
				path = value;
			}
		}

		public string Extension
		{
			get
			{
				return Record.extension;
			}
		}

		public StoreMedium StoreMedium
		{
			get
			{
				return StoreMedium.Memory;
			}
		}

		public MediaAttributes Attributes
		{
			get
			{
				return MediaAttributes.None;
			}
		}

		public string Title
		{
			get
			{
				return Record.text;
			}
			// The title is the record text, and here it can only be read. Use Text to change it.
			set
			{
				throw new InvalidOperationException();
			}
		}

		public MediaType MediaType
		{
			get
			{
				return Record.mediaType;
			}
		}

		public long Size
		{
			get
			{
				// When nothing is cached, the stream is opened once. A separate file stream is
				// measured and disposed right away. A database stream lands in originAttaStream
				// and is measured by the checks below.
				if (originAttaStream == null)
				{
					Stream attachmentStream = AttachmentStream;
					if (attachmentStream != null && attachmentStream != originAttaStream)
					{
						using (attachmentStream)
						{
							return attachmentStream.Length;
						}
					}
				}
				if (originAttaStream == null)
				{
					return 0L;
				}
				if (originAttaStream.CanRead)
				{
					return originAttaStream.Length;
				}
				// A cached stream that can no longer be read is dropped, and Size runs again. That
				// run reopens the stream through AttachmentStream.
				originAttaStream = null;
				return Size;
			}
		}

		public DateTime AddedTime
		{
			// Both the added and modified times come from the owning message's time.
			get
			{
				return smsItem.Time;
			}
		}

		public DateTime ModifiedTime
		{
			get
			{
				return smsItem.Time;
			}
		}

		public string Text
		{
			get
			{
				return Record.text;
			}
			set
			{
				Record.text = value;
			}
		}

		public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
		{
			this.smsItem = smsItem;
			Record.text = title;
			Record.fileName = fileName;
			Record.mediaType = mediaType;
			Record.mimeType = mimeType;
			// When no MIME type is given, it is guessed from the file name. When the media type is
			// None, it is then derived from that MIME type.
			if (string.IsNullOrEmpty(Record.mimeType))
			{
				Record.mimeType = MimeTypes.MimeTypeByFileName(fileName);
			}
			if (mediaType == MediaType.None)
			{
				Record.mediaType = MimeTypes.MediaTypeByMimeType(Record.mimeType);
			}
		}

		public Attachment(SmsItem smsItem, AttachmentDBItem attachmentDBItem)
		{
			this.smsItem = smsItem;
			this.attachmentDBItem = attachmentDBItem;
			Record = new AttachmentRecord(attachmentDBItem);
			// Setting path to the record location makes AttachmentStream read from the database
			// until Path is changed.
			path = attachmentDBItem.location;
		}

		public Stream Open(FileStreamAccess mode, FileOptions options)
		{
			// Only read access is supported. Any other mode returns null.
			if (mode != FileStreamAccess.Read)
			{
				return null;
			}
			return AttachmentStream;
		}

		/// <summary>
		/// Reads and writes go through the device's file manager, using the record location as the
		/// source or target path.
		/// </summary>
		public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
		{
			return smsItem.Thread.Owner.Device.FileManager.ReadFile(Path, destStream, completed, userState);
		}

		public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
		{
			return smsItem.Thread.Owner.Device.FileManager.ReadFile(Path, destPath, completed, userState);
		}

		public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
		{
			return smsItem.Thread.Owner.Device.FileManager.WriteFile(Path, stream, completed, userState);
		}

		public Image GetThumbnilImage()
		{
			return null;
		}

		public Image GetThumbnailImage(Size resolution)
		{
			throw new NotImplementedException();
		}

		private Image GetImgThum(string thumPath, Image img)
		{
			return null;
		}

		public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}

		public void Assign(object source)
		{
			throw new NotImplementedException();
		}
	}
}
