/*
 * Provides file access on an Android device over its session. Stream and file transfers and
 * thumbnails are handed to the device's TransferCoordinator, while metadata, rename, delete and
 * listing operations send requests through FileOperator and most of them block until done.
 * Listings collect paged responses: a LoadFilesState is passed as the user state, and OnLoadFiles
 * appends each page to it. Media type is decided from the file extension against three static
 * tables, and device paths use '/' as the separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class FileManager : IFileManager, IUpdateDirectoryUserID
    {
        private AndroidDevice device;

        /// <summary>
        /// Per-call accumulator for listings: the listed path, the growing result list, and the
        /// latest response args, so the caller can inspect the error after the wait.
        /// </summary>
        class LoadFilesState
        {
            public LoadFilesState(string path, List<AndroidFileInfo> files)
            {
                this.path = path;
                this.files = files;
            }
            public string path;
            public List<AndroidFileInfo> files;
            /// <summary>
            /// Overwritten on every page callback, including error ones, so it holds the final
            /// state once the wait returns.
            /// </summary>
            public IQResponseEventArgs e;
        }

        internal FileManager(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Entries are upper-case without the dot, matching how CheckMediaType normalizes. 3GP
        /// appears in both the video and audio tables, and since audio is checked first, clip.3gp
        /// is classed as audio.
        /// </summary>
        public static string[] VideoFileExtensions = new string[]{
			"MP4", /*.mp4，*/
            "3GP", /*.3gp，*/
            "MPEG", /*.mpeg，*/
            "MPG", /*.mpg，*/
            "DAT", /*.dat，*/
            "AVI", /*.avi，*/
            "MOV", /*.mov，*/
            "ASF",/*.asf，*/
            "WMV", /*.wmv，*/
            "VOB", /*.vob，*/
            "MKV", /*.mkv，*/
            "FLV", /*.flv，*/
            "F4V", /*.f4v，*/
            "RM",  /*.rm，*/
            "RMVB",/*.rmvb，*/
            "MOD", /*.mod，*/
            "MTS", /*.mts，*/
            "M2TS", /*.m2ts，*/
            "M2T", /*.m2t，*/
            "TP", /*.tp，*/
            "TRP", /*.trp，*/
            "TS",  /*.ts，*/
            "H.264",/*.h.264，*/
            "M4V" /*.m4v.*/};

        public static string[] AudioFileExtensions = new string[]{
			"AAC", /*.aac，*/
            "AC3", /*.ac3，*/
            "APE", /*.ape，*/
            "AIF", /*.aif，*/
            "AIFF", /*.aiff，*/
            "AMR", /*.amr，*/
            "AU", /*.au，*/
            "FLAC", /*.flac，*/
            "M3U", /*.m3u，*/
            "M4A", /*.m4a，*/
            "MKA", /*.mka，*/
            "MPA", /*.mpa，*/
            "MP2", /*.mp2，*/
            "MP3", /*.mp3，*/
            "OGG", /*.ogg，*/
            "WAV", /*.wav，*/
            "WMA", /*.wma，*/
            "3G2", /*.3g2，*/
            "3GP", /*.3gp，?音视频合成*/
            "RA", /*.ra，*/
            "RAM" /*.ram.*/};

        public static string[] ImageFileExtensions = new string[]{
			"JPG", /*.jpg，*/
            "JPEG", /*.jpeg，*/
            "BMP", /*.bmp，*/
            "PNG", /*.png，*/
            "TIF", /*.tif，*/
            "ICO" /*.ico.*/};

        #region IFileManager 成员

        public IAsyncTask WriteFile(string deviceFile, Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            return device.TransferCoord.AddSendTask(sourceStream, deviceFile, false, completed, userState);
        }

        public IAsyncTask ReadFile(string deviceFile, Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return device.TransferCoord.AddReceiveTask(deviceFile, destStream, false, completed, userState);
        }

        public IAsyncTask ReadFile(string deviceFile, string destFile, SyncCompletedHandler completed, object userState)
        {
            return device.TransferCoord.AddReceiveFileTask(deviceFile, destFile, completed, userState);
        }

        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            return AndroidFileStream.Create(device, deviceFile, mode, options, 60000, null, null);
        }

        public MediaType CheckMediaType(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return MediaType.none;
            }
            // Example: Photo.jpeg gives JPEG, which matches the image table. A name with no
            // extension gives an empty string and returns none.
            string fileExt = System.IO.Path.GetExtension(fileName).TrimStart(new char[] { '.' }).ToUpper();
            if (Array.Exists(FileManager.AudioFileExtensions, (item) => { return item == fileExt; }))
            {
                return MediaType.audio;
            }
            if (Array.Exists(FileManager.VideoFileExtensions, (item) => { return item == fileExt; }))
            {
                return MediaType.video;
            }
            if (Array.Exists(FileManager.ImageFileExtensions, (item) => { return item == fileExt; }))
            {
                return MediaType.image;
            }
            return MediaType.none;
        }

        public IAsyncTask GetThumbnail(Stream stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // Unknown extensions still request a thumbnail, with the none thumbnail type.
            MediaType mediaType = this.CheckMediaType(path);
            ThumbnailType thumbType;
            switch (mediaType)
            {
                case MediaType.audio:
                    thumbType = ThumbnailType.audio;
                    break;
                case MediaType.video:
                    thumbType = ThumbnailType.video;
                    break;
                case MediaType.image:
                    thumbType = ThumbnailType.image;
                    break;
                default:
                    thumbType = ThumbnailType.none;
                    break;
            }
            return this.TransferCoord.AddReceiveThumbnailTask(0, resolution, path, stream, false, thumbType, completed, userState);
        }
     
        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            // Pages hold 50 entries, and OnLoadSearchFiles turns each page into a list of paths
            // for pageCompleted.
            return FileOperator.RequestSearch(device.Session, 50, path, key, OnLoadSearchFiles,
                pageCompleted, callback, userState);
        }

        public bool Delete(string path)
        {
            // Blocks for up to 60 seconds and returns the wait result; Rename uses a 20 second
            // limit.
            IAsyncTask taskResult = FileOperator.DeleteFile(device.Session, path, null);
            return taskResult.WaitDone(60000);
        }
 
        public bool Rename(string ExistingFileName, string FileName)
        {
            IAsyncTask taskResult = FileOperator.RenameFile(device.Session, ExistingFileName, FileName, null);
            return taskResult.WaitDone(20000);
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            // Does not block. The copy flag selects the copy or move action of a single
            // CopyFileQuery.
            return device.Session.SendIQPacket(new IQPacket(IQPacketType.set, 
                new CopyFileQuery(copy ? FileAction.copy : FileAction.move, srcFileName, destFileName)), completed, userState);
        }

        /// <summary>
        /// True only when the device returns an item that reports isexists.
        /// </summary>
        public bool Exists(string path)
        {
            return this.GetFileInfo(path) != null;
        }

        public string GetFileMd5(string path)
        {
            string md5 = string.Empty;
            // The lambda writes md5 only for a successful response, so a failure or timeout
            // returns the empty string.
            IQResponseEventHandler rspEvent = (sender, e) =>
            {
                if (e.State == IQResponseType.response)
                {
                    FileMd5Response md5Response = e.GetResponse<FileMd5Response>();
                    md5 = md5Response.MD5;
                }
            };
            IAsyncTask task = FileOperator.GetFileMd5(device.Session, path, rspEvent);
            bool bOk = task.WaitDone(60000);
            return md5;
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            IIQAsyncResult task = FileOperator.GetFileInfo(device.Session, path, null);
            // Waits without a timeout. A failed request, a missing item or isexists false all
            // return null.
            if (task.WaitDone())
            {
                FilePropResponse response = task.Response.GetResponse<FilePropResponse>();
                if (response.item != null && response.item.isexists)
                {
                    return new AndroidFileInfo(response.item);
                }
            }
            return null;
        }

        public long FileSize(string path)
        {
            IDeviceFileInfo fileInfo = this.GetFileInfo(path);
            if (fileInfo != null)
            {
                return fileInfo.Length;
            }
            else
            {
                // -1 marks a missing path, keeping 0 available for empty files.
                return -1;
            }
        }

        public bool CreateDirectory(string path)
        {
            IIQAsyncResult task = FileOperator.CreateDirectory(device.Session, path, null, null, null);
            return task.WaitDone();
        }

        public IIQAsyncResult CreateDirectory(string path, IQResponseEventHandler response, SyncCompletedHandler completed, object userState)
        {
            IIQAsyncResult task = FileOperator.CreateDirectory(device.Session, path, response, completed, userState);
            return task;
        }

        public bool UpdateDirectoryUserId(int uid, string path)
        {
            IIQAsyncResult task = FileOperator.UpdateDirectoryUserID(device.Session, uid, path, null); 
            return task.WaitDone();
        }

        public bool DeleteDirectory(string path)
        {
            return DeleteDirectory(path, true);
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            // Non-recursive deletion refuses, returning false, when the directory has any entry.
            // Otherwise the same delete request used for files is sent.
            if (!recursive)
            {
                IDeviceFileInfo[] files = this.GetFileAndDirectories(path);
                if (files != null && files.Length > 0)
                {
                    return false;
                }
            }
            IIQAsyncResult task = FileOperator.DeleteFile(device.Session, path, null);
            return task.WaitDone();
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            List<AndroidFileInfo> files = new List<AndroidFileInfo>();
            LoadFilesState state = new LoadFilesState(path, files);
            // Requests files only, 50 per page. After a failed wait, only ErrorCode 6 throws
            // MobileIOException; any other failure returns whatever pages arrived, possibly none.
            IIQAsyncResult task = FileOperator.GetFiles(device.Session, 50, path, FileSearchOption.file, false, 
                OnLoadFiles, null, null, state);
            if (task.WaitDone() == false)
            {
                if (state.e != null && state.e.ErrorCode == 6)
                {
                    throw new MobileIOException(state.e.ErrorText, state.e.ErrorCode);
                }
            }
            return files.ToArray();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            List<AndroidFileInfo> files = new List<AndroidFileInfo>();
            LoadFilesState state = new LoadFilesState(path, files);
            // Same flow as GetFiles, but lists directories and passes true for the flag that
            // GetFiles passes as false.
            IIQAsyncResult task = FileOperator.GetFiles(device.Session, 50, path, 
                FileSearchOption.dir, true, OnLoadFiles, null, null, state);
            if (task.WaitDone() == false)
            {
                if (state.e != null && state.e.ErrorCode == 6)
                {
                    throw new MobileIOException(state.e.ErrorText, state.e.ErrorCode);
                }
            }
            return files.ToArray();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            List<AndroidFileInfo> files = new List<AndroidFileInfo>();
            LoadFilesState state = new LoadFilesState(path, files);
            IIQAsyncResult task = FileOperator.GetFiles(device.Session, 50, path, 
                FileSearchOption.all, true, OnLoadFiles, null, null, state);
            if (task.WaitDone() == false)
            {
                if (state.e != null && state.e.ErrorCode == 6)
                {
                    throw new MobileIOException(state.e.ErrorText, state.e.ErrorCode);
                }
            }
            return files.ToArray();
        }

        void OnLoadFiles(object sender, IQResponseEventArgs e)
        {
            // Called once per page with the LoadFilesState supplied by the caller; each entry is
            // built relative to state.path and appended.
            LoadFilesState state = (LoadFilesState)e.UserState;
            state.e = e;
            if (e.State == IQResponseType.response)
            {
                FileResponse response = e.GetResponse<FileResponse>();
                if (response.items != null)
                {
                    foreach (FileResponse.FileNode item in response.items)
                    {
                        AndroidFileInfo fileInfo = new AndroidFileInfo(item, state.path);
                        state.files.Add(fileInfo);
                    }
                }
            }
        }

        void OnLoadSearchFiles(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                FileSearchResponse response = e.GetResponse<FileSearchResponse>();
                if (response.items != null)
                {
                    // The paths are published through e.PageItems so the page handler receives
                    // only the paths.
                    System.Collections.ArrayList items = new System.Collections.ArrayList();
                    foreach (FileSearchResponse.SearchFileNode item in response.items)
                    {
                        items.Add(item.path);
                    }
                    e.PageItems = items;
                }
            }
        }

        public bool IsDirectory(string path)
        {
            IDeviceFileInfo fileInfo = this.GetFileInfo(path);
            if (fileInfo != null)
            {
                // A missing path reports false, the same as a file.
                return fileInfo.IsFolder;
            }
            return false;
        }

        public TransferCoordinator TransferCoord
        {
            get { return device.TransferCoord; }
        }
        /// <summary>
        /// One stateless instance is shared by all managers, since it only combines paths and
        /// reports '/'.
        /// </summary>
        private static DevicePath devicePath = new DevicePath();
        public IDevicePath Path
        {
            get
            {
                return devicePath;
            }
        }
        #endregion

        class DevicePath : IDevicePath
        {
            public DevicePath()
            {
            }

            public string Combine(string path1, string path2)
            {
                return AndroidUtils.PathCombile(path1, path2);
            }

            public char DirectorySeparatorChar
            {
                get
                {
                    return '/';
                }
            }
        }
    }
}
