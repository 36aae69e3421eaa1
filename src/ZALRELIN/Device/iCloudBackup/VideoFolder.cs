/*
 * Groups videos under one folder of the video manager by pairing a folder record, which holds the
 * id, with a VideoList of its items. Title and Category live on the folder object itself, not in
 * the record. AcceptChanges cascades from the folder to its list, so both are committed together.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.IOS;
using ZALRELIN.Conversion;

using tunesdatabase = Syromex.iTunes.iTunesLibrary;
using track = Syromex.iTunes.Track;

namespace ZALRELIN.Device.iCloudBackup
{
    class VideoFolder : DataItem<VideoFolder.VideoFolderRecord>, IVideoFolder
    {
        private VideoManager owner;
        private VideoList list;
        /// <summary>
        /// Used for new folders: the list is created before the record's id is set, and the
        /// category goes into the auto-property.
        /// </summary>
        public VideoFolder(VideoManager owner, long id, MediaFolderCategory category)
        {
            this.owner = owner;
            list = new VideoList(this);
            Record.Id = id;
            Category = category;
        }

        /// <summary>
        /// Wraps an existing record; Title and Category keep their defaults until they are set.
        /// </summary>
        public VideoFolder(VideoManager owner, VideoFolderRecord record)
        {
            this.owner = owner;
            list = new VideoList(this);
            Record = record;
        }

        /// <summary>
        /// Commits the folder's own changes first, then its items through VideoList.AcceptChanges.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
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

        #region IVideoFolder 成员
        IVideoList IVideoFolder.Items
        {
            get { return list; }
        }
        #endregion

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// Boxes the long record id for the object-keyed interface.
        /// </summary>
        public object Id
        {
            get { return Record.Id; }
        }

        #endregion

        #region ICategorizeFolder 成员

        public IAsyncTask GetThumbnail(Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public MediaFolderCategory Category
        {
            get;
            set;
        }

        public string Path
        {
            get { return null; }
        }


        #endregion

        #region IVideoFolder 成员


        public MediaAttributes Attributes
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IMediaFolder 成员


        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IBaseFolder 成员

        public string Title
        {
            get;
            set;
        }

        #endregion

        #region var

        internal class VideoFolderRecord : DataRecord
        {
            public VideoFolderRecord()
            { }
            public long Id
            { get; set; }
        }

        #endregion
    }
}
