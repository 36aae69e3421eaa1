/*
 * Task that copies a file into a caller-supplied stream when executed, reporting progress through
 * StreamProcessCopyer and finishing with FireComplete.
 */
using System;
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.iTunesBackupDevice;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /*根据文件路径同步读取流任务*/
    public class ReadStreamFileAsyncTask : AsyncExecuteTask
    {
        private Stream destStream;
        private string filePath;

        public ReadStreamFileAsyncTask(string filePath, Stream destStream, SyncCompletedHandler completed, object sender, object userState)
            : base(sender, userState, completed)
        {
            this.filePath = filePath;
            this.destStream = destStream;
        }

        protected override void OnExecute()
        {
            // A missing file ends the task as Failure with a message, and the copy is skipped.
            if (!File.Exists(filePath))
            {
                this.syncResult = SyncResult.Failure;
                this.errorText = string.Format("File : {0} do not Exsist", filePath);
                this.FireComplete();
                return;               
            }
            try
            {
                using (Stream src = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The task is the progress sink and abort source, with 64 KiB chunks;
                    // invokeComplete is false, so the copier neither fires completion nor reports
                    // a final 100%, leaving that to the FireComplete call below.
                    StreamProcessCopyer opt = new StreamProcessCopyer(src, destStream, this, null, 65536, false);
                    opt.Excute();
                }
            }
            catch (Exception ex)
            {
                // An open failure sets Failure but leaves errorText as it was.
                this.syncResult = SyncResult.Failure;
            }
            this.FireComplete();
        }
    }
}
