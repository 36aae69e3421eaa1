using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    public static class StreamHelper
    {
        /// <summary>
        /// A task, not yet started, that copies source from its position to its end into dest,
        /// reporting progress when source can seek. Cancelling it stops the copy after the current
        /// buffer and fails the task.
        /// </summary>
        public static AsyncTask CopyToAsync(Stream source, Stream dest, int bufferSize)
        {
            AsyncTaskWorkCallback work = delegate(AsyncTask task, object state)
            {
                long total = source.CanSeek ? source.Length - source.Position : 0, copied = 0;
                byte[] buffer = new byte[bufferSize];
                int n, percent = 0;
                while (!task.IsCancelled && (n = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    dest.Write(buffer, 0, n);
                    copied += n;
                    if (total > 0 && copied * 100 / total > percent)
                    {
                        percent = (int)(copied * 100 / total);
                        task.OnProgress(percent);
                    }
                }
                dest.Flush();
                return !task.IsCancelled;
            };
            return new AsyncTask(work, null);
        }
    }
}
