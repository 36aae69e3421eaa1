/*
 * Represents one video folder on the device and its list of videos, tracking local edits until
 * they are saved. A folder is created either locally from a path or from a folder node in a load
 * response. Id 3 marks the camera folder, which gets read-only attributes. Saving turns the item
 * state into a CreateFileQuery (add, update or remove) on the folder path, wrapped in a
 * DataItemIQQueryTask. A successful add or update gives the folder a random nonzero id, so later
 * saves treat it as present on the device.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class VideoFolder : DataItem<VideoFolder.FolderRecord>
        , IVideoFolder
        , IObjectIdKeyDataItem
        , IMobileItemSync
    {
        /// <summary>
        /// Persistent fields held by the DataItem base: numeric id, display title and full device
        /// path.
        /// </summary>
        public class FolderRecord : DataRecord
        {
            public int id;
            public string title;
            public string path;

            public FolderRecord()
            {
            }

            public void FromNode(MediaFolderNode node, string path)
            {
                this.id = node.id;
                this.title = node.name;
                this.path = path;
            }
        }

        private VideoManager owner;
        private VideoList movies;

        private MediaFolderCategory category;
        private MediaAttributes attrs;

        private static readonly Random idRandom = new Random();

        internal VideoFolder(VideoManager owner, string path, MediaFolderCategory category, MediaAttributes attrs)
        {
            this.owner = owner;
            this.Record.id = 0;
            string rootDir = owner.Device.StorageInfos.ANDROID_DIRECTORY_MOVIES;
            // A bare name with no directory part is placed under the device's movies directory;
            // for example, "Trips" becomes that directory combined with "Trips". A path that
            // includes a directory is kept as given.
            if (string.IsNullOrEmpty(AndroidUtils.GetDirectoryName(path)))
                this.Record.path = AndroidUtils.PathCombile(rootDir, path);
            else
                this.Record.path = path;
            this.Record.title = System.IO.Path.GetFileName(path);
            // Id 3 means camera here and in the node constructor. Other locally created folders
            // start at id 0 until a save assigns one.
            if (category == MediaFolderCategory.Camera)
                this.Record.id = 3;

            this.category = category;
            this.attrs = attrs;
            movies = new VideoList(this);
        }

        internal VideoFolder(VideoManager owner, MediaFolderNode node, string path, MediaFolderCategory category)
        {
            this.owner = owner;
            this.Record.FromNode(node, path);
            // Loaded folders take their category and attributes from the id alone. Id 3 allows
            // only reading and deleting; any other id allows read, write, insert and delete.
            if (this.Record.id == 3)
            {
                this.category = MediaFolderCategory.Camera;
                attrs = MediaAttributes.ReadOnly
                    | MediaAttributes.ALLOWREAD
                    | MediaAttributes.ALLOWDELETE;
            }
            else
            {
                this.category = MediaFolderCategory.None;
                attrs = MediaAttributes.ALLOWREAD
                    | MediaAttributes.ALLOWWRITE
                    | MediaAttributes.ALLOWINSERT
                    | MediaAttributes.ALLOWDELETE;
            }
            movies = new VideoList(this);
        }

        /// <summary>
        /// Sets or clears only the NEWADDED bit and leaves the other attribute bits unchanged.
        /// </summary>
        public void SetNewAdded(bool newAdded)
        {
            if (newAdded)
                attrs |= MediaAttributes.NEWADDED;
            else
                attrs &= ~MediaAttributes.NEWADDED;
        }

        internal VideoManager Owner
        {
            get { return owner; }
        }

        #region IVideoFolder 成员
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        public int Id
        {
            get { return this.Record.id; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set
            {
                // Renaming also rewrites the last path segment. For example, if GetDirectoryName
                // gives "/sdcard/Movies" for "/sdcard/Movies/Old", the title "New" yields
                // "/sdcard/Movies/New". An equal title changes nothing.
                if (value != this.Record.title)
                {
                    this.Record.title = value;
                    Record.path = AndroidUtils.GetDirectoryName(Record.path) + "/" + value;
                }
            }
        }

        public string Path
        {
            get { return this.Record.path; }
        }

        public MediaFolderCategory Category
        {
            get { return this.category; }
        }

        public bool IsNewAdded
        {
            get
            {
                return (attrs & MediaAttributes.NEWADDED) == MediaAttributes.NEWADDED;
            }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        #endregion

        public VideoList Items
        {
            get { return movies; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return movies; }
        }

        #region IVideoFolder 成员


        public IAsyncTask GetThumbnail(Stream stream, Size imageSize, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // GetSaveTask may return null when there is nothing to send. A task is started on the
            // owner's session only when one exists, and the result, null or not, is returned.
            var task = GetSaveTask(completed, userState);
            if(task != null)
                task.Start(owner.Session);
            return task;
        }

        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = null;
            switch (ItemState)
            {
                case DataItemState.Added:
                    {
                        task = GetSaveTask(FileAction.add
                            , new IQResponseEventHandler(OnSaveChanged)
                            , completed
                            , userState);
                        break;
                    }
                case DataItemState.Deleted:
                    {
                        // Id 0 means no load or save ever gave the folder an id. The deletion is
                        // therefore accepted locally and completed is called at once with Success,
                        // without sending anything.
                        if (this.Id != 0)
                        {
                            task = GetSaveTask(FileAction.remove
                                , new IQResponseEventHandler(OnDeleted)
                                , completed
                                , userState);
                        }
                        else
                        {
                            AcceptChanges();
                            if (completed != null) completed(
                                this, new SyncItemCompletedEventArgs(userState,
                                this, SyncResult.Success, 0, string.Empty, SyncItemAction.Delete));
                        }
                        break;
                    }

                case DataItemState.Modified:
                    {
                        // A Modified folder with id 0 produces no task, and neither does any state
                        // not listed in this switch.
                        if (this.Id != 0)
                        {
                            task = GetSaveTask(FileAction.update
                                , new IQResponseEventHandler(OnSaveChanged)
                                , completed
                                , userState);
                        }
                        break;
                    }
            }
            return task;
        }

        private IQQueryTask GetSaveTask(FileAction action
            , IQResponseEventHandler response
            , SyncItemCompletedHandler completed
            , object userState)
        {
            // Every action targets the current Path, so a renamed folder is saved under its new
            // path.
            IQPacket packet = new IQPacket(IQPacketType.set,
                new CreateFileQuery(action, Path, true));
            return new DataItemIQQueryTask(this, packet, response, completed, userState);
        }


        private void OnSaveChanged(object sender, IQResponseEventArgs e)
        {
            // A successful add or update sets the id to a random value from 1 to Int32.MaxValue -
            // 1. Keeping it nonzero lets later deletes and updates build tasks. The shared static
            // Random is locked because Random is not thread-safe.
            lock (idRandom)
            {
                this.Record.id = idRandom.Next(1, Int32.MaxValue);
            }
        }


        private void OnDeleted(object sender, IQResponseEventArgs e)
        {
        }
    }

}
