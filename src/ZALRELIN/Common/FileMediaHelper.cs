using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The media work on a file of this computer: opening, copying, thumbnails. Thumbnails of
    /// videos are their first frame, taken by ffmpeg.
    /// </summary>
    public class FileMediaHelper
    {
        private readonly string path;

        public FileMediaHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The picture, or a video's first frame, scaled to fit within size; null when there is
        /// none.
        /// </summary>
        public Image GetThumbnailImage(Size size)
        {
            try
            {
                using (Image image = MimeTypes.MediaTypeByFileName(path) == MediaType.Video ? FirstFrame() : Image.FromStream(new MemoryStream(File.ReadAllBytes(path))))
                {
                    if (image == null)
                    {
                        return null;
                    }
                    double scale = Math.Min(1.0, Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height));
                    return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("GetThumbnailImage " + path + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Read opens the file to read; ReadWrite opens or makes it; Create makes it anew.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            switch (mode)
            {
                case FileStreamAccess.Read:
                    return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
                case FileStreamAccess.ReadWrite:
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read, 4096, options);
                case FileStreamAccess.Create:
                    return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, options);
                default:
                    throw new ArgumentException("mode");
            }
        }

        /// <summary>
        /// A started task that copies the file into destStream, which must stay open until it ends.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return Start(delegate(AsyncTask task, object state)
            {
                using (Stream source = File.OpenRead(path))
                {
                    return task.ExecuteTask(StreamHelper.CopyToAsync(source, destStream, 65536));
                }
            }, completed, userState);
        }

        /// <summary>
        /// A started task that copies the file to destPath.
        /// </summary>
        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return Start(delegate(AsyncTask task, object state)
            {
                using (Stream source = File.OpenRead(path))
                using (Stream dest = File.Create(destPath))
                {
                    return task.ExecuteTask(StreamHelper.CopyToAsync(source, dest, 65536));
                }
            }, completed, userState);
        }

        /// <summary>
        /// A started task that writes the thumbnail into destStream as a JPEG; it fails when there
        /// is no thumbnail.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream destStream, Size size, SyncCompletedHandler completed, object userState)
        {
            return Start(delegate(AsyncTask task, object state)
            {
                using (Image image = GetThumbnailImage(size))
                {
                    if (image == null)
                    {
                        return false;
                    }
                    image.Save(destStream, ImageFormat.Jpeg);
                    return true;
                }
            }, completed, userState);
        }

        private static IAsyncTask Start(AsyncTaskWorkCallback work, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(work, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The video's first frame; null when ffmpeg gives none.
        /// </summary>
        private Image FirstFrame()
        {
            ProcessStartInfo info = new ProcessStartInfo("ffmpeg", "-v error -i \"" + path + "\" -frames:v 1 -f image2pipe -vcodec png -");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process ffmpeg = Process.Start(info))
            {
                MemoryStream frame = new MemoryStream();
                ffmpeg.StandardOutput.BaseStream.CopyTo(frame);
                ffmpeg.WaitForExit();
                return frame.Length > 0 ? Image.FromStream(frame) : null;
            }
        }
    }
}
