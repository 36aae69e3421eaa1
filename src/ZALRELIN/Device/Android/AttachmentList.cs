/*
 * Keeps the attachments of one SMS item. Add settles each new attachment's MIME type, media type
 * and a random file name before appending it. Find looks an attachment up by its boxed id.
 * GetSmilXML lays the attachments out as a SMIL body that refers to each one by FileName. Save
 * collects each attachment's save task into one MultiAsyncTask.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
	internal class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList
	{
		SyncState syncState;
		SmsItem smsItem;

		public AttachmentList(SmsItem smsItem)
		{
			this.smsItem = smsItem;
		}

		public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
		{
			try
			{
				if (string.IsNullOrEmpty(mimeType))
				{
					// With no MIME type given, it is guessed from the file name; if that guess is
					// empty too, the generic binary type is used.
					mimeType = MimeTypes.MimeTypeByFileName(fileName);
					if (string.IsNullOrEmpty(mimeType))
					{
						mimeType = "application/octet-stream";
					}
				}

				// The caller's mediaType is always replaced by the one derived from the MIME type.
				// The derivation happens before the rewrites below, so it reflects the type as
				// given or guessed.
				mediaType = MimeTypes.MediaTypeByMimeType(mimeType);

				//处理特殊情况
				if (mediaType == MediaType.Text)
				{
					// Every attachment classed as text is sent with the vCard MIME type, whatever
					// text type it had.
					mimeType = "text/x-vcard";
				}
				else if (mimeType.IndexOf("quicktime", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// For example, "video/quicktime" becomes "video/3gpp"; in the branch below,
					// "audio/flac" likewise becomes "audio/mp3".
					mimeType = mimeType.Replace("quicktime", "3gpp");
				}
				else if (mimeType.ToLower().Contains("flac"))
				{
					mimeType = mimeType.Replace("flac", "mp3");
				}

				if (mimeType == "application/smil")
				{
					mediaType = MediaType.SmilDocument;
					// The fixed name "smil.xml" has an extension, so the else branch below still
					// swaps it for a random name ending in ".xml".
					fileName = "smil.xml";
				}

				string extension = System.IO.Path.GetExtension(fileName);
				if (string.IsNullOrEmpty(extension))
				{
					try
					{
						extension = System.IO.Path.GetExtension(title);
					}
					catch
					{					
					}
				}

				if (string.IsNullOrEmpty(extension))
				{
					// Only when neither the file name nor the title yields an extension is one
					// looked up from the MIME type and joined with an added dot. If that lookup is
					// empty as well, fileName and extension stay as they were.
					extension = MimeTypes.ExtensionByMimeType(mimeType);
					if (!string.IsNullOrEmpty(extension))
					{
						Guid guild = Guid.NewGuid();
						fileName = guild.ToString().Replace("-", string.Empty) + "." + extension;
					}
				}
				else
				{
					// GetExtension keeps the leading dot, so "photo.jpg" becomes 32 hex digits
					// plus ".jpg" and Extension holds ".jpg".
					Guid guild = Guid.NewGuid();
					fileName = guild.ToString().Replace("-", string.Empty) + extension;
				}

				Attachment attachment = new Attachment(this.smsItem);
				attachment.MimeType = mimeType;
				attachment.Title = title;
				attachment.MediaType = mediaType;
				attachment.FileName = fileName;
				attachment.Extension = extension;

				this.Add(attachment);
				return attachment;
			}
			catch
			{
				// Any exception while building the attachment returns null and appends nothing.
				return null;
			}
		}

		public IAttachment Find(object id)
		{
			foreach (IAttachment attachment in this)
			{
				// Ids are compared as boxed values, so Find(5) matches an attachment whose id is
				// the int 5 but Find(5L) does not.
				if (object.Equals(((IObjectIdKeyDataItem)attachment).Id, id))
					return attachment;
			}
			return null;
		}

		public string GetSmilXML()
		{
			if (this.Count == 0)
			{
				return string.Empty;
			}

			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("smil");
			doc.AppendChild(root);

			XmlElement head = doc.CreateElement("head");
			XmlNode layout = root.AppendChild(head);
			XmlElement layout0 = doc.CreateElement("layout");
			XmlNode root0 = head.AppendChild(layout0);

			XmlElement body = doc.CreateElement("body");
			XmlNode bodyNode = root.AppendChild(body);

			foreach (IAttachment attachment in this)
			{
				XmlElement element = null;
				switch (attachment.MediaType)
				{
					case MediaType.Audio:
						{
							element = doc.CreateElement("audio");
							element.SetAttribute("region", "Audio");
							break;
						}
					case MediaType.Video:
						{
							element = doc.CreateElement("video");
							element.SetAttribute("region", "Video");
							break;
						}
					case MediaType.Image:
						{
							element = doc.CreateElement("img");
							element.SetAttribute("region", "Image");
							break;
						}
					case MediaType.SmilDocument:
					case MediaType.Text:
						{
							// An attachment whose MIME type is "application/smil" gets no element,
							// so the SMIL document never lists itself; other text parts become
							// text elements.
							if (!string.Equals(attachment.MimeType, "application/smil", StringComparison.OrdinalIgnoreCase))
							{
								element = doc.CreateElement("text");
								element.SetAttribute("region", "Text");
							}
							break;
						}
					default:
						{
							// Media types not handled above get a ref element with no region
							// attribute.
							element = doc.CreateElement("ref");
							break;
						}
				}

				if (element != null)
				{
					XmlElement par0 = doc.CreateElement("par");
					// Each attachment gets its own five-second par. One image "a.jpg" gives
					// <smil><head><layout /></head><body><par dur="5000ms"><img region="Image"
					// src="a.jpg" /></par></body></smil>.
					par0.SetAttribute("dur", "5000ms");
					XmlNode node0 = bodyNode.AppendChild(par0);

					element.SetAttribute("src", attachment.FileName);
					XmlNode ref1 = par0.AppendChild(element);
				}
			}

			return doc.OuterXml;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return this.Save(callback, null, userState);
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);

			foreach (Attachment attachment in this)
			{
				// The tasks run together under one MultiAsyncTask that reports to allCompleted.
				task.Add(attachment.GetSaveTask(itemCompleted, userState));
			}

			task.Start();

			return task;
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			throw new NotSupportedException();
		}

		public SmsItem SmsItem
		{
			get { return smsItem; }
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.Data; }
		}

		public SyncState SyncState
		{
			get { return this.syncState; }
			internal set { this.syncState = value; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
		}

		void IAttachmentList.Clear()
		{
			this.Clear();
		}

		bool IAttachmentList.Remove(IAttachment value)
		{
			return this.Remove(value);
		}

		void IAttachmentList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		IAttachment IAttachmentList.this[int index]
		{
			get { return this[index]; }
		}

		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}
	}
}
