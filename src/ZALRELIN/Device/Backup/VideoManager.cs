/*
 * Loads and saves the video folders and their videos as a single plist, Videos.list, through the
 * device FileManager. OnLoad clears the list, rebuilds each folder and video from its record and
 * accepts them; when LoadPList returns null, the list stays empty and loading still succeeds.
 * OnSave gathers the folder records, attaches each folder's video records, and accepts the folders
 * only after a successful write. The manager also reports the video total, the supported
 * extensions, encoding parameters for the device screen, and the allowed add, delete and rename
 * operations.
 */
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class VideoManager : ReadWriteSync, IVideoManager
    {
        const string VideoListName = "Videos.list";
        BackupDevice device;
        VideoFolderList folders;
        /// <summary>
        /// SupportFileExtensions returns this shared array itself.
        /// </summary>
        static string[] supportFileExtensions = new string[] { "*", "mp4", "3gp", "m4v", "mov" , "m4p"};

        public VideoManager(BackupDevice device)
        {
            this.device = device;
            this.folders = new VideoFolderList(this);
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            VideoContent content = new VideoContent();
            content.Folders = this.folders.GetRecords<VideoFolderRecord>();
            foreach (VideoFolder folder in this.Folders)
            {
                VideoFolderRecord record = folder.Record;
                // Each folder's videos are accepted before the write, whereas the folders are
                // accepted only if the write succeeds.
                folder.Items.AcceptChanges();
                record.Items = folder.Items.GetRecords<VideoRecord>();
            }

            bool success = device.FileManager.SavePList(VideoListName, content);
            if (success)
                this.folders.AcceptChanges();

            return success;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first means a reload never keeps folders from an earlier load.
            this.folders.ListClear();
            VideoContent content = device.FileManager.LoadPList<VideoContent>(VideoListName);
            if (content != null)
            {
                foreach (VideoFolderRecord folderRecord in content.Folders)
                {
                    VideoFolder folder = new VideoFolder(this, folderRecord);
                    this.folders.ListAdd(folder);
                    // Folders and videos read from the file are accepted right after being added,
                    // before any later edits.
                    folder.AcceptChanges();

                    foreach(VideoRecord record in folderRecord.Items)
                    {
                        Video Video = new Video(folder, record);
                        folder.Items.ListAdd(Video);
                        Video.AcceptChanges();
                    }
                }
            }
            return true;
        }

        protected override bool OnClear(AsyncTask task, object userState)
        {
            this.folders.ListClear();
            return true;
        }

        public BackupDevice Device
        {
            get { return this.device; }
        }

        public IVideoFolderList Folders
        {
            get { return this.folders; }
        }

        public int VideoCount
        {
            get
            {
                // Sums the item counts of all folders: folders with 3 and 4 videos give 7, and no
                // folders give 0.
                int x = 0;
                foreach (IVideoFolder f in this.folders)
                {
                    x += f.Items.Count;
                }
                return x;
            }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize,MediaType.Video, MobilePlatformID.All);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return
                MediaCapacitability.Add
                |
                MediaCapacitability.Delete
                |
                MediaCapacitability.Rename;
            }
        }
    }
}
