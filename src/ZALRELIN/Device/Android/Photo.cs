/*
 * Holds one picture on the phone, with its data kept in a PhotoRecord through the DataItem base. A
 * picture is built either from an ImageNode the phone returned or from local values for a new
 * upload. Write uploads the file through the owner's transfer coordinator; OnAddCompleted then
 * clears the flags, copies in the phone's scan result, accepts changes and calls the caller's
 * callback. GetSaveTask turns a Deleted or Changed state into a set request whose body comes from
 * PhotoRecord.ToNode; OnDeleted and OnSaveChanged then adjust the result or the stored path. Reads
 * and thumbnails go to the owner's TransferCoord by path.
 */
using System;


using System.IO;
using System.Drawing;

using Protocols = ZALRELIN.Device.Android.Protocols;
using AP = ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// One picture on the phone. The phone's media id is 0 until an upload has been scanned.
    /// </summary>
    internal class Photo : DataItem<Photo.PhotoRecord>,
        IPhoto, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Copies every field from the phone's node. No attribute flag is set, so IsNewAdded is
        /// false and the picture counts as already on the phone.
        /// </summary>
        public Photo(PhotoFolder folder, AP.ImageNode node)
        {
            this.folder = folder;
            Record.FromNode(node);
        }

        /// <summary>
        /// The record constructor derives the file name and extension from the path.
        /// </summary>
        public Photo(PhotoFolder folder, int id, string name, string path, MediaType mediaType, DateTime addedTime, DateTime modifiedTime)
        {
            // A picture built from values is treated as new until its upload finishes or a load
            // confirms it.
            attrs = MediaAttributes.NewAdded;

            this.folder = folder;

            Record = new PhotoRecord(id, name, path, mediaType, addedTime, modifiedTime);
        }

        /// <summary>
        /// The id is always taken from the scan result, but the name and path are replaced only
        /// when the scan gives a non-empty value. FileName is not refreshed here. For example, a
        /// scanned path "a/b.PNG" sets the extension to "PNG".
        /// </summary>
        public void Load(Protocols.Packets.MediaScanResponse.MediaNode node)
        {
            Record.id = node.id;

            if (!String.IsNullOrEmpty(node.name))
                Record.name = node.name;

            if (!String.IsNullOrEmpty(node.path))
            {
                Record.path = node.path;
                // The extension is kept without a leading dot.
                Record.extension = System.IO.Path.GetExtension(node.path).TrimStart('.');
            }

            Record.filesize = node.size;
            Record.addedTime = AndroidUtils.UTCToDateTime(node.addtime);
            Record.modifiedTime = AndroidUtils.UTCToDateTime(node.lastmodified);
        }

        /// <summary>
        /// Returns null without starting anything when GetSaveTask has nothing to send. A returned
        /// task runs on the owner's session.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(folder.Owner.Session);
            return task;
        }

        /// <summary>
        /// Only Deleted and Changed states can produce a task. A Changed picture whose id is still
        /// 0 gets no task and no callback.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = null;
            switch (ItemState)
            {
                case DataItemState.Deleted:
                    // A picture with no phone id is only removed locally and reported as a success
                    // without a request.
                    if (Id != 0)
                    {
                        task = GetSaveTask(AP.MediaAction.remove,
                            new AP.IQResponseEventHandler(OnDeleted), completed, userState);
                    }
                    else
                    {
                        AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(
                                userState, this, SyncResult.Success, 0, String.Empty, SyncItemAction.Removed));
                    }
                    break;
                // Added pictures go to the phone through Write, not through a save request, so
                // they produce no task here.
                case DataItemState.Changed:
                    if (Id != 0)
                    {
                        task = GetSaveTask(AP.MediaAction.update,
                            new AP.IQResponseEventHandler(OnSaveChanged), completed, userState);
                    }
                    break;

            }
            return task;
        }

        /// <summary>
        /// Every request uses the set type. The body comes from ToNode, so a Deleted picture sends
        /// only its id and a Changed one sends its id and name.
        /// </summary>
        IQQueryTask GetSaveTask(AP.MediaAction action,
            AP.IQResponseEventHandler response, SyncItemCompletedHandler completed, object userState)
        {
            AP.IQPacket packet = new AP.IQPacket(AP.IQPacketType.set,
                new AP.ImageQuery(action, Record.ToNode(ItemState)));
            return new DataItemIQQueryTask(this, packet, response, completed, userState);
        }

        /// <summary>
        /// Only error replies are examined; any other error text passes through unchanged.
        /// </summary>
        private void OnDeleted(object sender, AP.IQResponseEventArgs e)
        {
            if (e.State == AP.IQResponseType.error)
            {
                string errText = e.ErrorText;  // content://media/external/images/media/1005
                if (!string.IsNullOrEmpty(errText))
                {
                    // The phone answers "not found" when the picture is already gone; that is
                    // turned into a success so the deletion is settled and not retried.
                    bool isNotFoundError = errText.StartsWith("content://", StringComparison.InvariantCultureIgnoreCase)
                        && errText.EndsWith(" not found");
                    if (isNotFoundError)
                    {
                        e.State = AP.IQResponseType.response;
                        this.AcceptChanges();
                    }
                }
            }
        }

        private void OnSaveChanged(object sender, AP.IQResponseEventArgs e)
        {
            if (e.State == AP.IQResponseType.response)
            {
                // After a rename, the path keeps its directory and old extension but takes the new
                // name, so "a/x.jpg" renamed to "y" becomes "a/y.jpg".
                string extension = System.IO.Path.GetExtension(Record.path);

                string newPath = AndroidUtils.PathCombile(AndroidUtils.GetDirectoryName(Record.path),
                    Record.name + extension);
                // When the name was not changed, the rebuilt path equals the old one and nothing
                // is edited.
                if (newPath != Record.path)
                {
                    // The edit is wrapped and then accepted so that changing the path does not
                    // queue another update.
                    this.BeginEdit();
                    Record.path = newPath;
                    this.EndEdit();
                    this.AcceptChanges();
                }
            }
        }

        public IAsyncTask Write(Stream fileStream, SyncCompletedHandler completed, object userState)
        {
            // Reading Length requires a stream that can seek.
            Record.filesize = fileStream.Length;
            attrs |= MediaAttributes.Uploading;

            // The upload targets the picture's own Path. Its completion goes to OnAddCompleted
            // rather than straight to the caller.
            Protocols.SendMediaTransferItem item = folder.Owner.TransferCoord.AddMediaFileTask(
                fileStream, Path, false, new SyncCompletedHandler(OnAddCompleted), userState);
            // The caller's callback travels on the transfer item and is invoked from
            // OnAddCompleted.
            item.Tag = completed;
            return item;
        }

        void OnAddCompleted(object sender, SyncCompletedEventArgs e)
        {
            Protocols.SendMediaTransferItem item = sender as Protocols.SendMediaTransferItem;
            // Both flags are cleared whatever the result, so a failed upload is no longer shown as
            // uploading or new.
            attrs &= ~MediaAttributes.NewAdded;
            attrs &= ~MediaAttributes.Uploading;
            if (e.Result == SyncResult.Success)
            {
                // A picture that is already Unchanged is neither reloaded nor accepted again.
                if (ItemState != DataItemState.Unchanged)
                {
                    #region 更新媒体信息
                    // The phone's scan result, when there is one, fills in the id, size and times
                    // before the picture is marked unchanged.
                    if (item.ScanResult != null && item.ScanResult.mediascanner != null)
                        Load(item.ScanResult.mediascanner); 
                    #endregion

                    this.AcceptChanges();
                    
                }
            }
            // The caller is told of every outcome, failures included.
            SyncCompletedHandler completed = item.Tag as SyncCompletedHandler;
            if (completed != null)
                completed(this, e);
        }

        /// <summary>
        /// Asks the transfer coordinator for an image thumbnail, found by both id and path, at the
        /// given resolution, and writes it into the caller's stream.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream stream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return Folder.Owner.TransferCoord.AddReceiveThumbnailTask(
                this.Id, resolution, Path, stream, false, Protocols.Packets.ThumbnailType.image, completed, userState);
        }

        /// <summary>
        /// Setting a thumbnail always throws, so callers must not offer it for pictures on this
        /// phone.
        /// </summary>
        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies the file at Path into the given stream through a receive task.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return Folder.Owner.TransferCoord.AddReceiveTask(Path, destStream, false, completed, userState);
        }

        /// <summary>
        /// Copies the file at Path straight to a local file path.
        /// </summary>
        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return Folder.Owner.TransferCoord.AddReceiveFileTask(Path, destPath, completed, userState);
        }

        /// <summary>
        /// Opens the phone file at Path through the device's file manager, not the transfer
        /// coordinator.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return folder.Owner.Device.FileManager.Open(Path, mode, options);
        }

        /// <summary>
        /// Only calls Delete and sends no request here. A deletion reaches the phone through
        /// GetSaveTask's Deleted case.
        /// </summary>
        public void Erase()
        {
            this.Delete();
        }

        /// <summary>
        /// Clears only the NewAdded flag and leaves Uploading and any other flag as they are.
        /// </summary>
        internal void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdded;
        }

        #region IBaseMedia Members

        public PhotoFolder Folder
        {
            get { return folder; }
        }
        /// <summary>
        /// Gives the same record id as Id, boxed as an object for keyed lookups.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        public int Id
        {
            get { return Record.id; }
        }
        /// <summary>
        /// Uploading is inferred from the phone having no id yet, not from the Uploading flag.
        /// </summary>
        public bool IsUploading
        {
            get { return (Record.id == 0); }
        }

        /// <summary>
        /// The title is the record name, the only field a Changed save sends to the phone.
        /// </summary>
        public string Title
        {
            get
            {
                return Record.name;
            }
            set
            {
                Record.name = value;
            }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        /// <summary>
        /// Set only by the two record builders. Neither Load nor a rename in OnSaveChanged updates
        /// it, so it can fall behind Path.
        /// </summary>
        public string FileName
        {
            get { return Record.filename; }
        }

        public string Path
        {
            get { return Record.path; }
        }

        public long Size
        {
            get { return Record.filesize; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public PhotoOrientation Orientation
        {
            get { return Record.orientation; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return Record.type; }
        }

        public string MimeType
        {
             get { return Record.mimetype; }
        }

        // 如果同步计划添加，返回 true
        public bool IsNewAdded
        {
            get { return ((attrs & MediaAttributes.NewAdded) == MediaAttributes.NewAdded); }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        // 图片影像文件类型
        public MediaCategoryType Category
        {
            // Always Photo, whatever the media type.
            get { return MediaCategoryType.Photo; }
        }

        /// <summary>
        /// Latitude and longitude are stored only locally, because ToNode never copies them into a
        /// request.
        /// </summary>
        public double Latitude
        {
            get { return Record.latitude; }
            set { Record.latitude = value; }
        }

        public double Longitude
        {
            get
            {
                return Record.longitude;
            }
            set
            {
                Record.longitude = value;
            }
        }

        public Size Resolution
        {
            get { return Record.resolution; }
        }
        #endregion

        /// <summary>
        /// The owning folder, whose Owner supplies the session, the transfer coordinator and the
        /// device.
        /// </summary>
        PhotoFolder folder;
        /// <summary>
        /// Holds the NewAdded and Uploading flags set and cleared by this class.
        /// </summary>
        MediaAttributes attrs;

        /// <summary>
        /// Plain fields that are copied to and from the phone's ImageNode.
        /// </summary>
        public class PhotoRecord :
            DataRecord
        {
            public int id;
            public string name;
            public string extension;
            public string filename;
            public string path;

            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public PhotoOrientation orientation;

            public string mimetype;

            public double longitude;
            public double latitude;
            public Size resolution;

            /// <summary>
            /// Nothing here changes this default, so every picture reports the device as its store.
            /// </summary>
            public StoreMedium storeMedium = StoreMedium.Device;
            /// <summary>
            /// A picture is JPEG unless told otherwise.
            /// </summary>
            public MediaType type = MediaType.JpgMedia;

            public PhotoRecord() { }

            /// <summary>
            /// For example, the path "DCIM/a.jpg" gives the filename "a.jpg" and the extension
            /// "jpg". Size, orientation and MIME type keep their defaults.
            /// </summary>
            public PhotoRecord(int id, string name, string path, MediaType mediaType, DateTime addedTime, DateTime modifiedTime)
            {
                this.id = id;
                this.name = name;
                this.path = path;
                this.type = mediaType;

                this.filename = System.IO.Path.GetFileName(path);
                this.extension = System.IO.Path.GetExtension(path).TrimStart('.');

                this.addedTime = addedTime;
                this.modifiedTime = modifiedTime;
            }

            public void FromNode(AP.ImageNode node)
            {
                this.id = node.id;
                this.name = node.name;
                this.path = node.path;
                this.filename = System.IO.Path.GetFileName(node.path);
                this.extension = System.IO.Path.GetExtension(node.path).TrimStart('.');
                // The filesize field is used when it is valid (-1 means unset), otherwise size.
                if (node.filesize != -1 && node.filesize >= 0)
                    this.filesize = node.filesize;
                else
                    this.filesize = node.size;
                // The phone's orientation number is cast directly, so both enums must use the same
                // values.
                this.orientation = (PhotoOrientation)node.orientation;
                this.addedTime = AndroidUtils.AutoUTCToDateTime(node.addtime);
                this.modifiedTime = AndroidUtils.AutoUTCToDateTime(node.lastmodified);
                this.mimetype = node.mimetype;
            }

            /// <summary>
            /// The id is always sent. Added sends every mapped field and Changed sends only the
            /// name. Any other state, Deleted included, sends the id alone.
            /// </summary>
            public AP.ImageNode ToNode(DataItemState state)
            {
                AP.ImageNode node = new AP.ImageNode();
                node.id = this.id;
                switch (state)
                {
                    case DataItemState.Added:
                        node.path = this.path;
                        node.size = this.filesize;
                        node.orientation = (AP.ImageOrientation)this.orientation;
                        node.addtime = AndroidUtils.DateTimeToUTC(this.addedTime);
                        node.lastmodified = AndroidUtils.DateTimeToUTC(this.modifiedTime);
                        node.mimetype = this.mimetype;
                        node.filesize = this.filesize;
                        node.name = this.name;
                        break;
                    case DataItemState.Changed:
                        node.name = this.name;
                        break;
                }

                return node;
            }
        }
    }
}
