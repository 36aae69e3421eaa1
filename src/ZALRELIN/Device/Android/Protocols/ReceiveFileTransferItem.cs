/*
 * Receives a device file into a new local file. The constructor opens and owns the destination
 * with a 2 MB buffer, and the base class copies data into it. If opening fails, the exception is
 * kept, the item is marked failed and OnWork does nothing. When the item ends failed or cancelled,
 * releasing the destination also deletes the partial file.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using ZALRELIN.Common;


    class ReceiveFileTransferItem : ReceiveTransferItem
    {
        System.Exception createException;
        protected string destPath;

        public ReceiveFileTransferItem(string sourcePath, string destPath, SyncCompletedHandler completed, object  userState)
            : base(sourcePath, null, true, completed, userState)
        {
            try
            {
                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // opens until the stream is closed.
                destStream = new System.IO.FileStream(destPath, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, 2097152, FileOptions.SequentialScan);
            }
            catch (System.Exception ex)
            {
                createException = ex;
                ErrorText = ex.Message;
                this.Failed();
            }

            this.destPath = destPath;
        }
        public string DestPath { get { return destPath; } }

        protected override void DisposeDestStream()
        {
            base.DisposeDestStream();
            // Deletion happens only for Failed or Cancelled items; delete errors are traced and
            // not thrown.
            if (State == TransferState.Failed || State == TransferState.Cancelled)
            {
                try
                {
                    if (System.IO.File.Exists(destPath))
                    {
                        System.IO.File.Delete(destPath);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Delete Receivced file error:" + ex.Message );
                }
            }
        }

        protected override void OnWork(object args)
        {
            if (createException != null) return;
            if (State != TransferState.Failed)
            {
                base.OnWork(args);
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            // Closes the file before the base handler runs; the base then finds DestStream null,
            // so its rewind and second close do nothing.
            this.DisposeDestStream();

            base.OnCompleted(e);
        }
    }
}
