/*
 * Copies one stream into another in fixed-size chunks and writes the outcome into the IProgress
 * object that drives it. After each read it checks UserAbort under the progress object's SyncRoot,
 * then writes the chunk and reports progress only when the whole percentage rises. Any exception
 * ends the copy as Failure. When invokeComplete is set, it finally reports 100%, calls
 * FireComplete and invokes the optional callback.
 */
using System;
using System.IO;

using Syromex.IOSDatabase.Photos;
using ZALRELIN.Device.IOS;
using ZALRELIN.Common;
using Loger = Syromex.IOSDatabase.Photos.Loger;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class StreamProcessCopyer
    {        
        private Stream srcStream;
        private Stream destStream;
        private IProgress progress;
        private SyncCompletedHandler complete;
        private int bufferSize;

        private bool invokeComplete = true; 

        /// <summary>
        /// Null streams, a null progress object and a non-positive buffer size are rejected before
        /// anything is stored.
        /// </summary>
        public StreamProcessCopyer(Stream srcStream, Stream destStream, IProgress progress, SyncCompletedHandler complete, int bufferSize, bool invokeComplete)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }
            if (destStream == null)
            {
                throw new ArgumentNullException("destStream");
            }
            if (progress == null)
            {
                throw new ArgumentNullException("controller");
            }
            if (bufferSize <= 0)
            {
                throw new ArgumentNullException("bufferSize");
            }

            this.srcStream = srcStream;
            this.destStream = destStream;
            this.progress = progress;
            this.complete = complete;
            this.bufferSize = bufferSize;

            this.invokeComplete = invokeComplete;
        }

        public StreamProcessCopyer(Stream srcStream, Stream destStream, IProgress progress, SyncCompletedHandler complete, int bufferSize)
            : this(srcStream, destStream, progress, complete, bufferSize, true)
        {
        }

        public void Excute()
        {
            // Starts as Success; cancellation and exceptions below overwrite it.
            progress.SyncResult = SyncResult.Success;
            progress.ErrorText = string.Empty;
            byte[] buffer = new byte[bufferSize];
            int length;
            int preProgerssPercent = 0;
            long readedBytes = 0; //已成功拷贝完成的字节
            try
            {
                // Length is needed for the percentage; a stream that cannot report it throws here
                // and the copy ends as Failure.
                long streamLen = srcStream.Length;
                while ((length = srcStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    readedBytes += length;

                    lock (progress.SyncRoot)
                    {
                        // The check follows the read and precedes the write, so the chunk just
                        // read is not written after an abort.
                        if (progress.UserAbort)
                        {
                            progress.SyncResult = ZALRELIN.Device.SyncResult.Cancelled;
                            break;  //退出循环,中断拷贝
                        }
                    }

                    destStream.Write(buffer, 0, length);

                    //计算进度 动态更新, 并通知用户显示
                    int progerssPercent = Math.Min((int)((double)readedBytes / (double)streamLen * 100), 100);
                    // Reporting only increases keeps events to at most about 100: a 1 GB copy in
                    // 64 KiB chunks reads 16384 chunks but reports each whole percent once.
                    if (progerssPercent > preProgerssPercent)
                    {
                        ((ITaskProgresser)progress).OnProgress(progerssPercent);
                        preProgerssPercent = progerssPercent;
                    }
                }
                // Reached on normal end and on cancellation; after an exception the destination is
                // not flushed.
                destStream.Flush();

            }
            catch(Exception ex)
            {
                Loger.WriteLine(string.Format("Stream Copy Exception:{0}", ex.Message), LogerLevel.Debug);
                progress.SyncResult = ZALRELIN.Device.SyncResult.Failure;
                progress.ErrorText = "Read Stream or Write Error";
            }
            if (invokeComplete)
            {
                ((ITaskProgresser)progress).OnProgress(100);  //确保最终能达到100%

                progress.FireComplete();
                
                if (this.complete != null)
                {
                    // The callback receives the copier as sender and null state, with the result
                    // and error text taken from the progress object.
                    this.complete(this, new SyncCompletedEventArgs(null, progress.SyncResult, 0, progress.ErrorText));
                }
            }
           
        }
    }
}
