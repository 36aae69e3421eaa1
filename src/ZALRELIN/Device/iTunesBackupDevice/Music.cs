/*
 * Wraps one iTunes library track as an audio item. The constructor copies the track's fields into
 * a MusicRecord, and each property afterwards either reads or writes that record or returns a
 * constant, so later changes to the Track object are not seen. Title, Artist, Album, Genre and
 * Year can be changed in the record only. File access goes through Path: Read copies the file into
 * a stream on a pool thread, and Open hands back a read-only stream.
 */
using System;
using System.Drawing;
using System.IO;
using Syromex.iTunes;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A song of the iTunes library (music mode); Path is its file, which Read copies.
    /// </summary>
    internal class Music : DeviceObject<Music.MusicRecord>, IAudio
    {
        public Music(Track track)
        {
            Record.id = track.Id;
            Record.title = track.Name;
            Record.path = track.Path;
            Record.size = track.Size;
            // TotalTime is divided by 1000.0 into a fractional Duration, so a TotalTime of 245500
            // gives 245.5.
            Record.duration = track.TotalTime / 1000.0;
            Record.addedTime = track.DateAdded;
            Record.modifiedTime = track.DateModified;
            Record.artist = track.Artist;
            Record.album = track.Album;
            Record.genre = track.Genre;
            Record.year = track.Year;
        }

        /// <summary>
        /// Copies the file into destStream on a pool thread.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            // The task is built first so the same object can be returned to the caller; completed
            // and userState travel with it.
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            // BeginInvoke runs Execute on a pool thread and the method returns at once, so the
            // copy may still be running when the task is handed back. The end callback does
            // nothing, so the task is what carries the outcome.
            new VoidReturnHandler(task.Execute).BeginInvoke(ia => { }, completed);
            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            // File.Open with only an access argument shares nothing, so other opens of this file
            // fail while the returned stream is open. A file that is gone throws
            // FileNotFoundException.
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The track's id in the library.
        /// </summary>
        public object Id
        {
            // The int is boxed here; MusicManager matches songs against transfer selections by
            // comparing this value's text.
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string FileName
        {
            get { return System.IO.Path.GetFileName(Record.path); }
        }

        public string Path
        {
            get { return Record.path; }
        }

        public string Extension
        {
            // The leading dot is trimmed and case is kept, so "a/Song.MP3" gives "MP3"; a path
            // without an extension gives "".
            get { return System.IO.Path.GetExtension(Record.path).TrimStart('.'); }
        }

        public string MimeType
        {
            get { return null; }
        }

        public long Size
        {
            get { return Record.size; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public StoreMedium StoreMedium
        {
            get { return StoreMedium.Memory; }
        }

        public MediaType MediaType
        {
            get { return MediaType.Audio; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public MediaCategoryType Category
        {
            get { return MediaCategoryType.Music; }
        }

        public double Duration
        {
            get { return Record.duration; }
        }

        public string Artist
        {
            get { return Record.artist; }
            set { Record.artist = value; }
        }

        public string Album
        {
            get { return Record.album; }
            set { Record.album = value; }
        }

        public string Genre
        {
            get { return Record.genre; }
            set { Record.genre = value; }
        }

        public int Year
        {
            get { return Record.year; }
            set { Record.year = value; }
        }

        /// <summary>
        /// Holds every value the properties expose. Each field is filled once by the constructor,
        /// and only the settable properties change it afterwards.
        /// </summary>
        internal class MusicRecord : DataRecord
        {
            public int id;
            public string title;
            public string path;
            public long size;
            public double duration;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public string artist;
            public string album;
            public string genre;
            public int year;
        }
    }
}
