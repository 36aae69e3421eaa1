/*
 * Models the photo and video library and the text messages of a BlackBerry 10 device as in-memory
 * data items that the shared sync interfaces can browse. Every item wraps a record object:
 * FolderRecord, PhotoRecord, ThreadRecord, SmsRecord or BB10SmsAttachRecord. Its properties read
 * and write that record directly. Items are built either fresh, with a new id and Guid, or from an
 * existing record; thread and message constructors turn nested record collections into child items
 * and then mark the child list's sync state Complete. Adding, removing or clearing photos marks
 * the parent folder modified, committing a photo bumps the owner's folder-list version, and
 * loading threads starts an SmsLoadTask.
 */
#region Using directives

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using ICSharpCode.SharpZipLib.Zip;
using Mono.Data.Sqlite;
using ZALRELIN.Common;

#endregion


namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Photo or video folder backed by a FolderRecord; its MediaAttributes flags are kept in a
    /// separate field, not in the record, and its photos live in a PhotoList created by each
    /// constructor.
    /// </summary>
    internal class PhotoFolder :
        DataItem<PhotoFolder.FolderRecord>
        , IPhotoFolder
        , IObjectIdKeyDataItem
        , IMobileItemSync
    {
        #region Internal Class FolderRecord
        
        public class FolderRecord : DataRecord
        {
            public int id;
            public Guid uid;
            /// <summary>
            /// Read by GetThumbnail, which looks this Guid up among the folder's photos to pick the
            /// cover image.
            /// </summary>
            public Guid keyPhotoId;
            public string title;
            public MediaFolderCategory category;
            public bool isVirtual;
            
            public FolderRecord()
            {
            }
            
            public FolderRecord(int id, Guid uid, string title, MediaFolderCategory category, bool isVirtual)
            {
                this.id = id;
                this.uid = uid;
                this.title = title;
                this.category = category;
                this.isVirtual = isVirtual;
            }
        }
        #endregion

        /// <summary>
        /// Builds a folder that has not yet been stored: the record gets a freshly generated Guid
        /// rather than the uid parameter, is never virtual, and the folder starts with
        /// PersistAttrs.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, int id, Guid uid, string title, MediaFolderCategory category)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            this.attrs = MediaAttributes.PersistAttrs;
            // Hooking the list's change event lets photo additions and removals mark this folder
            // modified; it must follow the creation of photos.
            photos.ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            Record = new FolderRecord(id, Guid.NewGuid(), title, category, false);
        }

        /// <summary>
        /// Builds a folder from a loaded record; its attributes come from the category alone:
        /// ScreenshotsFolder gives Virtual, RootFolder gives Hidden plus Population, and any other
        /// category gives none.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, FolderRecord albumInfo)
            : base(albumInfo)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            photos.ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            attrs = 0;
            switch (albumInfo.category)
            {
                case MediaFolderCategory.ScreenshotsFolder:
                    attrs |= MediaAttributes.Virtual;
                    break;
                case MediaFolderCategory.RootFolder:
                    attrs |= MediaAttributes.Hidden | MediaAttributes.Population;
                    break;
            }
        }

        /// <summary>
        /// Only add, remove and clear actions count, and SetModified is called only from the
        /// Unchanged state, so a folder already in another pending state keeps that state.
        /// </summary>
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.AddingItem:
                case DataItemAction.RemovingItem:
                case DataItemAction.ClearingItems:
                    if (ItemState == DataItemState.Unchanged)
                    {
                        SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// Overwrites only the integer id; the Guid that Id, UID and the keyed-item interface
        /// return stays as it was.
        /// </summary>
        internal void Assign(int id)
        {
            Record.id = id;
        }

        private PhotoManager owner;
        public PhotoManager Owner
        {
            get { return owner; }
        }

        private PhotoList photos;

        private MediaAttributes attrs;

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        /// <summary>
        /// Cover choice: the photo whose UID matches KeyPhotoId; otherwise the first photo, unless
        /// this is the root folder or it is empty. A root folder with three photos and no match
        /// therefore yields a DummyAsyncTask built with false, so the caller still receives a task
        /// together with its completion handler and state.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            IPhoto keyPhoto = Items.Find(KeyPhotoId);

            if (keyPhoto == null && Category != MediaFolderCategory.RootFolder && Items.Count > 0)
            {
                keyPhoto = photos[0];
            }

            if (keyPhoto != null)
            {
                return keyPhoto.GetThumbnail(destStream, resolution, completed, userState);
            }

            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// Clears only the Added flag; the photo's version of this method also clears Modified.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.Added;
        }

        #region IPhotoFolder Members

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        public bool IsVirtual
        {
            get { return Record.isVirtual; }
        }

        public PhotoList Items
        {
            get { return photos; }
        }

        IPhotoList IPhotoFolder.Items
        {
            get { return photos; }
        }

        /// <summary>
        /// The keyed-item id is the record's Guid, boxed, and is the same value as Id and UID.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.uid; }
        }

        public int IntId
        {
            get { return Record.id; }
        }

        public Guid Id
        {
            get { return UID; }
        }

        public Guid UID
        {
            get { return Record.uid; }
        }

        /// <summary>
        /// Writes the record only when the value differs; it does not call SetModified.
        /// </summary>
        public string Title
        {
            get { return Record.title; }
            set
            {
                if (Title != value)
                {
                    Record.title = value;
                }
            }
        }

        /// <summary>
        /// A folder has no file-system path of its own, so its title serves as the path.
        /// </summary>
        public string Path
        {
            get { return Title; }
        }

        public Guid KeyPhotoId
        {
            get { return Record.keyPhotoId; }
        }

        #endregion
    }


    /// <summary>
    /// Photo collection of one folder; the back-reference reaches the owning PhotoManager so
    /// commits can bump its folder-list version.
    /// </summary>
    internal class PhotoList :
        DataItemList<Photo, IPhoto>
        , IPhotoList
    {
        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The base handling runs first, and then the owner's Folders version is incremented, so
        /// committing any photo also shows up as a change to the folder list.
        /// </summary>
        protected override void OnItemCommited(DataItemCommitEventArgs e)
        {
            base.OnItemCommited(e);
            folder.Owner.Folders.IncVersion();
        }

        private PhotoFolder folder;

        #region IPhotoList Members

        /// <summary>
        /// Unboxes the key as a Guid; a key of any other type throws InvalidCastException and a
        /// null key throws NullReferenceException.
        /// </summary>
        IPhoto IPhotoList.Find(object id)
        {
            return Find((Guid)id);
        }

        /// <summary>
        /// Linear scan that returns the first photo with a matching UID, or null when none matches.
        /// </summary>
        public Photo Find(Guid id)
        {
            foreach (Photo photo in this)
            {
                if (photo.UID == id)
                {
                    return photo;
                }
            }

            return null;
        }

        /// <summary>
        /// The one-argument form records the item as MediaType.Video and uses the current local
        /// time as both its creation and modification time.
        /// </summary>
        public IPhoto Add(string destFileName)
        {
            DateTime now = DateTime.Now;
            return Add(destFileName, MediaType.Video, now, now);
        }

        /// <summary>
        /// The Photo constructor draws a new integer id from the owner and a new Guid before the
        /// item is appended through the base list.
        /// </summary>
        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            Photo item = new Photo(folder, destFileName, mediaType, createTime, modifiedTime);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// These explicit IPhotoList members forward to the base list so that callers holding the
        /// interface type work with IPhoto values.
        /// </summary>
        void IPhotoList.Clear()
        {
            base.Clear();
        }

        bool IPhotoList.Remove(IPhoto value)
        {
            return base.Remove(value);
        }

        void IPhotoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPhoto IPhotoList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }

    /// <summary>
    /// Photo or video file held in a folder, backed by a PhotoRecord; its MediaAttributes flags are
    /// kept beside the record.
    /// </summary>
    internal class Photo : DataItem<Photo.PhotoRecord>
        , IPhoto
        , IVideo
    {
        #region Internal Class PhotoRecord

        /// <summary>
        /// Field defaults: stored on the Device medium, typed as Video, empty MIME type, thumbnail
        /// index -1; both coordinates start at PositiveInfinity rather than 0.
        /// </summary>
        public class PhotoRecord : DataRecord
        {
            public int id;
            public Guid uid;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public double longitude;
            public double latitude;
            public double duration;
            public Size resolution;
            public PhotoOrientation orientation;
            public StoreMedium storeMedium = StoreMedium.Device;
            public MediaType mediaType = MediaType.Video;
            public string mimetype = String.Empty;
            public int thumbnailindex = -1;

            public PhotoRecord()
            {
                longitude = double.PositiveInfinity;
                latitude = double.PositiveInfinity;
            }

            /// <summary>
            /// Fills a new record from a file path. After invalid file-name characters become '_',
            /// the name fields are split from the path; for "IMG_1.jpg" the title is "IMG_1", the
            /// file name is "IMG_1.jpg" and the extension is "jpg". The stored path is set to
            /// empty, and if the cleaned path is null or empty the name fields are left untouched.
            /// </summary>
            public void Create(int id, Guid uid, string path, MediaType mediaType, System.DateTime createTime, System.DateTime modifiedTime)
            {
                path = PathUtils.ReplaceFileNameInvalidChars(path, '_');
                if (!String.IsNullOrEmpty(path))
                {
                    this.title = System.IO.Path.GetFileNameWithoutExtension(path);
                    this.filename = System.IO.Path.GetFileName(path);
                    this.extension = System.IO.Path.GetExtension(path).TrimStart('.');
                    this.path = String.Empty;
                }

                this.id = id;
                this.uid = uid;
                this.mediaType = mediaType;
                this.addedTime = createTime;
                this.modifiedTime = modifiedTime;
                this.longitude = double.PositiveInfinity;
                this.latitude = double.PositiveInfinity;
            }
        }
        #endregion

        /// <summary>
        /// Creates a photo not yet on the device: marked Added, with an id taken from the owner's
        /// CreateNewPhotoId, so folder and folder.Owner must be non-null.
        /// </summary>
        public Photo(PhotoFolder folder, string path, MediaType mediaType, System.DateTime createTime, System.DateTime modifiedTime)
        {
            this.folder = folder;
            this.attrs = MediaAttributes.Added;

            int id = folder.Owner.CreateNewPhotoId();
            Guid uid = Guid.NewGuid();
            Record.Create(id, uid, path, mediaType, createTime, modifiedTime);
        }

        /// <summary>
        /// Wraps a stored record and then repairs a negative file size from the file on disk.
        /// </summary>
        public Photo(PhotoFolder folder, PhotoRecord photoInfo)
            : base(photoInfo)
        {
            this.folder = folder;
            FixVeryLargeFileSize();
        }

        /// <summary>
        /// Assign runs before the folder is set and does not touch the Guid, so the uid keeps the
        /// record's default and the attributes start empty.
        /// </summary>
        public Photo(PhotoManager.PhotoInfo photoInfo, PhotoFolder folder)
        {
            Assign(photoInfo);
            this.folder = folder;
        }

        /// <summary>
        /// Copies device listing data into the record. The extension has its dot trimmed, and a
        /// null path yields an empty extension through the ?? fallback, so "pic.JPG" gives "JPG".
        /// The path is overwritten only when non-empty. The media type ends up as photoInfo.Type
        /// for every value, and the MIME type is looked up from the extension.
        /// </summary>
        internal void Assign(PhotoManager.PhotoInfo photoInfo)
        {
            Record.id = photoInfo.Id;
            Record.addedTime = photoInfo.CreateTime;
            Record.extension = (System.IO.Path.GetExtension(photoInfo.Path) ?? String.Empty).TrimStart('.');
            Record.title = photoInfo.Title;
            Record.filename = System.IO.Path.GetFileName(photoInfo.Path);
            Record.storeMedium = StoreMedium.Device;
            switch (photoInfo.Type)
            {
                case MediaType.Photo:
                    Record.mediaType = MediaType.Photo;
                    break;

                case MediaType.Video:
                    Record.mediaType = MediaType.Video;
                    break;
            }
            if (!String.IsNullOrEmpty(photoInfo.Path))
            {
                Record.path = photoInfo.Path;
            }
            Record.mediaType = photoInfo.Type;
            Record.filesize = photoInfo.Size;
            Record.mimetype = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(Record.extension);
        }

        /// <summary>
        /// Replaces the whole record, then applies the same negative-size repair as the loading
        /// constructor.
        /// </summary>
        internal void Assign(PhotoRecord record)
        {
            Record = record;
            FixVeryLargeFileSize();
        }

        /// <summary>
        /// A negative stored size is replaced by the length of the file at Record.path; FileInfo
        /// throws on a null path, and Length throws when the file does not exist.
        /// </summary>
        private void FixVeryLargeFileSize()
        {
            if (Record.filesize < 0)
            {
                FileInfo fileInfo = new FileInfo(Record.path);
                if (fileInfo != null)
                {
                    Record.filesize = fileInfo.Length;
                }
            }
        }

        #region IPhotoda Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        private bool OnSaveWorker(AsyncTask sender, object userState)
        {
            return true;
        }

        /// <summary>
        /// Completion handler that clears both the Added and Modified flags once an add has
        /// finished.
        /// </summary>
        private void OnAdded(object sender, SyncCompletedEventArgs e)
        {
            ResetNewAdded();
        }

        /// <summary>
        /// Completion handler that clears only the Deleted flag, leaving any other flags set.
        /// </summary>
        private void OnDeleted(object sender, SyncCompletedEventArgs e)
        {
            attrs &= ~MediaAttributes.Deleted;
        }

        public IAsyncTask Write(System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }


        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Opens the existing file at Path read-only, whatever access and options are passed.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Clears both Added and Modified, whereas the folder's method of the same name clears only
        /// Added.
        /// </summary>
        internal void ResetNewAdded()
        {
            attrs &= ~(MediaAttributes.Added | MediaAttributes.Modified);
        }

        #endregion

        #region IPhoto Members

        public PhotoFolder Folder
        {
            get { return folder; }
        }

        /// <summary>
        /// Null when the photo has no folder, while FolderId below dereferences the folder without
        /// that check.
        /// </summary>
        public PhotoManager PhotoManager
        {
            get { return (folder != null) ? folder.Owner : null; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return UID; }
        }

        public int IntId
        {
            get { return Record.id; }
        }

        public Guid Id
        {
            get { return Record.uid; }
        }

        public Guid UID
        {
            get { return Record.uid; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        public string Path
        {
            get { return Record.path; }
            set { Record.path = value; }
        }

        public long Size
        {
            get { return Record.filesize; }
            set { Record.filesize = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
            set { Record.addedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
            set { Record.modifiedTime = value; }
        }

        public double Latitude
        {
            get { return Record.latitude; }
            set { Record.latitude = value; }
        }

        public double Longitude
        {
            get { return Record.longitude; }
            set { Record.longitude = value; }
        }

        public int ThumbnailIndex
        {
            get { return Record.thumbnailindex; }
        }

        public PhotoOrientation Orientation
        {
            get { return Record.orientation; }
        }

        public Guid FolderId
        {
            get { return Folder.Id; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return Record.mediaType; }
            set { Record.mediaType = value; }
        }

        public string MimeType
        {
            get { return Record.mimetype; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        /// <summary>
        /// A photo in a ScreenshotsFolder counts as Screenshots and any other photo as Photo; every
        /// non-photo media type counts as Video. The photo branch needs a non-null Folder.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                if (MediaType == MediaType.Photo)
                {
                    if (Folder.Category == MediaFolderCategory.ScreenshotsFolder)
                    {
                        return MediaCategoryType.Screenshots;
                    }
                    else
                    {
                        return MediaCategoryType.Photo;
                    }
                }
                return MediaCategoryType.Video;
            }
        }

        public Size Resolution
        {
            get { return Record.resolution; }
            set { Record.resolution = value; }
        }

        public double Duration
        {
            get { return Record.duration; }
        }

        /// <summary>
        /// Music-style tags are not kept: Artist, Album and Genre read as empty strings, Year reads
        /// as 0, and their setters discard the value.
        /// </summary>
        public string Artist
        {
            get { return String.Empty; }
            set { }
        }

        public string Album
        {
            get { return String.Empty; }
            set { }
        }

        public string Genre
        {
            get { return String.Empty; }
            set { }
        }

        public int Year
        {
            get { return 0; }
            set { }
        }

        #endregion

        private PhotoFolder folder;
        private MediaAttributes attrs;
    }

    /// <summary>
    /// SMS entry point for one device; it owns a thread list and a flat message list, both created
    /// in the constructor with a back-reference to this manager.
    /// </summary>
    internal class SMSManager : ISmsManager, IMobilePrepareSaveSync
    {
        public SMSManager(BlackBerry10Device device)
        {
            this.device = device;
            this.threadList = new SmsThreadList(this);
            this.smsList = new SmsItemList(this);
        }

        #region ISmsManager Members

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
        }

        public event SmsNotificationEventHandler SmsNotification;

        #endregion

        #region IMobilePrepareSaveSync Members

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Properties
        private BlackBerry10Device device;
        public BlackBerry10Device Device
        {
            get { return device; }
        }

        /// <summary>
        /// Prefers the thread view: once the thread list is Complete, it sums the message counts of
        /// every thread, so threads of 3 and 5 messages give 8. Otherwise it uses the flat list
        /// when that is Complete, and returns 0 when neither has finished loading.
        /// </summary>
        public int SMSCount
        {
            get
            {
                if (threadList.SyncState == SyncState.Complete)
                {
                    int count = 0;

                    foreach (SmsThread item in threadList)
                    {
                        count += item.Items.Count;
                    }

                    return count;
                }

                if (smsList.SyncState == SyncState.Complete)
                {
                    return smsList.Count;
                }

                return 0;

            }
        }
        #endregion

        #region ISmsManager Members

        public ISmsThreadList Threads
        {
            get { return threadList; }
        }
        internal SmsThreadList threadList;

        public ISmsItemList AllSms
        {
            get { return smsList; }
        }
        internal SmsItemList smsList;

        /// <summary>
        /// Advertises only the Open and Delete capabilities.
        /// </summary>
        public SmsCapacitabilities Capacitabilities
        {
            get { return SmsCapacitabilities.Open | SmsCapacitabilities.Delete; }
        }

        #endregion
    }

    /// <summary>
    /// Conversation threads of one SMSManager; loading is delegated to SmsLoadTask, which receives
    /// the manager.
    /// </summary>
    internal class SmsThreadList : DataItemList<SmsThread, ISmsThread>
        , ISmsThreadList
    {
        public SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        private SMSManager owner;

        public SMSManager Owner
        {
            get { return owner; }
        }

        #region ISmsThreadList Members

        public ISmsThread Add(int id)
        {
            return null;
        }

        public ISmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            return null;
        }

        /// <summary>
        /// Linear scan returning the first thread with the given integer id, or null when none
        /// matches.
        /// </summary>
        public ISmsThread Find(int id)
        {
            foreach (ISmsThread thread in this)
            {
                if (thread.Id == id)
                {
                    return thread;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a thread whose participant numbers equal the given array in the same order; see
        /// NumbersEqual.
        /// </summary>
        public ISmsThread Find(string[] numbers)
        {
            foreach (ISmsThread thread in this)
            {
                if (NumbersEqual(thread.Numbers, numbers))
                {
                    return thread;
                }
            }
            return null;
        }

        /// <summary>
        /// The same reference, including two nulls, counts as equal; a single null or a differing
        /// length does not. Otherwise the strings are compared ordinally position by position, so
        /// {"1","2"} and {"2","1"} differ.
        /// </summary>
        private static bool NumbersEqual(string[] a, string[] b)
        {
            if (a == b)
            {
                return true;
            }
            if (a == null || b == null || a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region IMobileListSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        /// <summary>
        /// The task is started before it is returned, so callers receive a task that is already
        /// running.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SmsLoadTask task = new SmsLoadTask(owner, completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Advertises compare-only and load syncing.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.CompareOnly | MobileSyncMethods.Load; }
        }

        private SyncState syncState;

        /// <summary>
        /// The setter is internal; SMSCount reads this state to decide whether the thread view can
        /// be counted.
        /// </summary>
        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecordSortable; }
        }

        #endregion

        #region IList<ISmsThread> Members

        void ISmsThreadList.Clear()
        {
            base.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return base.Remove(value);
        }

        void ISmsThreadList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

        #region IMobileReadSync Members

        /// <summary>
        /// Exposes the base list's SyncVersion through the read-sync interface.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return SyncVersion; }
        }

        #endregion
    }

    /// <summary>
    /// Message list used in two roles: per thread, with the thread as owner, and as the manager's
    /// flat AllSms list, where the owner stays null.
    /// </summary>
    internal class SmsItemList : DataItemList<SmsItem, ISmsItem>
        , ISmsItemList
    {
        public SmsItemList(SmsThread thread)
        {
            owner = thread;
            // The manager comes from thread.Owner, so the thread must already have its owner set
            // when this list is built.
            smsManager = thread.Owner;
            owner = thread;
        }

        public SmsItemList(SMSManager smsManager)
        {
            this.smsManager = smsManager;
        }

        private SMSManager smsManager;
        private SmsThread owner;

        #region ISmsItemList Members

        public ISmsItem Add(SmsType SmsType, string numbers, string body)
        {
            return null;
        }

        /// <summary>
        /// Linear scan by message id that returns the first match, or null when none matches.
        /// </summary>
        public ISmsItem Find(int id)
        {
            foreach (ISmsItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion

        #region IMobileListSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.CompareOnly | MobileSyncMethods.Load; }
        }

        private SyncState syncState;

        /// <summary>
        /// The setter is public here, unlike on the thread list, so SmsThread can mark the list
        /// Complete after filling it.
        /// </summary>
        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecordSortable; }
        }

        #endregion

        #region IList<ISmsItem> Members

        void ISmsItemList.Clear()
        {
            base.Clear();
        }

        bool ISmsItemList.Remove(ISmsItem value)
        {
            return base.Remove(value);
        }

        void ISmsItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsItem ISmsItemList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

        #region IMobileReadSync Members

        int IMobileReadSync.SyncVersion
        {
            get { return SyncVersion; }
        }

        #endregion
    }

    /// <summary>
    /// Single message backed by an SmsRecord, linked to its thread.
    /// </summary>
    internal class SmsItem : DataItem<SmsRecord>
        , ISmsItem
    {
        /// <summary>
        /// Builds a message from send parameters and stamps it with the local current time; the
        /// attachments field stays null with this constructor.
        /// </summary>
        public SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
        {
            this.thread = thread;
            Record.Number = toNumber;
            Record.Content = content;
            Record.SmsType = smsType;
            Record.Time = DateTime.Now;
        }

        /// <summary>
        /// Wraps every attachment record as an Attachment and then marks the list Complete so it
        /// counts as loaded; record.Attachments must be non-null for the foreach.
        /// </summary>
        public SmsItem(SmsThread thread, SmsRecord record)
        {
            this.thread = thread;
            Record = record;
            attachments = new AttachmentList(this);
            foreach (BB10SmsAttachRecord attachRecord in record.Attachments)
            {
                Attachment attachment = new Attachment(this, attachRecord);
                attachments.Add(attachment);
            }
            attachments.SyncState = SyncState.Complete;
        }

        private AttachmentList attachments;

        #region ISmsItem Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public SmsThread Thread
        {
            get { return thread; }
        }
        private SmsThread thread;

        public IAttachmentList Attachments
        {
            get { return attachments; }
        }

        public string Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public string Subject
        {
            get { return Record.Subject; }
            set { Record.Subject = value; }
        }

        public string Body
        {
            get { return Record.Content; }
            set { Record.Content = value; }
        }

        public SmsType SmsType
        {
            get { return Record.SmsType; }
            set { Record.SmsType = value; }
        }

        public DateTime Time
        {
            get { return Record.Time; }
            set { Record.Time = value; }
        }

        public SmsSendState SendState
        {
            get { return Record.SendState; }
            set { Record.SendState = value; }
        }

        public string ContactId
        {
            get { return Record.ContactId; }
            set { Record.ContactId = value; }
        }

        /// <summary>
        /// Read-only here; the thread id comes from the record alone.
        /// </summary>
        public int ThreadId
        {
            get { return Record.ThreadId; }
        }


        public bool Locked
        {
            get { return Record.Locked; }
            set { Record.Locked = value; }
        }

        public bool Read
        {
            get { return Record.Read; }
            set { Record.Read = value; }
        }

        public int Id
        {
            get { return Record.Id; }
        }

        #endregion
    }

    /// <summary>
    /// File attached to a message, backed by a BB10SmsAttachRecord; file access goes through a
    /// FileMediaHelper created on each call.
    /// </summary>
    internal class Attachment : DataItem<BB10SmsAttachRecord>, IAttachment
    {
        private SmsItem smsItem;

        /// <summary>
        /// The id is the message id plus the current attachment count plus 200, so the third
        /// attachment of message 10 gets 10 + 2 + 200 = 212. smsItem.Attachments must be non-null.
        /// </summary>
        public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
        {
            this.smsItem = smsItem;
            this.Record.Id = smsItem.Id + smsItem.Attachments.Count + 200;
            this.Record.Title = title;
            this.Record.FileName = fileName;
            this.Record.MimeType = mimeType;
            this.Record.MediaType = mediaType;
        }

        public Attachment(SmsItem smsItem, BB10SmsAttachRecord record)
        {
            this.smsItem = smsItem;
            this.Record = record;
        }

        #region IFileMedia Members
        /// <summary>
        /// Only a video whose file exists at Path gets a thumbnail image; photos and missing files
        /// give null.
        /// </summary>
        public Image GetThumbnailImage(Size resolution)
        {
            Image thumb = null;

            if (thumb == null && this.MediaType == MediaType.Video && File.Exists(this.Path))
            {
                thumb = new FileMediaHelper(this.Record.Path).GetThumbnailImage(resolution);
            }

            return thumb;
        }

        /// <summary>
        /// This and the Read and GetThumbnail methods below check that the file exists and delegate
        /// to a new FileMediaHelper, returning null when it is missing.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            if (File.Exists(Path))
            {
                return new FileMediaHelper(Path).Open(mode, options);
            }

            return null;
        }

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            if (File.Exists(Path))
            {
                return new FileMediaHelper(Path).Read(destStream, completed, userState);
            }
            return null;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            if (File.Exists(Path))
            {
                return new FileMediaHelper(Path).Read(destPath, completed, userState);
            }
            return null;
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            if (File.Exists(Path))
            {
                return new FileMediaHelper(this.Record.Path).GetThumbnail(destStream, resolution, completed, userState);
            }

            return null;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public SmsItem SmsItem
        {
            get { return smsItem; }
        }

        public string FileName
        {
            get { return this.Record.FileName; }
        }

        public string Path
        {
            get { return this.Record.Path; }
        }

        public string Extension
        {
            get { return this.Record.Extension; }
        }

        public string MimeType
        {
            get { return this.Record.MimeType; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.Record.StoreMedium; }
        }

        /// <summary>
        /// Attachments carry no media attributes.
        /// </summary>
        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public string Title
        {
            get { return this.Record.Title; }
            set { this.Record.Title = value; }
        }

        public MediaType MediaType
        {
            get { return this.Record.MediaType; }
        }

        public long Size
        {
            get { return this.Record.Size; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.AddedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.ModifiedTime; }
        }

        /// <summary>
        /// The int id is returned boxed, which is why Find on the list compares with object.Equals.
        /// </summary>
        public object Id
        {
            get { return this.Record.Id; }
        }
    }

    /// <summary>
    /// Attachments of one message; the message reference is handed to each attachment that Add
    /// creates.
    /// </summary>
    internal class AttachmentList : DataItemList<Attachment, IAttachment>
        , IAttachmentList
    {
        private SmsItem smsItem;
        private SyncState syncState;

        public AttachmentList(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }

        #region IMobileListSync Members

        IAttachment IAttachmentList.Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            return this.Add(title, fileName, mimeType, mediaType);
        }

        /// <summary>
        /// The attachment is constructed before it is appended, so its id uses the count of the
        /// attachments already in the list.
        /// </summary>
        public Attachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            Attachment attachment = new Attachment(smsItem, title, fileName, mimeType, mediaType);
            this.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Starts an AsyncTask built only from the callback and state; the items themselves are
        /// filled in by SmsItem's record constructor.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Forwards to the three-argument Save with no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        #endregion

        #region IAttachmentList Members

        /// <summary>
        /// object.Equals on boxed values needs the same type as well as the same value: a boxed int
        /// 212 matches, but a boxed long 212 does not.
        /// </summary>
        public IAttachment Find(object id)
        {
            foreach (IAttachment attachment in this)
            {
                if (object.Equals(attachment.Id, id))
                    return attachment;
            }
            return null;
        }

        public SmsItem SmsItem
        {
            get { return smsItem; }
        }

        #endregion

        #region IMobileSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.CompareOnly | MobileSyncMethods.Load; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecordSortable; }
        }

        #endregion

        #region IList<IAttachment> Members

        void IAttachmentList.Clear()
        {
            base.Clear();
        }

        bool IAttachmentList.Remove(IAttachment value)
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

        #endregion

        #region IMobileReadSync Members

        int IMobileReadSync.SyncVersion
        {
            get { return SyncVersion; }
        }

        #endregion
    }

    /// <summary>
    /// Conversation thread built from a ThreadRecord; it turns each nested SmsRecord into an
    /// SmsItem.
    /// </summary>
    internal class SmsThread : DataItem<ThreadRecord>, ISmsThread
    {
        public SmsThread(SMSManager owner, ThreadRecord record)
        {
            // The owner must be assigned before the item list is created, because the SmsItemList
            // constructor reads thread.Owner.
            this.owner = owner;
            this.Record = record;
            items = new SmsItemList(this);
            foreach (SmsRecord smsRecord in record.Items)
            {
                SmsItem element = new SmsItem(this, smsRecord);
                items.Add(element);
            }
            // Marking the list Complete right after filling it lets callers treat the thread's
            // messages as loaded without a separate load.
            items.SyncState = SyncState.Complete;
        }

        #region IMobileItemSync Members

        /// <summary>
        /// Starts an AsyncTask built only from the handler and state; the messages were already
        /// built by the constructor.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region ISmsThread Members

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            throw new NotSupportedException();
        }

        public SMSManager Owner
        {
            get { return owner; }
        }
        private SMSManager owner;

        public int MessageCount
        {
            get { return Record.MessageCount; }
        }

        public int UnReadCount
        {
            get { return Record.UnReadCount; }
        }

        /// <summary>
        /// True only when the record's unread count is exactly 0.
        /// </summary>
        public bool AllRead
        {
            get { return UnReadCount == 0; }
        }

        public string Snippet
        {
            get { return Record.Snippet; }
        }

        public DateTime Time
        {
            get { return Record.Time; }
        }

        public string[] Numbers
        {
            get { return Record.Numbers; }
        }

        public string DisplayName
        {
            get { return Record.DisplayName; }
        }

        public SmsContactName[] Names
        {
            get { return Record.NameArray; }
        }

        public ISmsItemList Items
        {
            get { return items; }
        }
        private SmsItemList items;

        public int Id
        {
            get { return Record.Id; }
        }

        #endregion
    }


}
