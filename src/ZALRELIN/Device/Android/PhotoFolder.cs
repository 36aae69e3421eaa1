/*
 * Represents one picture folder on an Android device as a data item whose record holds an id, a
 * title and a path, together with attribute flags and the folder's photo list. A folder is built
 * either locally from a path and category, or from a folder node sent by the device. Save and
 * GetSaveTask turn the item's pending state (added, changed or deleted) into a set IQ packet that
 * adds, updates or removes the folder on the device. A deleted folder that never got an id is
 * settled locally instead. The id 3 ties a folder to the camera category in both constructors.
 */
using System;

using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.Android
{
    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecord>,
        IPhotoFolder, IMobileItemSync
    {
        /// <summary>
        /// Local-creation shortcut: the folder gets the default flags, including NewAdded, which
        /// marks it as added by the sync plan.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, string path, MediaFolderCategory category)
            : this(owner, path, category, MediaAttributes.Authorization | MediaAttributes.Authorized |
                MediaAttributes.CanRenamed | MediaAttributes.Removable | MediaAttributes.NewAdded)
        {
        }

        internal PhotoFolder(PhotoManager owner, string path, MediaFolderCategory category, MediaAttributes attrs)
        {
            this.owner = owner;
            this.category = category;

            // Zero means the device has not assigned an id yet. GetSaveTask relies on this to tell
            // a local-only folder from one that exists on the device.
            Record.id = 0;

            // 更新文件夹路径
            string defaultPath = owner.Device.StorageInfos.ANDROID_DIRECTORY_PICTURES;
            // An empty path falls back to the device's pictures directory. A bare name with no
            // directory part is placed under that directory. Any other path is kept as given.
            if (String.IsNullOrEmpty(path))
            {
                path = defaultPath;
                Record.path = path;
            }
            else if (String.IsNullOrEmpty(AndroidUtils.GetDirectoryName(path)))
            {
                // 文件夹路径为设备中的名字
                Record.path = AndroidUtils.PathCombile(defaultPath, path);
            }
            else
            {
                Record.path = path;
            }

            // 更新文件名
            Record.title = System.IO.Path.GetFileName(path);

            // 更新相机文件夹 ID
            if (category == MediaFolderCategory.MyCamera)
            {
                // Id 3 is the value the node constructor reads back as the camera folder.
                Record.id = 3;
            }

            this.photos = new PhotoList(this);
            this.attrs = attrs;
        }

        /// <summary>
        /// Builds a folder from a device node. The node supplies the id and name, and the caller
        /// supplies the path. Unlike local folders, these never carry NewAdded at first.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, Protocols.Packets.MediaFolderNode node, string path)
        {
            this.owner = owner;
            Record.FromNode(node, path);

            // Id 3 maps to the camera folder. It gets no Removable or CanRenamed flag, so it
            // cannot be removed or renamed. Every other id is an ordinary folder that can be.
            if (Record.id == 3)
            {
                this.category = MediaFolderCategory.MyCamera;
                this.attrs = MediaAttributes.Authorized | MediaAttributes.Authorization | MediaAttributes.Extendible;
            }
            else
            {
                this.category = MediaFolderCategory.Ordinary;
                this.attrs = MediaAttributes.Authorized | MediaAttributes.Authorization | MediaAttributes.Extendible | MediaAttributes.Removable | MediaAttributes.CanRenamed;
            }

            this.photos = new PhotoList(this);
        }

        // 用于创建文件夹时候设置文件夹是否由同步计划添加
        internal void SetNewAdded(bool newAdded)
        {
            // Sets or clears only the NewAdded bit and leaves the other flags as they are.
            // PhotoManager clears it as soon as the device reports a picture in this folder.
            if (newAdded)
            {
                this.attrs |= MediaAttributes.NewAdded;
            }
            else
            {
                this.attrs &= ~MediaAttributes.NewAdded;
            }
        }

        public IAsyncTask GetThumbnail(Stream stream, Size imageSize, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Starts the task on the owner's session only when GetSaveTask returned one. A null result
        /// is passed back to the caller unchanged.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
                task.Start(owner.Session);
            return task;
        }

        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = null;
            // Added always produces an add packet. Changed produces an update packet only when Id
            // is non-zero. Deleted produces a remove packet only when Id is non-zero. Any other
            // state, or Changed with Id 0, yields null and sends nothing.
            switch (ItemState)
            {
                case DataItemState.Deleted:
                    if (Id != 0)
                    {
                        task = GetSaveTask(Protocols.Packets.FileAction.remove,
                            new Protocols.Packets.IQResponseEventHandler(OnDeleted), completed, userState);
                    }
                    else
                    {
                        // The device never had this folder, so the deletion is accepted locally.
                        // The completion handler runs at once with Success and Removed, and null
                        // is returned.
                        AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(
                                userState, this, SyncResult.Success, 0, string.Empty, SyncItemAction.Removed));
                    }
                    break;
                case DataItemState.Added:
                    task = GetSaveTask(Protocols.Packets.FileAction.add,
                        new Protocols.Packets.IQResponseEventHandler(OnSaveChanged), completed, userState);
                    break;
                case DataItemState.Changed:
                    if (Id != 0)
                    {
                        task = GetSaveTask(Protocols.Packets.FileAction.update,
                            new Protocols.Packets.IQResponseEventHandler(OnSaveChanged), completed, userState);
                    }
                    break;

            }
            return task;
        }

        private IQQueryTask GetSaveTask(Protocols.Packets.FileAction action, Protocols.Packets.IQResponseEventHandler response,
            SyncItemCompletedHandler completed, object userState)
        {
            // Every action goes out as a set packet whose query carries the action and the
            // folder's current Path. A rename therefore sends the path that the Title setter
            // rebuilt.
            Protocols.Packets.IQPacket packet = new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.set,
                        new Protocols.Packets.CreateFileQuery(action, this.Path, true));
            return new DataItemIQQueryTask(this, packet, response, completed, userState);
        }

        private void OnSaveChanged(object sender, Protocols.Packets.IQResponseEventArgs e)
        {
            // 手机能够将新的文件夹信息反馈给 UI，UI 获取信息然后赋值给 ID。这样花费时间可能比较多，因此 UI 没有
            // 及时更新 Id，如果同步计划继续进行，可能发生错误
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next(1, Int32.MaxValue);
        }

        private void OnDeleted(object sender, Protocols.Packets.IQResponseEventArgs e)
        {
        }

        #region IBaseMediaFolder Members

        internal PhotoManager Owner
        {
            get { return this.owner; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public int Id
        {
            get { return Record.id; }
            // The null check lets the setter be called safely before the record exists. The getter
            // has no such check.
            set 
            { 
                if (Record != null)
                    Record.id = value; 
            }
        }

        public string Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                // Renaming keeps the parent directory and swaps the last path part. For example, a
                // parent of "/x/Pictures" with the new title "Trip" gives the path
                // "/x/Pictures/Trip". An equal title leaves both fields untouched.
                if (value != Record.title)
                {
                    Record.title = value;
                    Record.path = AndroidUtils.GetDirectoryName(Record.path) + '/' + value;
                }
            }
        }

        public MediaFolderCategory Category
        {
            get { return category; }
        }

        public string Path
        {
            get { return Record.path; }
            set { Record.path = value; }
        }

        // 如果同步计划添加，返回 true
        public bool IsNewAdded
        {
            // True only while the NewAdded bit is set, that is, while the folder is one added by
            // the sync plan that the device has not yet reported.
            get { return ((attrs & MediaAttributes.NewAdded) == MediaAttributes.NewAdded); }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        #endregion

        PhotoManager owner;
        MediaFolderCategory category;
        MediaAttributes attrs;

        PhotoList photos;
        public PhotoList Items
        {
            get { return photos; }
        }
        IPhotoList IPhotoFolder.Items
        {
            get { return photos; }
        }

        public class FolderRecord : DataRecord
        {
            public int id;
            public string title;
            public string path;

            public FolderRecord()
            {
            }

            /// <summary>
            /// Copies the id and name from the node, but takes the path from the argument, because
            /// the caller derives it from an image path.
            /// </summary>
            public void FromNode(Protocols.Packets.MediaFolderNode node, string path)
            {
                this.id = node.id;
                this.title = node.name;
                this.path = path;
            }
        }
    }
}
