/*
 * Wraps one Android app record as a data item and offers install, removal, data clearing, moving
 * and reading of its package. An item is built in one of three ways: from a package file on this
 * computer, from a package stream (both decoded by ApkDecoder), or from a node in the phone's app
 * list. The installed event is shared between the install paths and WaitCompleted. Every Write
 * resets it, and a successful USB install or the Wi-Fi completion notice sets it again. Other
 * operations pass the package name to AppOperator or AndroidAppHelper, or pass Path to the
 * device's file manager or transfer coordinator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An app on the phone, or a package to install there. Over USB adb installs it; over Wi-Fi the
    /// package is sent to the phone, whose helper asks the user to install it and reports the end as
    /// a packageadd notice (WiFiInstallCompleted, WaitCompleted). Deleting it removes the app.
    /// </summary>
    internal class AndroidAppItem : DataItem<AndroidAppItem.AppRecord>, IDeviceAppItem, IAndroidDeviceAppItem
    {
        /// <summary>
        /// Filled either from the phone's listing or from a decoded package. A package only
        /// supplies name, version, version code, path and size, so the sizes, icon, permissions and
        /// install time keep their defaults.
        /// </summary>
        internal class AppRecord : DataRecord
        {
            public int id;
            public string packageName;
            public string displayName;
            public string version;
            public int versionCode;
            public bool isSystem;
            public bool isBoot;
            public string icon;
            public string path;
            public long size;
            public DateTime installTime;
            public long cacheSize;
            public long dataSize;
            public long memory;
            public string permissions;
            public bool isExtStorage;
        }

        /// <summary>
        /// The app's data folders.
        /// </summary>
        internal class AppdataDirectoryList : DataItemList<AppdataDirectory, IAppdataDirectory>, IAppdataDirectoryList
        {
            /// <summary>
            /// The app that owns these folders. Clear uses its package name and session, and Add
            /// uses its device's file manager.
            /// </summary>
            private readonly AndroidAppItem appItem;

            public AppdataDirectoryList(AndroidAppItem appItem)
            {
                this.appItem = appItem;
            }

            /// <summary>
            /// Clears the data of the whole app through ClearAppdata. The entries of this list are
            /// left as they are.
            /// </summary>
            public IAsyncTask Clear(SyncCompletedHandler completed, object userState)
            {
                return appItem.ClearAppdata(completed, userState);
            }

            /// <summary>
            /// Only records the folder and its medium locally; nothing is sent to the phone here.
            /// </summary>
            public IAppdataDirectory Add(string directory, StoreMedium storeMedium)
            {
                AppdataDirectory item = new AppdataDirectory(appItem.owner.Device.FileManager, directory, storeMedium);
                ListAdd(item);
                return item;
            }

            /// <summary>
            /// These interface members forward to the list's own Remove and indexer.
            /// </summary>
            bool IAppdataDirectoryList.Remove(IAppdataDirectory value)
            {
                return Remove(value);
            }

            IAppdataDirectory IAppdataDirectoryList.this[int index]
            {
                get { return this[index]; }
            }
        }

        internal class AppdataDirectoryRecord : DataRecord
        {
            public string directory;
            public StoreMedium storeMedium;
        }

        /// <summary>
        /// One data folder of the app, the medium it sits on, and the file manager used to reach
        /// it.
        /// </summary>
        internal class AppdataDirectory : DataItem<AppdataDirectoryRecord>, IAppdataDirectory
        {
            private readonly IFileManager fileManager;

            public AppdataDirectory(IFileManager fileManager, string directory, StoreMedium storeMedium)
            {
                this.fileManager = fileManager;
                Record.directory = directory;
                Record.storeMedium = storeMedium;
            }

            public IFileManager FileManager { get { return fileManager; } }

            public StoreMedium StoreMedium { get { return Record.storeMedium; } }

            public string Directory { get { return Record.directory; } }
        }

        private readonly AppManager owner;
        private readonly AppdataDirectoryList appdatas;
        /// <summary>
        /// Signaled while the app is known to be on the phone. Items from the phone's list start
        /// signaled, and package items start unsignaled.
        /// </summary>
        private readonly ManualResetEvent installed = new ManualResetEvent(false);

        public event EventHandler WiFiInstallCompleted;

        public event EventHandler WiFiUnInstallCompleted;

        /// <summary>
        /// Shared by every public constructor, so each item has a folder list, even if it stays
        /// empty.
        /// </summary>
        private AndroidAppItem(AppManager owner)
        {
            this.owner = owner;
            this.appdatas = new AppdataDirectoryList(this);
        }

        /// <summary>
        /// A package file on this computer.
        /// </summary>
        public AndroidAppItem(AppManager owner, string path)
            : this(owner)
        {
            // The decoder is disposed once Load has copied its values. FileInfo.Length throws if
            // the file no longer exists.
            using (ApkDecoder apk = new ApkDecoder(path))
            {
                Load(apk);
            }
            Record.path = path;
            Record.size = new FileInfo(path).Length;
        }

        /// <summary>
        /// A package read from a stream; the stream is left open where the package ends.
        /// </summary>
        public AndroidAppItem(AppManager owner, Stream sourceStream, string fileName)
            : this(owner)
        {
            // Length is read after decoding, so the stream must be seekable; otherwise Length
            // throws NotSupportedException.
            using (ApkDecoder apk = new ApkDecoder(sourceStream))
            {
                Load(apk);
            }
            Record.path = fileName;
            Record.size = sourceStream.Length;
        }

        /// <summary>
        /// An app the phone listed.
        /// </summary>
        public AndroidAppItem(AppManager owner, AppResponse.AppNode node)
            : this(owner)
        {
            Record.id = node.uid;
            Record.packageName = node.packagename;
            Record.displayName = node.appname;
            Record.version = node.versionname;
            Record.versionCode = node.versioncode;
            // The phone sends these flags as integers, and any non-zero value counts as true.
            Record.isSystem = node.issystem != 0;
            Record.isBoot = node.isbootapp != 0;
            Record.icon = node.icon;
            Record.path = node.sourcedir;
            Record.size = node.size;
            Record.installTime = AndroidUtils.AutoUTCToDateTime(node.installdate);
            Record.cacheSize = node.cachesize;
            Record.dataSize = node.datasize;
            Record.memory = node.memory;
            Record.permissions = node.permissions;
            Record.isExtStorage = node.isextstorage != 0;
            // The app is already installed, so WaitCompleted returns true at once.
            installed.Set();
        }

        private void Load(ApkDecoder apk)
        {
            // When decoding fails, the record keeps no name or version, but the constructors still
            // set path and size. The package name stands in as the display name.
            if (apk.DecodePackage())
            {
                Record.packageName = apk.PackageName;
                Record.version = apk.VersionName;
                Record.versionCode = apk.VersionCode;
                Record.displayName = apk.PackageName;
            }
        }

        private AndroidDevice Device
        {
            get { return owner.Device; }
        }

        public IAsyncTask Write(string path, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState)
        {
            // The USB path resets the event itself and hands adb the file path directly, passing
            // OnUsbInstalled as the extra callback. The Wi-Fi path opens the file and reuses the
            // stream overload, whose reset covers it.
            if (Device.ConnectionMode == DeviceConnectionMode.USB)
            {
                installed.Reset();
                return AndroidAppHelper.InstallApp(Device, path, appInstallMedia, overwrite, completed, userState, OnUsbInstalled, null);
            }
            Stream stream = File.OpenRead(path);
            // The wrapper disposes the opened file stream before calling the caller's handler.
            return Write(stream, System.IO.Path.GetFileName(path), appInstallMedia, overwrite, (s, e) =>
            {
                stream.Dispose();
                if (completed != null)
                {
                    completed(s, e);
                }
            }, userState);
        }

        /// <summary>
        /// Over USB the package goes to a temporary file for adb; over Wi-Fi it is sent to the phone's
        /// temporary folder and the helper is asked to install it from there.
        /// </summary>
        public IAsyncTask Write(Stream sourceStream, string destFileName, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState)
        {
            installed.Reset();
            if (Device.ConnectionMode == DeviceConnectionMode.USB)
            {
                // The stream is copied synchronously from its current position into a randomly
                // named .apk before the install starts. The copy is deleted in the callback given
                // to InstallApp, just before OnUsbInstalled runs.
                string temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".apk");
                using (FileStream file = File.Create(temp))
                {
                    sourceStream.CopyTo(file);
                }
                return AndroidAppHelper.InstallApp(Device, temp, appInstallMedia, overwrite, completed, userState, (s, e) =>
                {
                    File.Delete(temp);
                    OnUsbInstalled(s, e);
                }, null);
            }
            // destFileName is used as given. The cast clamps the media value: a negative
            // AppInstallMedia number becomes 0, and any non-negative number keeps its value as an
            // AppInstallLocation.
            string devicePath = "/data/local/tmp/" + destFileName;
            AppInstallLocation location = (AppInstallLocation)Math.Max(0, (int)appInstallMedia);
            // The install request is sent only after a successful transfer, with the caller's
            // handler. On failure, the handler gets the transfer's result with this item as
            // sender. The event is not set on this path; only OnWiFiInstallCompleted sets it.
            return Device.TransferCoord.AddSendTask(sourceStream, devicePath, false, (s, e) =>
            {
                if (e.Result == SyncResult.Success)
                {
                    AppOperator.InstallApp(owner.Session, devicePath, location, null, completed, userState);
                }
                else if (completed != null)
                {
                    completed(this, e);
                }
            }, userState);
        }

        /// <summary>
        /// A failed install leaves the event reset, so WaitCompleted returns false when it times
        /// out.
        /// </summary>
        private void OnUsbInstalled(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                installed.Set();
            }
        }

        /// <summary>
        /// Waits until the phone has installed the package.
        /// </summary>
        public bool WaitCompleted(int millisecondsTimeout)
        {
            // Returns true once the event is set within the timeout. Timeout.Infinite (-1) waits
            // without limit.
            return installed.WaitOne(millisecondsTimeout);
        }

        internal void OnWiFiInstallCompleted(EventArgs e)
        {
            // The event is set before handlers run, so a handler that calls WaitCompleted gets
            // true. The handler is copied first so that an unsubscribe between the check and the
            // call cannot leave a null.
            installed.Set();
            EventHandler handler = WiFiInstallCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnWiFiUnInstallCompleted(EventArgs e)
        {
            // An uninstall notice does not touch the installed event.
            EventHandler handler = WiFiUnInstallCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // A task starts on the owner's session only when GetSaveTask made one; otherwise the
            // caller gets null.
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
            {
                task.Start(owner.Session);
            }
            return task;
        }

        /// <summary>
        /// Only a deletion is sent: the phone removes the app. Null when there is nothing to send.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            // Added or changed items produce no query, because the phone only accepts removal by
            // package name here.
            if (ItemState != DataItemState.Deleted)
            {
                return null;
            }
            IQPacket packet = new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.remove, PackageName));
            return new DataItemIQQueryTask(this, packet, completed, userState);
        }

        public IAsyncTask MovePlace(AppInstallMedia destMedia, SyncCompletedHandler completed, object userState)
        {
            // Size is the record's package size, which the helper receives together with the
            // target medium.
            return AndroidAppHelper.MoveAppPlace(Device, PackageName, destMedia, Size, completed, userState, null, null);
        }

        public IAsyncTask ClearAppdata(SyncCompletedHandler completed, object userState)
        {
            return AppOperator.ClearAppdata(owner.Session, PackageName, null, completed, userState);
        }

        public IAsyncTask LoadAllInfo(SyncCompletedHandler completed, object userState)
        {
            return AppOperator.GetAppInfo(owner.Session, PackageName, null, completed, userState);
        }

        public IAsyncTask ClearBoot(SyncCompletedHandler completed, object userState)
        {
            return AppOperator.ClearBoot(owner.Session, PackageName, null, completed, userState);
        }

        /// <summary>
        /// Path is the package's source directory for an app from the phone's list, and the local
        /// path or given file name for a package. Open and both Read overloads pass it to the
        /// device.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return Device.FileManager.Open(Path, mode, options);
        }

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return Device.TransferCoord.AddReceiveTask(Path, destStream, false, completed, userState);
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return Device.TransferCoord.AddReceiveFileTask(Path, destPath, completed, userState);
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            // Uses this item's file name as the destination name, Auto as the medium, and
            // overwrite set.
            return Write(stream, FileName, AppInstallMedia.Auto, true, completed, userState);
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // The icon is written synchronously and the resolution is not used. The dummy task
            // reports success only when there was an icon to write.
            byte[] icon = IconData;
            if (icon != null)
            {
                destStream.Write(icon, 0, icon.Length);
            }
            return new DummyAsyncTask(icon != null, completed, userState);
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public int Id { get { return Record.id; } }

        public string PackageName { get { return Record.packageName; } }

        public string DisplayName { get { return Record.displayName; } }

        public string Title { get { return Record.displayName; } set { Record.displayName = value; } }

        /// <summary>
        /// The phone sends the icon as Base64.
        /// </summary>
        public byte[] IconData
        {
            // Decoded again on every read. Text that is not valid Base64 makes FromBase64String
            // throw FormatException.
            get { return string.IsNullOrEmpty(Record.icon) ? null : Convert.FromBase64String(Record.icon); }
        }

        /// <summary>
        /// Built from the package name alone, without asking the phone.
        /// </summary>
        public string DataPath { get { return "/data/data/" + PackageName; } }

        public string Version { get { return Record.version; } }

        public int VersionCode { get { return Record.versionCode; } }

        public long CacheSize { get { return Record.cacheSize; } }

        public long DataSize { get { return Record.dataSize; } }

        public long Memory { get { return Record.memory; } }

        public bool IsSystem { get { return Record.isSystem; } }

        public bool IsBoot { get { return Record.isBoot; } internal set { Record.isBoot = value; } }

        public AppdataDirectoryList Appdatas { get { return appdatas; } }

        IAppdataDirectoryList IDeviceAppItem.Appdatas { get { return appdatas; } }

        public AppAttributes AppAttributes
        {
            get { return IsSystem ? AppAttributes.System : AppAttributes.None; }
        }

        /// <summary>
        /// The phone lists the permissions separated by commas or semicolons.
        /// </summary>
        public IDictionary<string, string> Permissions
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                // A null list gives an empty dictionary. Each trimmed entry is both key and value,
                // so repeats collapse; for example, "a, b;a" gives a→a and b→b.
                if (Record.permissions != null)
                {
                    foreach (string permission in Record.permissions.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        result[permission.Trim()] = permission.Trim();
                    }
                }
                return result;
            }
        }

        public string FileName { get { return System.IO.Path.GetFileName(Path); } }

        public string Path { get { return Record.path; } }

        public string Extension { get { return "apk"; } }

        public string MimeType { get { return "application/vnd.android.package-archive"; } }

        /// <summary>
        /// Apps reported on external storage are placed on the card; all others are placed in
        /// memory.
        /// </summary>
        public StoreMedium StoreMedium { get { return Record.isExtStorage ? StoreMedium.Card : StoreMedium.Memory; } }

        public MediaAttributes Attributes { get { return MediaAttributes.None; } }

        public MediaType MediaType { get { return MediaType.App; } }

        public long Size { get { return Record.size; } }

        /// <summary>
        /// The install time serves as both the added time and the modified time. Items built from a
        /// package keep the default DateTime.
        /// </summary>
        public DateTime AddedTime { get { return Record.installTime; } }

        public DateTime ModifiedTime { get { return Record.installTime; } }
    }
}
