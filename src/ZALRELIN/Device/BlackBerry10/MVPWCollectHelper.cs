/*
 * Gathers photo, audio, voice-memo and video file paths from a media tree at "M/media" under the
 * given root, and sorts files into kinds by their extension. Each public Get method resets its own
 * list and then scans several source folders through UpdateList. UpdateList classifies each file
 * and hands it to AddToList, which drops files of 1024 bytes or less. AddToList then either
 * records the original path or copies a renamed file into one of the staging folders the
 * constructor creates. The documents-folder listing is cached in otherFileList and reused across
 * calls, and the array properties read the lists, so the matching Get method must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
namespace ZALRELIN.Device.BlackBerry10
{
    public class MVPWCollectHelper
    {
        /// <summary>
        /// Result lists, each replaced with a new instance by its Get method; AddToList writes into
        /// them, so it must only be reached for a kind whose list has already been created.
        /// </summary>
        private List<string> photoList;
        private List<string> musicList;
        private List<string> videoList;
        private List<string> voiceMemoList;
        /// <summary>
        /// Base of every scanned and staging folder; it must be set before CreateDirectory runs,
        /// since all other folders are derived from it.
        /// </summary>
        private string mediaRootPath;
        /// <summary>
        /// Staging folders that receive copies of files whose converted name differs from the
        /// original; CreateDirectory sets and creates them.
        /// </summary>
        private string newPhotoPath;
        private string newMusicPath;
        private string newVideoPath;
        private string rootPath;
        /// <summary>
        /// Cached recursive listing of the documents folder, shared by all three Get methods and
        /// rebuilt only while it is null or empty.
        /// </summary>
        private List<FileInfo> otherFileList;
        /// <summary>
        /// Semicolon-separated extension lists, matched with string.Contains against the lowercased
        /// file extension, so ".JPG" becomes ".jpg" and matches.
        /// </summary>
        public string photoFormat = ".bmp;.jpg;.jpeg;.gif;.png;.tif;.tiff;";
        public string audioFormat = ".mp3;.aac;.ac3;.ape;.aif;.aiff;.amr;.au;.flac;.m4a;.mka;.mpa;.mp2;.ogg;.wav;.wma;.3g2;.m4r;.cue;.m4b";
        public string videoFormat = ".mp4;.m4v;.3gp;.mpeg;.mpg;.dat;.avi;.mov;.asf;.wmv;.vob;.mkv;.flv;.3gs";
        public MVPWCollectHelper(string rootPath)
        {
            this.rootPath = rootPath;
            mediaRootPath = Path.Combine(rootPath, "M/media");
            CreateDirectory();
        }

        /// <summary>
        /// Creates the staging folders up front so AddToList can copy into them without checking;
        /// folders that already exist are left as they are.
        /// </summary>
        private void CreateDirectory()
        {
            newPhotoPath = Path.Combine(mediaRootPath, "NewPhoto");
            newMusicPath = Path.Combine(mediaRootPath, "NewAudio");
            newVideoPath = Path.Combine(mediaRootPath, "NewVideo");
            if (!Directory.Exists(newPhotoPath))
            {
                Directory.CreateDirectory(newPhotoPath);
            }
            if (!Directory.Exists(newMusicPath))
            {
                Directory.CreateDirectory(newMusicPath);
            }
            if (!Directory.Exists(newVideoPath))
            {
                Directory.CreateDirectory(newVideoPath);
            }
        }

        /// <summary>
        /// Builds the audio list from the music folder (recursively), then from audio files in
        /// documents, then, when addVoiceMemo is true, from the top-level audio files of the voice
        /// folder. Voice memos are collected in voiceMemoList and appended to the end of musicList,
        /// so both lists hold them afterwards.
        /// </summary>
        public List<string> GetMusics(bool addVoiceMemo)
        {
            Trace.WriteLine("<MT_BB> start get musicList...");
            // Both lists are reset so repeated calls do not accumulate entries; voiceMemoList is
            // reset even when addVoiceMemo is false, which leaves VoiceMemoArray empty.
            musicList = new List<string>();
            voiceMemoList = new List<string>();
            string musicRootPath = Path.Combine(mediaRootPath, "music");
            if(Directory.Exists(musicRootPath))
            {
                DirectoryInfo dir = new DirectoryInfo(musicRootPath);
                FileInfo[] musicFiles = dir.GetFiles("*",SearchOption.AllDirectories);
                // Only the audio flag is set, so photos and videos found under music are skipped.
                UpdateList(musicFiles,false,false,true);
            }
            else
            {
                Trace.WriteLine("<MT_BB>GetMusics path does not exist: " + musicRootPath);
            }
            AddTooLongPathFile(true, false, false);
            if (addVoiceMemo)
            {
                string voiceRootPath = Path.Combine(mediaRootPath, "voice");
                if (Directory.Exists(voiceRootPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(voiceRootPath);
                    FileInfo[] voiceList = dir.GetFiles("*", SearchOption.TopDirectoryOnly);
                    foreach (FileInfo file in voiceList)
                    {
                        string newFileName = BlackBerry10Utils.ConvertFileName(file.Name);
                        // Voice files bypass UpdateList and need only an audio extension; type 3
                        // copies renamed files into the audio staging folder but records them in
                        // voiceMemoList.
                        if (audioFormat.Contains(file.Extension.ToLower()))
                        {
                            AddToList(3, file, newFileName);
                        }
                    }
                    musicList.AddRange(voiceMemoList);
                }
                else
                {
                    Trace.WriteLine("<MT_BB>GetMusics path does not exist: " + musicRootPath);
                }
            }

            Trace.WriteLine("<MT_BB> end get musicList..." + musicList.Count);
            return musicList;
        }

        /// <summary>
        /// Collects photos in a fixed order: documents, the top level of camera, the photos folder
        /// recursively, then the optional wallpapers. That order is the order of the returned list.
        /// </summary>
        public List<string> GetPhotos(bool addWallPaper)
        {
            Trace.WriteLine("<MT_BB> start get photoList...");
            photoList = new List<string>();
            AddTooLongPathFile(false, false, true);
            AddCamera(true,false);
            AddSyncPhotos();
            if (addWallPaper)
            {
                AddWallPapers();
            }
            Trace.WriteLine("<MT_BB> end get photoList..." + photoList.Count);
            return photoList;
        }

        /// <summary>
        /// Collects videos from the top level of the camera folder, then from documents, then from
        /// the videos folder recursively.
        /// </summary>
        public List<string> GetVideos()
        {
            Trace.WriteLine("<MT_BB> start get videoList...");
            videoList = new List<string>();
            AddCamera(false, true);
            AddTooLongPathFile(false, true, false);
            string videoRootPath = Path.Combine(mediaRootPath, "videos");
            if (Directory.Exists(videoRootPath))
            {
                DirectoryInfo dir = new DirectoryInfo(videoRootPath);
                FileInfo[] videoFiles = dir.GetFiles("*",SearchOption.AllDirectories);
                UpdateList(videoFiles, false, true, false);
            }
            else
            {
                Trace.WriteLine("<MT_BB>GetVideos path does not exist: " + videoRootPath);
            }
           
            Trace.WriteLine("<MT_BB> end get videoList..." + videoList.Count);
            return videoList;
        }

        /// <summary>
        /// Scans the cached documents listing for the requested kinds; each Get method passes only
        /// its own flag, because AddToList writes into a list that another Get method may not have
        /// created yet.
        /// </summary>
        private void AddTooLongPathFile(bool addAudio,bool addVideo,bool addPhoto)
        {
            // A missing documents folder leaves the cache empty, so the folder is checked again on
            // the next call.
            if (otherFileList == null || otherFileList.Count == 0)
            {
                otherFileList = new List<FileInfo>();
                string documentsPath = Path.Combine(mediaRootPath, "documents");
                if (Directory.Exists(documentsPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(documentsPath);
                    otherFileList.AddRange(dir.GetFiles("*", SearchOption.AllDirectories));
                }
                else
                {
                    Trace.WriteLine("<MT_BB>AddTooLongPathFile path does not exist: " + documentsPath);
                }
            }
            UpdateList(otherFileList.ToArray(),addPhoto,addVideo,addAudio);
        }

        /// <summary>
        /// Wallpapers stored with a ".jpgp" extension are copied beside themselves with ".jpg"
        /// instead, so a.jpgp gives a.jpg and overwrites any existing a.jpg. The copy is added
        /// directly, without the size or duplicate checks of AddToList, and other extensions in
        /// this folder are ignored.
        /// </summary>
        private void AddWallPapers()
        {
            string wallPaperPath = Path.Combine(mediaRootPath, "protected_media/wallpaper");
            if (Directory.Exists(wallPaperPath))
            {
                DirectoryInfo dir = new DirectoryInfo(wallPaperPath);
                FileInfo[] wallPapers = dir.GetFiles("*",SearchOption.AllDirectories);
                foreach (FileInfo file in wallPapers)
                {
                    if (file.Extension.ToLower() == ".jpgp")
                    {
                        string newFile = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(file.FullName) + ".jpg");
                        File.Copy(file.FullName, newFile, true);
                        photoList.Add(newFile);
                    }
                }
            }
            else
            {
                Trace.WriteLine("<MT_BB>AddWallPapers path does not exist: " + wallPaperPath);
            }
        }
        private void AddSyncPhotos()
        {
            string syncPhotoPath = Path.Combine(mediaRootPath, "photos");
            if (Directory.Exists(syncPhotoPath))
            {
                DirectoryInfo dir = new DirectoryInfo(syncPhotoPath);
                FileInfo[] photoList = dir.GetFiles("*",SearchOption.AllDirectories);
                UpdateList(photoList, true, false, false);
            }
            else
            {
                Trace.WriteLine("<MT_BB>AddSyncPhotos path does not exist: " + syncPhotoPath);
            }
        }

        /// <summary>
        /// Reads only the top level of the camera folder, unlike the recursive scans elsewhere.
        /// </summary>
        private void AddCamera(bool addPhoto,bool addVideo)
        {        
            string cameraPath = Path.Combine(mediaRootPath, "camera");
            if (Directory.Exists(cameraPath))
            {
                DirectoryInfo dir = new DirectoryInfo(cameraPath);
                FileInfo[] cameras = dir.GetFiles();
                UpdateList(cameras, addPhoto, addVideo, false);
            }
            else
            {
                Trace.WriteLine("<MT_BB>AddCamera path does not exist: " + cameraPath);
            }
        }

        /// <summary>
        /// Classifies each file by the first format list its extension appears in, checking photo,
        /// then video, then audio. A file whose kind was not requested is skipped rather than tried
        /// against the next list.
        /// </summary>
        private void UpdateList(FileInfo[] files,bool addPhoto,bool addVideo,bool addAudio)
        {
             foreach (FileInfo file in files)
             {
                 // The converted name is computed for every file, requested or not, and passed on
                 // so AddToList can decide whether a copy is needed.
                 string newFileName = BlackBerry10Utils.ConvertFileName(file.Name);
                 string extension = file.Extension.ToLower();
                 if (photoFormat.Contains(extension))
                 {
                     if (addPhoto)
                     {
                         AddToList(1,file, newFileName);
                     }
                 }
                 else if (videoFormat.Contains(file.Extension.ToLower()))
                 {
                     if (addVideo)
                     {
                         AddToList(4, file, newFileName);
                     }
                 }
                 else if (audioFormat.Contains(extension))
                 {
                     if(addAudio)
                     {
                        AddToList(2, file, newFileName);
                     }
                 }  
             }   
        }

        /// <summary>
        /// Records one file in the list for mediaType (1 photo, 2 music, 3 voice memo, 4 video),
        /// with voice memos sharing the audio staging folder. Files of 1024 bytes or less are
        /// dropped: a 1024-byte file is skipped and a 1025-byte file is kept.
        /// </summary>
        private void AddToList(int mediaType,FileInfo file, string newName)
        {
            if (file.Length <= 1024)
            {
                return;
            }
            string desPath = string.Empty;
            List<string> desList = null;
            switch (mediaType)
            {
                case 1:
                    desPath = newPhotoPath;
                    desList = photoList;
                    break;
                case 2:
                    desPath = newMusicPath;
                    desList = musicList;
                    break;
                case 3:
                    desPath = newMusicPath;
                    desList = voiceMemoList;
                    break;
                case 4:
                    desPath = newVideoPath;
                    desList = videoList;
                    break;
            }
            // A file is copied only when its converted name differs and contains no '?'.
            // Otherwise, including when the conversion left a '?', the original full path is
            // recorded as it is.
            if (file.Name != newName&&!newName.Contains("?"))
            {
                // The copy overwrites a staging file of the same name, so two sources that convert
                // to one name leave the later file on disk and a single list entry. Any copy
                // failure is swallowed and the file is left out of the list.
                try
                {
                    string newFile = Path.Combine(desPath, newName);
                    File.Copy(file.FullName, newFile, true);
                    if (!desList.Contains(newFile))
                    {
                        desList.Add(newFile);
                    }
                }
                catch
                {
                }
            }
            else
            {
                // The Contains check keeps the list free of repeated paths when the same file
                // reaches AddToList twice.
                if (!desList.Contains(file.FullName))
                {
                    desList.Add(file.FullName);
                }
            }
        }

        /// <summary>
        /// Each property returns a snapshot copy of its list and throws if read before the Get
        /// method that creates that list; VoiceMemoArray is filled only by GetMusics.
        /// </summary>
        public string[] PhotoArray
        {
            get { return photoList.ToArray(); }
        }
        public string[] MusicArray
        {
            get { return musicList.ToArray(); }
        }
        public string[] VideoArray
        {
            get
            {
                return videoList.ToArray();
            }
        }
        public string[] VoiceMemoArray
        {
            get
            {
                return voiceMemoList.ToArray();
            }
        }
    }
}
