/*
 * Keeps one folder of videos: id, path, category and a title taken from the last path segment.
 * Each folder owns a video list created with the folder as its parent. Folder ids are handed out
 * by the folder list when it creates the folder. Accepting the folder's changes cascades to its
 * list.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A folder of videos; accepting its changes accepts those of its videos too.
    /// </summary>
    class VideoFolder : DeviceObject<VideoFolder.VideoFolderRecord>, IVideoFolder
    {
        private VideoManager owner;
        private VideoList list;

        public VideoFolder(VideoManager owner, long id, string path, MediaFolderCategory category)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            Record.id = id;
            Record.path = path;
            // The title is the last path segment, so "C:\Backup\DCIM" gives "DCIM". A path ending
            // in a separator gives an empty title.
            Record.title = System.IO.Path.GetFileName(path);
            Record.category = category;
        }

        public override void AcceptChanges()
        {
            base.AcceptChanges();
            // The folder's own state is accepted first, then every video in its list.
            list.AcceptChanges();
        }

        public VideoManager Owner
        {
            get { return owner; }
        }

        public VideoList Items
        {
            get { return list; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return list; }
        }

        /// <summary>
        /// Returns the long id boxed as an object.
        /// </summary>
        public object Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Path
        {
            // Path has no setter, so only Title can change after construction.
            get { return Record.path; }
        }

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public IAsyncTask GetThumbnail(Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            // No thumbnail is produced for a folder; null is returned.
            return null;
        }

        internal class VideoFolderRecord : DataRecord
        {
            public long id;
            public string title;
            public string path;
            public MediaFolderCategory category;
        }
    }
}
