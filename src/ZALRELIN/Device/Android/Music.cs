/*
 * Represents one song on an Android device as an editable record that can be uploaded, downloaded,
 * renamed or deleted through its owning MusicManager. A Music is built either from a device
 * AudioNode during a load, or locally with id 0 and the NewCreated flag before its file exists on
 * the device. Write sends the file through the transfer coordinator and, when the transfer
 * finishes, refreshes the record from the device's media-scan reply. Save turns the item's pending
 * state into an IQ set packet (remove or update), and the response handlers commit the local
 * record once the device confirms. MusicRecord carries the field values and converts them to and
 * from the protocol nodes.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{

    /// <summary>
    /// Wraps a MusicRecord as a DataItem, so every public property reads or writes the record,
    /// while the DataItem base tracks the item state that GetSaveTask switches on.
    /// </summary>
    class Music : DataItem<Music.MusicRecord>, IAudio
    {
        /// <summary>
        /// Supplies the session, the transfer coordinator and the device file manager for every
        /// device operation on this item.
        /// </summary>
        MusicManager owner;

        /// <summary>
        /// Local-only flags: NewCreated is set for items created before upload, and Overwrite is
        /// set while a Write is in progress; both are cleared in OnAddCompleted.
        /// </summary>
        MediaAttributes attrs;

        /// <summary>
        /// Used when loading from the device, with the category objects already resolved by the
        /// manager from the node's album, artist and genre ids.
        /// </summary>
        internal Music(MusicManager owner, AudioNode node, MusicCategory album, MusicCategory artist, MusicCategory genre)
        {
            this.owner = owner;

            this.Load(node, album, artist, genre);
        }

        /// <summary>
        /// Used for a song added locally but not yet sent: the record gets the caller's id (0 from
        /// MusicList) and the given title, and no duration, size or year until the device reports
        /// them.
        /// </summary>
        internal Music(MusicManager owner, int newId, string fileName, string path, DateTime addedTime, DateTime modifiedTime)
        {
            this.owner = owner;
            this.Record = new MusicRecord(newId, fileName, path, addedTime, modifiedTime);
            attrs = MediaAttributes.NewCreated;
        }

        internal void Load(AudioNode node, MusicCategory album, MusicCategory artist, MusicCategory genre)
        {
            this.Record.FromNode(node, album, artist, genre);

        }

        /// <summary>
        /// Applies the media-scan reply returned after an upload, which only overwrites name and
        /// path when the reply carries them.
        /// </summary>
        internal void Load(MediaScanResponse.MediaNode node)
        {
            this.Record.FromNode(node);
        }


        #region IAudio interface

        /// <summary>
        /// Records the stream length as the file size before the transfer, so the stream must
        /// report its Length.
        /// </summary>
        public IAsyncTask Write(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            Record.fileSize = sourceStream.Length;
            attrs |= MediaAttributes.Overwrite;
            // OnAddCompleted is passed as the transfer callback instead of the caller's handler;
            // the caller's handler rides along in the task's Tag and is forwarded from there.
            SendMediaTransferItem sendTask = owner.TransferCoord.AddMediaFileTask(sourceStream, Path, false, OnAddCompleted, userState);
            sendTask.Tag = completed;
            return sendTask;
        }


        /// <summary>
        /// Runs when the upload task ends; the flags are cleared whatever the result, so a failed
        /// upload no longer counts as new or overwriting.
        /// </summary>
        void OnAddCompleted(object sender, SyncCompletedEventArgs e)
        {
            SendMediaTransferItem task = (SendMediaTransferItem)sender;
            attrs &= ~MediaAttributes.NewCreated;
            attrs &= ~MediaAttributes.Overwrite;
            if (e.Result == SyncResult.Sucess)
            {
                // A detached item is no longer in a list, so its record is neither refreshed nor
                // committed.
                if (ItemState != DataItemState.Detached)
                {
                    // Without a scan reply the record keeps the locally known values, such as the
                    // title and the size taken from the stream.
                    if (task.ScanResult != null && task.ScanResult.mediascanner != null)
                    {

                        this.Load(task.ScanResult.mediascanner);
                    }
                    // Commits the current values so that the upload itself does not leave the item
                    // looking modified to the next Save.
                    this.AcceptChanges();
                }
            }
            // The caller's handler gets the result on failure as well as on success, with this
            // item as the sender.
            SyncCompletedHandler handler = task.Tag as SyncCompletedHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Asks for the thumbnail by both media id and path, so it only works for an item that
        /// already has a device id.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream stream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return owner.TransferCoord.AddReceiveThumbnailTask(Record.id, resolution, Path, stream, false, ThumbnailType.audio, completed, userState);
        }



        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return this.owner.TransferCoord.AddReceiveTask(this.Path, destStream, false, completed, userState);
        }


        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return this.owner.TransferCoord.AddReceiveFileTask(this.Path, destPath, completed, userState);
        }


        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return owner.Device.FileManager.Open(Path, mode, options);
        }

        internal void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewCreated;
        }

        /// <summary>
        /// Builds the task and starts it on the manager's session; callers must accept null when
        /// the item has nothing to send.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
            {
                task.Start(owner.Session);
            }
            return task;
        }

        /// <summary>
        /// Chooses the device action from the item state. A deleted item that never reached the
        /// device (Id 0) is committed at once and reported as a successful Remove through
        /// completed. A modified item with Id 0 produces nothing. Every other state, including a
        /// freshly inserted item, yields null here.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (ItemState)
            {
                case DataItemState.Deleted:
                    if (Id != 0){
                        return GetSaveTask(MediaAction.remove, OnDeleted, completed, userState);
                    }
                    else
                    {
                        AcceptChanges();
                        if (completed != null) completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Sucess, 0, string.Empty, SyncItemAction.Remove));
                        return null;
                    }

                case DataItemState.Modified:
                    if (Id != 0)
                    {
                        return GetSaveTask(MediaAction.update, OnSaveChanged, completed, userState);
                    }
                    else
                    {
                        // Dont' support modify parameters before send file to device
                        return null;
                    }
                default:
                    return null;
            }

        }

        /// <summary>
        /// For a delete, ToNode fills only the id because its switch handles Inserted and Modified
        /// alone; for an update, the node carries the title, categories and year.
        /// </summary>
        IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler response, SyncItemCompletedHandler completed, object userState)
        {
            AudioNode node = Record.ToNode(ItemState);

            IQPacket packet = new IQPacket(IQPacketType.set, new AudioQuery(action, node));
            return new DataItemIQQueryTask(this, packet, response, completed, userState);
        }

        void OnDeleted(object sender, IQResponseEventArgs e)
        {
            if(e.State == IQResponseType.error)
            {
                string text = e.ErrorText;
                if (!string.IsNullOrEmpty(text))
                {
                    bool check = text.StartsWith("content://", StringComparison.InvariantCultureIgnoreCase)
                        && text.EndsWith(" not found");
                    if (check)
                    {
                        e.State = IQResponseType.response;
                        AcceptChanges();
                    }
                }
            }
        }

        /// <summary>
        /// After a successful update, keeps the path in step with the new title: the path is
        /// rebuilt from its directory, the current Title and the old extension. For example, a path
        /// ending in "a.mp3" with Title "b" becomes the same directory plus "b.mp3".
        /// </summary>
        void OnSaveChanged(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                string ext = System.IO.Path.GetExtension(Record.path);
                string newPath = AndroidUtils.PathCombile(AndroidUtils.GetDirectoryName(Record.path), Record.name + ext);
                if (newPath != Record.path)
                {
                    // The path change is made inside an edit and then committed, so it does not
                    // show up as a pending change that the next Save would send back.
                    BeginEdit();
                    Record.path = newPath;
                    EndEdit();
                    AcceptChanges();
                }
            }
        }
        /// <summary>
        /// Only marks the item deleted through the DataItem base; the device removal is sent by a
        /// later Save, which goes through the Deleted branch of GetSaveTask.
        /// </summary>
        public void Erase()
        {
            base.Delete();
        }

        /// <summary>
        /// Exposes the record id boxed as an object for id-keyed lookups.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// 媒体ID
        /// </summary>
        public int Id
        {
            get { return Record.id; }
        }


        /// <summary>
        /// 获取或设置歌曲名称
        /// </summary>
        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        /// <summary>
        /// 获取名文件名（不带路径）
        /// </summary>
        public string FileName{
            get { return Record.filename; }

        }

        /// <summary>
        /// 用得的扩展名
        /// </summary>
        public string Extension
        {
            get { return Record.extension; }
        }

        /// <summary>
        /// 获取媒体文件的全路径（含文件名）
        /// </summary>
        public string Path
        {
            get { return Record.path; }
        }

        /// <summary>
        /// 获取媒体文件播放时长，单位：秒。
        /// </summary>
        public double Duration
        {
            // Seconds, derived from the device's millisecond value when the record is loaded.
            get { return Record.duration; }
        }

        /// <summary>
        /// 文件大小，单位：字节。
        /// </summary>
        public long Size
        {
            get { return Record.fileSize; }
        }
        /// <summary>
        /// 获取媒体文件MIMT TPYE.
        /// </summary>
        public string MimeType
        {
            get { return Record.mimeType; }
        }

        /// <summary>
        /// 存储载体
        /// </summary>
        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium;}
        }

        /// <summary>
        /// 媒体文件的添加时间（UTC时间）
        /// </summary>
        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        /// <summary>
        /// 媒体文件的最后修改时间（UTC时间）
        /// </summary>
        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }
        /// <summary>
        /// 获取或设置艺术家。
        /// </summary>
        public string Artist
        {
            get { return Record.artist; }
            set { Record.artist = value; }
        }

        /// <summary>
        /// 获取或设置专辑名。
        /// </summary>
        public string Album
        {
            get { return Record.album; }
            set { Record.album = value; }
        }

        /// <summary>
        /// 获取或设置流派。
        /// </summary>
        public string Genre
        {
            get { return Record.genre; }
            set { Record.genre = value; }
        }


        /// <summary>
        /// 获取或设置年份。Android中年份设为0或-1表示未知。
        /// </summary>
        public int Year
        {
            get { return Record.year; }
            set { Record.year = value; }
        }

        /// <summary>
        /// 文件类型
        /// </summary>
        public MediaType MediaType
        {
            get { return Record.type; }
        }

        /// <summary>
        /// Combination of the local NewCreated and Overwrite flags described on the field.
        /// </summary>
        public MediaAttributes Attributes
        {
            get { return attrs; }
        }
        #endregion

        public MediaCategoryType Category
        {
            get
            {
                return Record.cateType;
            }
        }
        /// <summary>
        /// 记录
        /// </summary>
        public class MusicRecord : DataRecord
        {
            /// <summary>
            /// 媒体文件 ID。
            /// </summary>
            public int id;

            /// <summary>
            /// 歌曲名。
            /// </summary>
            public string name;

            /// <summary>
            /// 文件名。
            /// </summary>
            public string filename;

            /// <summary>
            /// 扩展名。
            /// </summary>
            public string extension;
            /// <summary>
            /// 文件路径。
            /// </summary>
            public string path;
            /// <summary>
            /// 歌曲时长。
            /// </summary>
            public double duration;
            /// <summary>
            /// 文件大小。
            /// </summary>
            public long fileSize;
            /// <summary>
            /// 文件类型。
            /// </summary>
            public string mimeType;
            /// <summary>
            /// 文件添加时间。
            /// </summary>
            public DateTime addedTime;
            /// <summary>
            /// 文件最后修改时间。
            /// </summary>
            public DateTime modifiedTime;
            /// <summary>
            /// 专辑信息。
            /// </summary>
            public string album;
            /// <summary>
            /// 艺术家信息。
            /// </summary>
            public string artist;
            /// <summary>
            /// 流派信息。
            /// </summary>
            public string genre;
            /// <summary>
            /// 年份信息。
            /// </summary>
            public int year;

            /// <summary>
            /// Defaults to internal storage and the Music type and category; neither FromNode
            /// overload changes these three fields.
            /// </summary>
            public StoreMedium storeMedium = StoreMedium.Internal;

            public MediaType type = MediaType.Music;

            public MediaCategoryType cateType = MediaCategoryType.Music;

            public MusicRecord()
            {

            }

            

            /// <summary>
            /// Derives filename and extension from the path, not from fileName, which becomes the
            /// title; for example, path "x/song.mp3" gives filename "song.mp3" and extension "mp3"
            /// without the dot.
            /// </summary>
            public MusicRecord( int newId, string fileName, string path, DateTime addedTime, DateTime modifiedTime)
            {
                this.id = newId;
                this.name = fileName;
                this.path = path;
                this.filename = System.IO.Path.GetFileName(path);
                this.extension = System.IO.Path.GetExtension(path).TrimStart('.');
                this.addedTime = addedTime;
                this.modifiedTime = modifiedTime;
            }

            /// <summary>
            /// Fills every field from a device node. An empty node name falls back to the file name
            /// without extension, so a path ending "track.mp3" gives the title "track". A duration
            /// of 215000 ms becomes 215.0 seconds. The file size uses filesize when it is zero or
            /// more, and otherwise node.size. A null category gives an empty string, but a category
            /// built from "&lt;unknown&gt;" has a null Title, so the field can still end up null.
            /// </summary>
            internal void FromNode(AudioNode node, MusicCategory album, MusicCategory artist, MusicCategory genre)
            {
                id = node.id;
                name = node.name;
                path = node.path;
                filename = System.IO.Path.GetFileName(node.path);
                if (string.IsNullOrEmpty(node.name))
                {
                    name = System.IO.Path.GetFileNameWithoutExtension(node.path);
                }
                extension = System.IO.Path.GetExtension(this.path).TrimStart('.');
                this.duration = node.duration / 1000.0;
                this.fileSize = (node.filesize != -1 && node.filesize >= 0) ? node.filesize : node.size;
                addedTime = AndroidUtils.AutoUTCToDateTime(node.addtime);
                modifiedTime = AndroidUtils.AutoUTCToDateTime(node.lastmodified);
                this.album = album == null ? string.Empty : album.Title;
                this.artist = artist == null ? string.Empty : artist.Title;
                this.genre = genre == null ? string.Empty : genre.Title;
                this.year = node.year;
                this.mimeType = node.mimetype;
            }

            /// <summary>
            /// Merges a media-scan reply: the name and path are kept when the reply leaves them
            /// empty, and a category named "&lt;unknown&gt;" or missing becomes an empty string.
            /// The MIME type is read from the node's mediatype field.
            /// </summary>
            internal void FromNode(MediaScanResponse.MediaNode node)
            {
                id = node.id;
                if (!string.IsNullOrEmpty(node.name))
                {
                    name = node.name;
                }
                if (!string.IsNullOrEmpty(node.path))
                {
                    path = node.path;
                    extension = System.IO.Path.GetExtension(path).TrimStart('.');
                }
                this.duration = node.duration / 1000.0;
                this.fileSize = (node.filesize != -1 && node.filesize >= 0) ? node.filesize : node.size;
                addedTime = AndroidUtils.AutoUTCToDateTime(node.addtime);
                modifiedTime = AndroidUtils.AutoUTCToDateTime(node.lastmodified);
                this.album = (node.album != null && node.album.name != MusicCategory.UnknownCategory) ? node.album.name : string.Empty;
                this.artist = (node.artist != null && node.artist.name != MusicCategory.UnknownCategory) ? node.artist.name : string.Empty;
                this.genre = (node.genre != null && node.genre.name != MusicCategory.UnknownCategory) ? node.genre.name : string.Empty;
                this.year = node.year;
                this.mimeType = node.mediatype;
            }


            /// <summary>
            /// Builds the outgoing node; the id is always set, and other fields only for Inserted
            /// and Modified states.
            /// </summary>
            public AudioNode ToNode(DataItemState state)
            {
                AudioNode node = new AudioNode();

                node.id = this.id;

                switch (state)
                {
                    case Device.DataItemState.Inserted:
                        node.name = this.name;
                        node.path = this.path;
                        // The cast applies before the multiplication, so a duration of 215.6
                        // seconds is sent as 215000 ms.
                        node.duration = (long)this.duration * 1000;
                        node.size = fileSize;
                        node.filesize = fileSize;
                        node.addtime = AndroidUtils.DateTimeToUTC(this.addedTime);
                        node.lastmodified = AndroidUtils.DateTimeToUTC(this.modifiedTime);
                        node.mimetype = mimeType;
                        // Falls through so that an inserted node also carries the title,
                        // categories and year.
                        goto case DataItemState.Modified;
                    case Device.DataItemState.Modified:
                        node.name = this.name;
                        // A null category field is left out of the node, while an empty string is
                        // still sent as a category with an empty name.
                        if (album != null)
                        {
                            node.album = new MediaCategoryNode();
                            node.album.name = this.album;
                        }

                        if (artist != null)
                        {
                            node.artist = new MediaCategoryNode();
                            node.artist.name = this.artist;
                        }

                        if (genre != null)
                        {
                            node.genre = new MediaCategoryNode();
                            node.genre.name = this.genre;
                        }
                        node.year = this.year;
                        break;
                }


                return node;
            }
            
        }

    }
}
