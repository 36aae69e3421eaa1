/*
 * Wraps typed folder records in items that are saved through an asynchronous task. When that task
 * completes, changes are accepted only on success, and the result is then forwarded to the caller
 * with the folder attached. BaseFolder keeps a title and a category, and its save work returns
 * false unless a subclass overrides it. MediaFolder stores a path derived from the given name. It
 * saves by asking its subclass-supplied FileManager to create that directory.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using System.ComponentModel;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    internal abstract class BaseFolder<T> : DataItem<T> where T : BaseFolderRecord, new()
    {
        /// <summary>
        /// The System category is the default. The named constructor chains here and then replaces
        /// both Title and Category.
        /// </summary>
        public BaseFolder()
        {
            Record.Attributes = MediaAttributes.Writeable | MediaAttributes.ReadOnly | MediaAttributes.ReadWrite;
            Record.Category = MediaFolderCategory.System;
        }

        public BaseFolder(string name, MediaFolderCategory category)
            : this()
        {
            Record.Title = name;
            Record.Category = category;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // The callback is optional. When it is given, it receives this folder with the task's
            // result, error code and text.
            SyncCompletedHandler innerCallback = delegate(object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == SyncResult.Succeeded)
                {
                    AcceptChanges();
                }
                if (callback != null)
                {
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.Unknown));
                }
            };
            AsyncTask task = new AsyncTask(OnSaveWork, null, innerCallback, userState);
            bool result = task.Start();
            return task;
        }
        /// <summary>
        /// Returns false unless a subclass overrides it, so a base folder save never reports
        /// success by default.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            return false;
        }

        #region IMediaFolder Members

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }
        public MediaFolderCategory Category
        {
            get { return Record.Category; }
        }

        public MediaAttributes Attributes
        {
            get { return Record.Attributes; }
        }

        #endregion

        protected abstract FileManager FileManager { get; }
    }

    /// <summary>
    /// Unlike BaseFolder, this class keeps a Path and sets no default category. With the
    /// parameterless constructor, Category and Path stay at the record defaults.
    /// </summary>
    internal abstract class MediaFolder<T> : DataItem<T> where T : MediaFolderRecord, new()
    {
        public MediaFolder()
        {
            Record.Attributes = MediaAttributes.Writeable | MediaAttributes.ReadOnly | MediaAttributes.ReadWrite;
        }

        public MediaFolder(string fullName, MediaFolderCategory category)
            : this()
        {
            // GetFileNameWithoutExtension also drops everything after the last dot, so
            // "/Photos/My.Trip" gets the Title "My". fullName must not be null, because the
            // TrimStart call below is made on it directly.
            Record.Title = System.IO.Path.GetFileNameWithoutExtension(fullName);
            // Leading slashes are stripped so the path matches archive entry names. For
            // "/DCIM/100" this gives Path "DCIM/100" and Title "100".
            Record.Path = fullName.TrimStart(new char[] { '/' });
            Record.Category = category;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // Accepts changes only for SyncResult.Succeeded, so a failed directory creation leaves
            // the folder's pending changes in place.
            SyncCompletedHandler innerCallback = delegate(object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == SyncResult.Succeeded)
                {
                    AcceptChanges();
                }
                if (callback != null)
                {
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.Unknown));
                }
            };
            AsyncTask task = new AsyncTask(OnSaveWork, null, innerCallback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Saving a media folder only ensures the directory exists. An existing directory counts as
        /// success.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            // The task's work result is whatever CreateDirectory reports for the slash-trimmed
            // Path.
            FileManager fsys = FileManager;
            return fsys.CreateDirectory(Path);

        }

        public string Path
        {
            get { return Record.Path; }
        }

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }
        public MediaFolderCategory Category
        {
            get { return Record.Category; }
        }

        public MediaAttributes Attributes
        {
            get { return Record.Attributes; }
        }
        protected abstract FileManager FileManager { get; }

    }
}
