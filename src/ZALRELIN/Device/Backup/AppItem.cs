/*
 * Models one application package in a backup as a file-media item. The item is backed by an
 * AppRecord, and the app's package name, version, sizes, icon and permissions are read from and
 * copied into that record. A nested list of app-data directories is kept in step with the record:
 * each commit of an entry rewrites Record.Appdatas from the list. One constructor creates a new
 * item at a path. The other rebuilds an item and its directory list from a loaded record. File
 * work goes through the owning AppManager's device FileManager. Most interface members forward to
 * same-named base-class members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppItem :
        FileMedia<AppRecord>,
        IDeviceAppItem
    {
        #region Subset
        /// <summary>
        /// Holds the app-data directories of one AppItem. Each new entry is bound to the owning
        /// item's FileManager.
        /// </summary>
        internal class AppdataDirectoryList : DataItemList<AppdataDirectory, IAppdataDirectory>
            , IAppdataDirectoryList
        {
            private AppItem appItem;
            public AppdataDirectoryList(AppItem appItem)
            {
                this.appItem = appItem;
            }

            #region IAppdataDirectoryControl Members

            /// <summary>
            /// Clears the list synchronously, then returns a DummyAsyncTask built with true and the
            /// caller's callback and state. No asynchronous work is done.
            /// </summary>
            public IAsyncTask Clear(SyncCompletedHandler completed, object userState)
            {
                base.Clear();
                return new DummyAsyncTask(true, completed, userState);
            }

            /// <summary>
            /// appItem.FileManager is read at the moment of the call, so the new entry gets the
            /// device's file manager as it is then.
            /// </summary>
            public IAppdataDirectory Add(string directory, StoreMedium storeMedium)
            {
                AppdataDirectory appdataDirectory = new AppdataDirectory(appItem.FileManager, directory, storeMedium);
                Add(appdataDirectory);

                return appdataDirectory;
            }
            #region IAppdataDirectoryList Members

            bool IAppdataDirectoryList.Remove(IAppdataDirectory value)
            {
                return base.Remove(value);
            }

            void IAppdataDirectoryList.RemoveAt(int index)
            {
                base.RemoveAt(index);
            }

            IAppdataDirectory IAppdataDirectoryList.this[int index]
            {
                get { return base[index]; }
            }

            #endregion
            #endregion
        }

        /// <summary>
        /// Stores the directory and its storage medium in its record, so GetRecords on the list
        /// yields both. The file manager is held only on the object.
        /// </summary>
        internal class AppdataDirectory : DataItem<AppDataDirectoryRecord>
            , IAppdataDirectory
        {
            private IFileManager fileManager;
            internal AppdataDirectory(IFileManager fileManager, string directory, StoreMedium storeMedium)
            {
                this.fileManager = fileManager;
                Record.Directory = directory;
                Record.StoreMedium = storeMedium;
            }

            public IFileManager FileManager
            {
                get { return fileManager; }
            }

            public StoreMedium StoreMedium
            {
                get { return Record.StoreMedium; }
            }

            public string Directory
            {
                get { return Record.Directory; }
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Used to reach the device, and through it the FileManager. It must be set before anything
        /// reads FileManager.
        /// </summary>
        private AppManager owner;

        /// <summary>
        /// The same instance is returned by both Appdatas properties.
        /// </summary>
        private AppdataDirectoryList appdatas;
        #endregion

        #region Contruct
        /// <summary>
        /// Creates a new item at fullName and sets MediaType to Application. The ItemCommited
        /// subscription makes later commits copy the directory list into Record.Appdatas.
        /// </summary>
        public AppItem(AppManager owner, string fullName)
            : base(fullName)
        {
            this.owner = owner;

            MediaType = MediaType.Application;
            appdatas = new AppdataDirectoryList(this);
            ((DataItemListInternal)appdatas).ItemCommited += appdatas_ItemCommited;
        }

        /// <summary>
        /// Rebuilds an item from a stored record. owner is assigned first because the loop below
        /// reads FileManager, which goes through owner.Device.
        /// </summary>
        public AppItem(AppManager owner, AppRecord record)
        {
            this.owner = owner;
            Record = record;

            appdatas = new AppdataDirectoryList(this);
            ((DataItemListInternal)appdatas).ItemCommited += appdatas_ItemCommited;

            // A record with no Appdatas leaves the list empty, and AcceptChanges is then not
            // called.
            if (record.Appdatas != null)
            {
                foreach (AppDataDirectoryRecord r in record.Appdatas)
                {
                    appdatas.Add(new AppdataDirectory(FileManager, r.Directory, r.StoreMedium));
                }
                // Called once after the loop, so it covers every entry added from the record.
                appdatas.AcceptChanges();
            }
        }
        #endregion

        #region IAppItemControl

        /// <summary>
        /// Writes the stream to destFileName through the device FileManager. Completion is reported
        /// through completed with userState.
        /// </summary>
        public IAsyncTask Write(Stream sourceStream,
            string destFileName, AppInstallMedia appInstallMedia, bool overwrite,
            SyncCompletedHandler completed, object userState)
        {
            return FileManager.WriteFile(destFileName, sourceStream, completed, userState);
        }

        /// <summary>
        /// Hands path to FileManager.WriteFile as the source, passing String.Empty as the first
        /// argument.
        /// </summary>
        public IAsyncTask Write(string path,
            AppInstallMedia appInstallMedia, bool overwrite,
            SyncCompletedHandler completed, object userState)
        {
            return FileManager.WriteFile(String.Empty, path, completed, userState);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Resolved on every access through owner.Device, so it follows the device's current file
        /// manager. A null owner makes this throw.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        /// <summary>
        /// Copies the base fields, then the app fields when source is an IDeviceAppItem. The id is
        /// read through a cast to IIntIdKeyDataItem, so that source must also implement it or the
        /// cast throws. Permissions are rebuilt as a new array with one PermissionRecord per
        /// key/value pair.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IDeviceAppItem appItem = source as IDeviceAppItem;
            if (appItem != null)
            {
                Record.Id = ((IIntIdKeyDataItem)appItem).Id;
                Record.PackageName = appItem.PackageName;
                Record.DisplayName = appItem.DisplayName;
                Record.IconData = appItem.IconData;
                Record.Version = appItem.Version;
                Record.VersionCode = appItem.VersionCode;

                Record.CacheSize = appItem.CacheSize;
                Record.DataSize = appItem.DataSize;
                Record.Memory = appItem.Memory;

                List<PermissionRecord> permissions = new List<PermissionRecord>();
                foreach (KeyValuePair<string, string> p in appItem.Permissions)
                {
                    PermissionRecord r = new PermissionRecord();
                    r.Key = p.Key;
                    r.Value = p.Value;

                    permissions.Add(r);
                }
                Record.Permissions = permissions.ToArray();
            }
        }
        #endregion Overrides

        /// <summary>
        /// Replaces Record.Appdatas with a fresh array of the list's records on every commit. This
        /// keeps the record in line with the list each time it commits.
        /// </summary>
        private void appdatas_ItemCommited(object sender, DataItemCommitEventArgs e)
        {
            Record.Appdatas = appdatas.GetRecords<AppDataDirectoryRecord>();
        }

        #region Implement IDeviceAppItem
        public string PackageName
        {
            get { return Record.PackageName; }
            set { Record.PackageName = value; }
        }

        /// <summary>
        /// Falls back to the title when the stored display name is null or empty. For example,
        /// DisplayName "" with Title "Maps" gives "Maps".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!String.IsNullOrEmpty(Record.DisplayName))
                    return Record.DisplayName;

                return Record.Title;
            }
        }

        public byte[] IconData
        {
            get { return Record.IconData; }
        }

        public string DataPath
        {
            get
            {
                return Record.Path;
            }
        }

        public string Version
        {
            get { return Record.Version; }
        }

        public int VersionCode
        {
            get { return (int)Record.VersionCode; }
        }

        public long CacheSize
        {
            get { return Record.CacheSize; }
        }

        public long DataSize
        {
            get { return Record.DataSize; }
        }

        public long Memory
        {
            get { return Record.Memory; }
        }

        public bool IsSystem
        {
            get { return Record.IsSystem; }
        }

        public AppAttributes AppAttributes
        {
            get { return AppAttributes.Default; }
        }

        /// <summary>
        /// Builds a new dictionary on every call, so edits to the result do not reach the record.
        /// On duplicate keys the first value wins: records ("a","1") then ("a","2") give {a:"1"}. A
        /// null Permissions array gives an empty dictionary.
        /// </summary>
        public IDictionary<string, string> Permissions
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (Record.Permissions != null)
                {
                    foreach (PermissionRecord r in Record.Permissions)
                    {
                        if (!result.ContainsKey(r.Key))
                        {
                            result.Add(r.Key, r.Value);
                        }
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// The accessors ignore the handler. Subscribing has no effect, and this class never raises
        /// either event.
        /// </summary>
        public event EventHandler WiFiInstallCompleted
        {
            add { /* Do Nothing*/ }
            remove {/* Do Nothing*/ }
        }

        public event EventHandler WiFiUnInstallCompleted
        {
            add { /* Do Nothing*/ }
            remove { /* Do Nothing*/ }
        }
        #endregion Implement IDeviceAppItem

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        #endregion

        #region IDeviceAppItem Members

        /// <summary>
        /// Returns the same list instance as the public Appdatas property, typed as the interface.
        /// </summary>
        IAppdataDirectoryList IDeviceAppItem.Appdatas
        {
            get { return appdatas; }
        }

        public AppdataDirectoryList Appdatas
        {
            get { return appdatas; }
        }

        /// <summary>
        /// Held only on this object and not in Record, so it is not part of what GetRecords
        /// collects.
        /// </summary>
        public bool IsBoot
        {
            get;
            set;
        }
        #endregion

        #region Implement IFileMedia
        /// <summary>
        /// The IFileMedia members below forward to the base-class members of the same name.
        /// </summary>
        string IFileMedia.FileName
        {
            get { return FileName; }
        }

        string IFileMedia.Path
        {
            get { return Path; }
        }

        string IFileMedia.Extension
        {
            get { return Extension; }
        }

        string IFileMedia.MimeType
        {
            get { return MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium
        {
            get { return StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return Attributes; }
        }

        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return Open(mode, options);
        }

        IAsyncTask IFileMedia.Read(Stream destStream,
            SyncCompletedHandler completed, object userState)
        {
            return Read(destStream, completed, userState);
        }

        IAsyncTask IFileMedia.Read(string destPath,
            SyncCompletedHandler completed, object userState)
        {
            return Read(destPath, completed, userState);
        }

        IAsyncTask IFileMedia.Write(Stream stream,
            SyncCompletedHandler completed, object userState)
        {
            return Write(stream, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(Stream destStream, Size resolution,
            SyncCompletedHandler completed, object userState)
        {
            return GetThumbnail(destStream, resolution,
                completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(Stream sourceStream,
            SyncCompletedHandler completed, object userState)
        {
            return SetThumbnail(sourceStream, completed, userState);
        }
        #endregion

        #region Implement IBaseMedia
        /// <summary>
        /// The IBaseMedia members below forward to the base-class members, and Title is writable
        /// through the interface.
        /// </summary>
        string IBaseMedia.Title
        {
            get { return Title; }
            set { Title = value; }
        }

        MediaType IBaseMedia.MediaType
        {
            get { return MediaType; }
        }

        long IBaseMedia.Size
        {
            get { return Size; }
        }

        DateTime IBaseMedia.AddedTime
        {
            get { return AddedTime; }
        }

        DateTime IBaseMedia.ModifiedTime
        {
            get { return ModifiedTime; }
        }
        #endregion

        #region Implement IMobileItemSync
        /// <summary>
        /// Forwards to the base Save with the same callback and state.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return Save(callback, userState);
        }
        #endregion Implement IMobileSync
    }
}
