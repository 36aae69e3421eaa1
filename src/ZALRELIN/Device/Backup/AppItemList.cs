/*
 * Keeps the backup's list of application items and persists their records as a plist named
 * Apps.list through the device FileManager. OnLoad clears the list, rebuilds one item per stored
 * record and raises maxId past the loaded ids. OnSave accepts changes, writes all records and
 * marks the list clean. Install maps a source file name to an entry under Apps on the card root.
 * It reuses an item already listed at that path and starts the file write. IsInstalled asks the
 * archive directly, while Find scans the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppItemList :
        ReadWriteSyncItemList<AppItem, IDeviceAppItem>,
        IAppItemList
    {
        private const string AppsListName = "Apps.list";
        private const string appsFolder = "Apps";

        private AppManager owner;
        /// <summary>
        /// Ids come from this counter, which starts at 0 each session and is raised past the ids
        /// of records loaded from Apps.list, so new ids do not repeat loaded ones.
        /// </summary>
        private int maxId;

        public AppItemList(AppManager owner)
        {
            this.owner = owner;
        }

        #region Implements DataItemList Members
        /// <summary>
        /// Accepts pending changes before collecting the records, then writes every record and sets
        /// the state to Clean. There is no failure path here: an exception from SavePList
        /// propagates before the state changes.
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            AppContent content = new AppContent();
            AcceptChanges();
            content.Applications = GetRecords<AppRecord>();

            owner.Device.FileManager.SavePList(AppsListName, content);

            syncState = SyncState.Clean;
            return true;
        }
        /// <summary>
        /// Clearing first makes a reload replace the list instead of appending to it. Missing
        /// content or a null Applications array leaves the list empty and still returns true. maxId
        /// is not reset here, so it only grows: loading ids 3 and 7 after a fresh start leaves
        /// maxId at 7, and the next new item gets 8.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();

            AppContent content = owner.Device.FileManager.LoadPList<AppContent>(AppsListName);
            if (content != null && content.Applications != null)
            {
                foreach (AppRecord cl in content.Applications)
                {
                    AppItem item = new AppItem(owner, cl);
                    if (item.Id > maxId)
                        maxId = (int)item.Id;
                    ListAdd(item);
                    // Each loaded item is marked unchanged as soon as it is added.
                    item.AcceptChanges();
                }
            }

            return true;
        }

        /// <summary>
        /// Installs write the package files; the list (Apps.list) is written by a save after them.
        /// </summary>
        public override MobileSyncMethods SupportSyncMethods
        {
            get { return base.SupportSyncMethods | MobileSyncMethods.AsyncWrite; }
        }
        #endregion

        /// <summary>
        /// Only the file name is kept, so two sources with the same name map to the same archive
        /// entry, Apps/name, and the second one is written over the record already listed there;
        /// a new record is listed here.
        /// </summary>
        private AppItem Add(string path)
        {
            // For example, path "C:\pkgs\Foo.apk" keeps "Foo.apk", which is combined with "Apps"
            // and the card root path.
            string fileName = System.IO.Path.GetFileName(path);
            string fullName = Util.PathCombile(owner.Device.StorageInfos.Card.RootPath,
                Util.PathCombile(appsFolder, fileName));
            // The match is a linear, case-sensitive string comparison of Path.
            foreach (AppItem existing in this)
            {
                if (existing.Path == fullName)
                    return existing;
            }
            AppItem item = new AppItem(owner, fullName);
            item.Id = ++maxId;
            Add(item);
            return item;
        }

        #region IAppControl Members
        /// <summary>
        /// Returns the item at once. The write's progress and completion come through the out task.
        /// </summary>
        public IDeviceAppItem Install(string path,
            AppInstallMedia appInstallMedia,
            bool overwrite,
            SyncCompletedHandler callback,
            object userState,
            out IAsyncTask task)
        {
            AppItem item = Add(path);
            task = item.Write(path, callback, userState);
            return item;
        }

        public IDeviceAppItem Install(Stream sourceStream,
            string destFileName,
            AppInstallMedia appInstallMedia,
            bool overwrite,
            SyncCompletedHandler callback,
            object userState,
            out IAsyncTask task)
        {
            // destFileName supplies the entry name, and sourceStream supplies the data.
            AppItem item = Add(destFileName);
            task = item.Write(sourceStream, callback, userState);
            return item;
        }

        /// <summary>
        /// Looks up "Apps/" plus the file name relative to the archive root. The result reflects
        /// what is in the archive, not what is in the in-memory list.
        /// </summary>
        public bool IsInstalled(string path)
        {
            string fileName = System.IO.Path.GetFileName(path);
            return owner.Device.Archive.GetFileInfo(Util.PathCombile(appsFolder, fileName)).Exists;
        }

        /// <summary>
        /// Scans the whole list and keeps the last match, so with duplicate package names the later
        /// item is returned. Returns null when nothing matches.
        /// </summary>
        public IDeviceAppItem Find(string packageName)
        {
            IDeviceAppItem result = null;
            foreach (IDeviceAppItem value in this)
            {
                if (value.PackageName == packageName)
                {
                    result = value;
                }
            }
            return result;
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public IAsyncTask Load(AppsLoadFlags methods,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IList<IDeviceAppItem> Members

        /// <summary>
        /// The explicit members below forward to the base list.
        /// </summary>
        void IAppItemList.Clear()
        {
            base.Clear();
        }

        bool IAppItemList.Remove(IDeviceAppItem value)
        {
            return base.Remove(value);
        }

        void IAppItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IDeviceAppItem IAppItemList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
