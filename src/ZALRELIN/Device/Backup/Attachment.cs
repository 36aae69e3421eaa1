/*
 * Wraps one message attachment record as a file-backed media item that belongs to an SMS item, and
 * implements IAttachment by forwarding its explicit interface members to the FileMedia base. There
 * are three ways to build one: from an owner alone, from a stored record, or as a new attachment
 * built from a title, file name, MIME type and media type, which also gets a fresh path under
 * Attachments. File access goes through the device FileManager, reached through the owning item.
 * Thumbnails are decoded directly from bytes kept in the record.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using System.Drawing;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class Attachment : FileMedia<MsgAttachmentRecord>, IAttachment
    {
        private SmsItem owner;
        private string path;
        private string basicPath = "Attachments";

        #region Constructors
        public Attachment(SmsItem owner)
        {
			this.owner = owner;
        }

        /// <summary>
        /// Used for attachments read from a stored message. Leading slashes are stripped from the
        /// stored path, so "/Attachments/x/a.jpg" becomes "Attachments/x/a.jpg", the same relative
        /// form the new-attachment constructor produces.
        /// </summary>
        public Attachment(SmsItem owner,MsgAttachmentRecord record) : this(owner)
        {
            Record = record;
			if (!String.IsNullOrEmpty(this.Record.Path))
				this.Record.Path = this.Record.Path.TrimStart(new Char[] { '/' });
		}

        /// <summary>
        /// When mediaType is None, it is derived from the MIME type if one is given, otherwise from
        /// the file name. The MIME type is stored as passed.
        /// </summary>
        public Attachment(SmsItem owner, String title, String fileName, String mimeType, MediaType mediaType): base(fileName)
		{
            this.owner = owner;
            Record.Title = title;

            if (mediaType == MediaType.None)
            {
                if (!String.IsNullOrEmpty(mimeType))
                    mediaType = MimeTypes.MediaTypeByMimeType(mimeType);
                else
                    mediaType = MimeTypes.MediaTypeByFileName(fileName);
            }
            Record.MimeType = mimeType;
            Record.MediaType = mediaType;
			
			if (!String.IsNullOrEmpty(fileName))
			{
				this.Record.Path = PathUtils.Combine(basicPath, Guid.NewGuid().ToString().Replace("-", String.Empty), this.Record.FileName).Replace(System.IO.Path.DirectorySeparatorChar, '/');
			}
        }
		#endregion

		#region Properties
		/// <summary>
		/// Reached through the owning SMS item, its thread and the thread's manager, so all three
		/// must be set before this getter is used.
		/// </summary>
		public override FileManager FileManager
		{
			get { return this.owner.Thread.Owner.Device.FileManager; }
		}

		Object IObjectIdKeyDataItem.Id
		{
			get { return this.Record.Id; }
		}

		public Int64 Id
        {
			get { return Record.Id; }
			set { Record.Id = value; }
		}
		
		public String FileName
		{
			get {return Record.FileName;}
			set { Record.FileName = value;}
		}

		public String Path
		{
			get {return this.Record.Path;}
			set {this.path = value;}
		}

		#endregion

		#region IAttachment Members
		/// <summary>
		/// The stored thumbnail at the given size; null when none is stored.
		/// </summary>
		public Image GetThumbnailImage(Size resolution)
		{
			byte[] thumbnail = Record.Thumbnail;
			if (thumbnail == null || thumbnail.Length == 0)
				return null;
			// The decoded image is copied into a new Bitmap scaled to the requested size before it
			// is disposed, so the result does not depend on the stream. The caller owns the
			// returned Bitmap.
			using (Image image = Image.FromStream(new MemoryStream(thumbnail)))
				return new Bitmap(image, resolution);
		}

		/// <summary>
		/// This and the following explicit IFileMedia, IBaseMedia and IMobileItemSync members only
		/// forward to the FileMedia base.
		/// </summary>
		string IFileMedia.Extension
		{
			get { return base.Extension; }
		}

		string IFileMedia.MimeType
		{
			get { return base.MimeType; }
		}

		StoreMedium IFileMedia.StoreMedium
		{
			get { return base.StoreMedium; }
		}

		MediaAttributes IFileMedia.Attributes
		{
			get { return base.Attributes; }
		}

		System.IO.Stream IFileMedia.Open(FileStreamAccess mode, System.IO.FileOptions options)
		{
			return base.Open(mode, options);
		}

		IAsyncTask IFileMedia.Read(System.IO.Stream destStream, SyncCompletedHandler completed, object userState)
		{
			return base.Read(destStream, completed, userState);
		}

		IAsyncTask IFileMedia.Read(string destPath, SyncCompletedHandler completed, object userState)
		{
			return base.Read(destPath, completed, userState);
		}

		IAsyncTask IFileMedia.Write(System.IO.Stream stream, SyncCompletedHandler completed, object userState)
		{
			return base.Write(stream, completed, userState);
		}

		IAsyncTask IFileMedia.GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
		{
			return base.GetThumbnail(destStream, resolution, completed, userState);
		}

		IAsyncTask IFileMedia.SetThumbnail(System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
		{
			return base.SetThumbnail(sourceStream, completed, userState);
		}

		string IBaseMedia.Title
		{
			get { return base.Title; }
			set { base.Title = value; }
		}

		MediaType IBaseMedia.MediaType
		{
			get { return base.MediaType; }
		}

		long IBaseMedia.Size
		{
			get { return base.Size; }
		}

		DateTime IBaseMedia.AddedTime
		{
			get { return base.AddedTime; }
		}

		DateTime IBaseMedia.ModifiedTime
		{
			get { return base.ModifiedTime; }
		}

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
		{
			return base.Save(callback, userState);
		}

		#endregion
    }
}
