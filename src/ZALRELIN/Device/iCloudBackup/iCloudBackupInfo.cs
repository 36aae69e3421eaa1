using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using Syromex.IOSDatabase.Photos;
using FileList = Google.ProtoBuf.FileList;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// A downloaded iCloud backup folder and the details of the phone it came from. Each file of
    /// the phone is stored flat in the folder under the hex SHA-1 of "Domain-relative/path" (the
    /// file id of its FileList record). FileList.pb lists the downloaded files: FileList records,
    /// each prefixed by its length (field 1 of a repeated list). Images and videos of apps lie in
    /// AppPhotos/&lt;app&gt;/ and AppVideos/&lt;app&gt;/.
    /// </summary>
    public class iCloudBackupInfo
    {
        public const string FileListName = "FileList.pb";
        const string CameraRollDomain = "CameraRollDomain";
        const string CameraRollPath = "Media/DCIM/";

        private string filePath;
        private List<PBFileRecord> photoFileRecords = new List<PBFileRecord>();

        public iCloudBackupInfo(string path)
        {
            this.filePath = path;
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public string UUID { get; set; }

        public Version Version { get; set; }

        public string IMEI { get; set; }

        public string DisplayName { get; set; }

        public string SerialNumber { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// The backup's time as a name safe in a path; the title of the folder of its photos and videos.
        /// </summary>
        public string BackupTime { get; set; }

        public iCloudBackupDevice BackupDevice { get; set; }

        /// <summary>
        /// The local path of a phone file, e.g. ("HomeDomain", "Library/Calendar/Calendar.sqlitedb").
        /// </summary>
        public string GetFilePath(string domain, string relativePath)
        {
            return Path.Combine(filePath, IOSUtils.GetFileSHA1(domain + "-" + relativePath));
        }

        public string CalendarDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/Calendar/Calendar.sqlitedb"); }
        }

        public string PhotoDBFullPath
        {
            get { return GetFilePath(CameraRollDomain, "Media/PhotoData/Photos.sqlite"); }
        }

        /// <summary>
        /// The local path of a photo the photo database names relative to the Media folder, e.g.
        /// "DCIM/100APPLE/IMG_0001.JPG".
        /// </summary>
        public string GetPhotoPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            return GetFilePath(CameraRollDomain, "Media/" + path.TrimStart('/'));
        }

        public string AppPhotoPath
        {
            get { return Path.Combine(filePath, "AppPhotos"); }
        }

        public string AppVideoPath
        {
            get { return Path.Combine(filePath, "AppVideos"); }
        }

        /// <summary>
        /// The files of the last UpdatePBRecord; those of the camera roll are marked isPhoto.
        /// </summary>
        public List<PBFileRecord> PhotoFileRecords
        {
            get { return photoFileRecords; }
        }

        /// <summary>
        /// Reads FileList.pb again; without it the list is empty.
        /// </summary>
        public void UpdatePBRecord()
        {
            List<PBFileRecord> records = new List<PBFileRecord>();
            string listPath = Path.Combine(filePath, FileListName);
            if (File.Exists(listPath))
            {
                using (Stream stream = File.OpenRead(listPath))
                {
                    foreach (FileList file in Serializer.DeserializeItems<FileList>(stream, PrefixStyle.Base128, 1))
                    {
                        if (file.IsDirectory != 0)
                        {
                            continue;
                        }
                        bool cameraRoll = file.DomainName == CameraRollDomain
                            && file.FilePath.StartsWith(CameraRollPath, StringComparison.OrdinalIgnoreCase);
                        records.Add(new PBFileRecord
                        {
                            name = Path.GetFileName(file.FilePath),
                            isPhoto = cameraRoll,
                            localfilepath = Path.Combine(filePath, file.PostSHA1)
                        });
                    }
                }
            }
            photoFileRecords = records;
        }
    }
}
