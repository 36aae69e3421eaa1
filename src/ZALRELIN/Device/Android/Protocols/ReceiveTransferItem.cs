/*
 * Copies one device file into a destination stream as a transfer item. OnWork opens the source
 * through CreateSourceStream, runs an asynchronous copy in 65536-byte chunks through ExecuteTask,
 * and sets the state to Finished or Failed; a finally block closes the source. Cancel closes the
 * source stream from outside the work to interrupt the copy. On completion the destination is
 * rewound to where it started and, if the item owns it, closed.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using ZALRELIN.Common;

    using ZALRELIN.Device.Android.Protocols.Packets;

    class ReceiveTransferItem : TransferItem
    {
        protected string sourcePath;
        protected System.IO.Stream destStream;
        AndroidFileStream sourceStream;
        /// <summary>
        /// Recorded in the constructor only for seekable destinations; otherwise it stays 0.
        /// </summary>
        long destStartPosition;
        bool ownedDestStream; //是否自己创建的Destination Stream，根据此确定是否需要clean up

        public ReceiveTransferItem(string sourcePath, System.IO.Stream destStream, bool ownedDestStream, SyncCompletedHandler completed, object userState)
        {
            this.sourcePath = sourcePath;
            this.destStream = destStream;
            this.ownedDestStream = ownedDestStream;
            if (completed != null)
            {
                this.Completed += completed;
            }

            this.userState = userState;
            if (destStream != null && destStream.CanSeek)
            {
                destStartPosition = destStream.Position;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDestStream();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 不同步直接Cancel该Transfer，注意，并不一定能取消成功。
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();

            if (sourceStream != null)
            {
                sourceStream.Close();
            }
        }

        protected virtual void DisposeDestStream()
        {
            // The field is cleared before closing, so a second call does nothing; a
            // caller-supplied stream is only dropped, not closed, and close errors are swallowed.
            System.IO.Stream stream = destStream;
            if (stream != null)
            {
                destStream = null;
                try
                {
                    if ((this.ownedDestStream))
                    {
                        stream.Close();
                    }
                }
                catch (Exception) { }
            }
        }

        internal virtual AndroidFileStream CreateSourceStream()
        {
            // Default source: a sequential read of sourcePath with a 20000 wait.
            return AndroidFileStream.Create(Device, sourcePath, FileStreamAccess.Read, FileOptions.SequentialScan, 20000, null, null);
        }

        protected override void OnWork(object args)
        {
            State = TransferState.Transing;
            Session session = CommandSession;
            if (IsCancelled) return;
            if (session != null)
            {
                try
                {
                    sourceStream = this.CreateSourceStream();
                    AsyncTask syncTask = StreamHelper.CopyToAsync(sourceStream, destStream, 65536);
                    if (this.ExecuteTask(syncTask))
                    {
                        State = TransferState.Finished;
                    }
                    else
                    {
                        Failed();
                    }
                }
                catch (MobileIOException ex)
                {
                    // Closing the source during Cancel makes the copy throw, so errors raised
                    // after cancellation are not recorded as failures.
                    if (!IsCancelled)
                    {
                        Error = ex;
                        ErrorCode = (int)ex.ErrorCode;
                        ErrorText = ex.Message;
                        Trace.WriteLine("[FileSession] " + ErrorText);
                        Failed();
                    }
                }
                catch (Exception ex)
                {
                    if (!IsCancelled)
                    {
                        ErrorText = ex.Message;
                        Trace.WriteLine("[FileSession] " + ErrorText);
                        Failed();
                    }
                }
                finally
                {
                    // Runs on success, failure or cancel, so the transfer session is released in
                    // every case.
                    if (sourceStream != null)
                    {
                        sourceStream.Close();
                    }
                    sourceStream = null;
                }
            }
        }

        protected virtual void OnReceiveProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Only cancelable progress arguments are forwarded; plain ProgressChangedEventArgs are
            // dropped.
            CancelableProgressChangedEventArgs cepcea = e as CancelableProgressChangedEventArgs;
            if (cepcea != null)
            {
                this.OnProgressChanged(cepcea);
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            try
            {
                if (this.DestStream != null)
                {
                    if (this.DestStream.CanSeek)
                    {
                        // Rewinding lets a reader of the destination start at the first received
                        // byte; a failed seek is ignored.
                        this.DestStream.Seek(destStartPosition, SeekOrigin.Begin);
                    }
                }
            }
            catch (System.Exception) { }
            if (this.ownedDestStream)
            {
                this.DisposeDestStream();
            }
          
            base.OnCompleted(e);
        }

        public string SourcePath { get { return sourcePath; } }
        public System.IO.Stream DestStream { get { return destStream; } }
    }
}
