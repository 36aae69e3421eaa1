using System;
using System.Drawing;
using System.IO;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// One part of a multimedia message. The SMIL layout part has no file content, so opening and
	/// uploading skip it.
	/// </summary>
	internal class Attachment : DataItem<Attachment.AttachmentRecord>, IAttachment
	{
		private SmsItem smsItem;
		private IAsyncTask uploadTask = null;
		private WriteAttachmentAsyncTack saveStreamTask = null;

		public Attachment(SmsItem smsItem)
		{
			this.smsItem = smsItem;
		}

		public Attachment(SmsItem smsItem, SmsResponse.part partNode)
		{
			this.smsItem = smsItem;
			this.Record.FromNode(partNode);
		}

		#region IMobileAttachment 成员

		public Image GetThumbnailImage(Size size)
		{
			return null;
		}

		/// <summary>
		/// Only reading is supported. Writes go through Write/Save, and every other mode returns
		/// null.
		/// </summary>
		public Stream Open(FileStreamAccess mode, FileOptions options)
		{
			if (this.MediaType == MediaType.SmilDocument)
				return null;

			if (mode == FileStreamAccess.Read)
			{
				MMSFileStreamQuery query = new MMSFileStreamQuery(this.Id, FileAction.mmspart);
				// 200000 is passed as a fixed argument to the device stream.
				Stream stream = AndroidFileStream.GetStream(this.smsItem.Thread.Owner.Device, query, 200000);

				return stream;
			}

			return null;
		}

		public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
		{
			return smsItem.Thread.Owner.Device.FileManager.ReadFile(this.Path, destStream, completed, userState);
		}

		public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
		{
			return smsItem.Thread.Owner.Device.FileManager.ReadFile(this.Path, destPath, completed, userState);
		}

		/// <summary>
		/// The helper task stores the stream on StreamToWrite. Its WriteEnd is called when the
		/// upload finishes, and the completed handler is not used.
		/// </summary>
		public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
		{
			this.saveStreamTask = new WriteAttachmentAsyncTack(stream, this);
			// Save uploads only when Id > 0, so an attachment not yet stored on the phone returns
			// null here.
			return this.Save(null, userState);
		}

		public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}
		#endregion IMobileAttachment 成员

		#region Properties

		public int Id
		{
			get
			{
				return this.Record.id;
			}
			set
			{
				this.Record.id = value;
			}
		}

		object IObjectIdKeyDataItem.Id
		{
			get
			{
				return this.Record.id;
			}
		}

		public Stream StreamToWrite
		{
			get;
			set;
		}


		public string MimeType
		{
			get { return this.Record.mimeType; }
			set { this.Record.mimeType = value; }
		}

		/// <summary>
		/// Gets the location URL/source of the file media.
		/// </summary>
		/// <value>The location URL/source of the file media.</value>
		public string Location
		{
			get { return this.Record.path; }
		}

		/// <summary>
		/// Gets or sets the name of the file of the media.
		/// </summary>
		/// <value>The name of the file of the media.</value>
		public string FileName
		{
			get { return this.Record.fileName; }
			set { this.Record.fileName = value; }
		}

		/// <summary>
		/// Gets or sets the fullpath of the file.
		/// </summary>
		/// <value>The fullpath of the file.</value>
		public string Path
		{
			get { return this.Record.path; }
			set { this.Record.path = value; }
		}

		/// <summary>
		/// Gets or sets the extension name of the file.
		/// </summary>
		/// <value>The extension name of the file.</value>
		public string Extension
		{
			get { return this.Record.extension; }
			set { this.Record.extension = value; }
		}

		/// <summary>
		/// Gets the medium where the media is stored.
		/// </summary>
		/// <value>The medium where the media is stored.</value>
		public StoreMedium StoreMedium
		{
			get { return StoreMedium.ExternalMemory; }
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <value>The attributes.</value>
		public MediaAttributes Attributes
		{
			get { return MediaAttributes.None; }
		}

		public string CacheAttaPath
		{
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the title of the attachment media
		/// </summary>
		/// <value>The title of the attachment media.</value>
		public string Title
		{
			get { return this.Record.title; }
			set { this.Record.title = value; }
		}

		/// <summary>
		/// Gets or sets the type of the media.
		/// </summary>
		/// <value>The type of the media.</value>
		public MediaType MediaType
		{
			get { return this.Record.mediaType; }
			set { this.Record.mediaType = value; }
		}

		/// <summary>
		/// Gets the size of the media.
		/// </summary>
		/// <value>The size of the media.</value>
		public long Size
		{
			get { return this.Record.fileSize; }
			internal set { this.Record.fileSize = value; }
		}

		/// <summary>
		/// Gets the added time.
		/// </summary>
		/// <value>The added time.</value>
		public DateTime AddedTime
		{
			get { return this.smsItem.Time; }
		}

		/// <summary>
		/// Gets the modified time.
		/// </summary>
		/// <value>The modified time.</value>
		public DateTime ModifiedTime
		{
			get { return this.smsItem.Time; }
		}

		#endregion Properties

		#region Class AttachmentRecord

		public class AttachmentRecord : DataRecord
		{
			public int id;
			public string path = string.Empty;
			public string fileName = string.Empty;
			public string extension;
			public string mimeType = string.Empty;
			public string title = string.Empty;
			public DateTime createTime;
			public DateTime modifiedTime;
			public long fileSize;
			public MediaType mediaType;

			public AttachmentRecord()
			{}

			public void FromNode(SmsResponse.part node)
			{
				this.id = node.id;
				this.path = node.data;
				this.mimeType = node.ct;
				this.title = node.text;

				this.mediaType = MimeTypes.MediaTypeByMimeType(node.ct);
				// The display name falls back to the content-location field when no name is given.
				this.fileName = string.IsNullOrEmpty(node.name) ? node.cl : node.name;
				this.mimeType = node.ct;

				try
				{
					// With no extension in the name, one is derived from the MIME type and
					// appended. For example, "photo" with type image/jpeg may become "photo.jpg".
					// Path errors are swallowed and leave extension unset.
					string ext = System.IO.Path.GetExtension(fileName);
					if (string.IsNullOrEmpty(ext))
					{
						ext = MimeTypes.ExtensionByMimeType(this.mimeType);
						if (!string.IsNullOrEmpty(ext))
						{
							this.fileName = this.fileName + "." + ext;
						}
					}

					if (!string.IsNullOrEmpty(ext))
					{
						this.extension = ext.TrimStart('.');
					}
				}
				catch
				{
				}
			}

			public SmsResponse.part ToNode(DataItemState itemState)
			{
				// Only an insert gives a non-SMIL part a fresh random part file name, so each
				// insert gets a different path.
				if (this.mediaType != MediaType.SmilDocument && itemState == DataItemState.Inserted)
					this.path = "/data/data/com.android.providers.telephony/app_parts/PART_" + new Random(Guid.NewGuid().GetHashCode()).Next(10000, 999999999); ;

				SmsResponse.part node = new SmsResponse.part();

				node.id = this.id;

				switch (itemState)
				{
					case DataItemState.Inserted:
					case DataItemState.Updated:
						{
							if (!string.IsNullOrEmpty(this.fileName))
							{
								// The content id is the file name without extension in angle
								// brackets. For example, "a1b2.jpg" gives "<a1b2>".
								node.cid = "<" + System.IO.Path.GetFileNameWithoutExtension(this.fileName) + ">";
								node.cl = this.fileName;
								node.name = fileName;
							}

							node.data = this.path;
							if (!string.IsNullOrEmpty(node.data))
							{
								// The file name is appended to the data path unless already
								// present, giving for example "..._PART_123456_a1b2.jpg".
								if (!node.data.Contains(fileName))
								{
									node.data += "_" + this.fileName;
								}
								this.path = node.data;
							}
							node.text = this.title;
							node.ct = this.mimeType;
						}
						break;
				}

				return node;
			}
		}
		#endregion Class AttachmentRecord

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			// Needs a phone-assigned id and a stream set by Write. The stream is rewound so a
			// stream already read is sent in full.
			if (MediaType != MediaType.SmilDocument && Id > 0 && StreamToWrite != null)
			{
				if (StreamToWrite.CanSeek)
				{
					StreamToWrite.Seek(0, SeekOrigin.Begin);
				}
				SendMMSTransferItem item = new SendMMSTransferItem(StreamToWrite, null, true, Id, (sender, args) =>
				{
					if (saveStreamTask != null)
						saveStreamTask.WriteEnd();
				}, null);
				IAsyncTask uploadTask = smsItem.Thread.Owner.Device.TransferCoord.AddSendTask(item);
				return uploadTask;
			}
			return null;
		}

		public IAsyncTask GetSaveTask(SyncItemCompletedHandler callback, object userState)
		{
			// uploadTask is not set by Save, so the list's Save collects whatever is stored here.
			return uploadTask;
		}

		private void OnUploadCompleted(object sender, SyncCompletedEventArgs e)
		{
			uploadTask = null;
		}

		#region IAttachment成员

		public void Assign(IAttachment source)
		{
			if (source != null)
			{
				this.Record.fileSize = source.Size;
				this.Record.createTime = source.AddedTime;
				this.Record.modifiedTime = source.ModifiedTime;
			}
		}

		#endregion

		internal class WriteAttachmentAsyncTack : AsyncTask
		{
			Attachment attachment;
			public WriteAttachmentAsyncTack(Stream sourceStream, Attachment att)
			{
				this.attachment = att;
				att.StreamToWrite = sourceStream;
			}

			public void WriteEnd()
			{
				// Reports 100 percent with the written stream as state, so listeners see the end
				// of the upload.
				if (this.ProgressChanged != null)
					this.ProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs(100, attachment.StreamToWrite));
			}

			public override event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

			public override bool WaitDone()
			{
				return true;
			}

			public override bool WaitDone(int millisecondsTimeout)
			{
				return true;
			}

			public override bool IsCompleted
			{
				get { return true; }
			}
		}
	}
}
