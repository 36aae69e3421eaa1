/*
 * Background task that decrypts a BB10 backup with a secret key already obtained, instead of a
 * password. A zero result from DecryptHelper is success. Otherwise the code is stored in
 * ErrorCode, and the result becomes Canceled or Failed depending on whether Cancel ran. Completion
 * is reported through the handler passed to the base class.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Xml.Serialization;


using Mono.Data.Sqlite;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    class DecryptBySTKTask : AsyncTask
    {
        private BB10BackupFileInfo bb10File;
        private string secretKey;
        private DecryptHelper helper;
        private bool isCancel;

        public DecryptBySTKTask(IBBBackupFileInfo bb10File, string secretKey, SyncCompletedHandler handler, object userState)
            : base(handler, userState)
        {
            this.bb10File = (BB10BackupFileInfo)bb10File;
            this.secretKey = secretKey;
        }

        protected override bool OnWork(object workUserState)
        {
            Trace.WriteLine("<MT_BB> no psw, start decrypt, package name: " + bb10File.FilePath);

            helper = new DecryptHelper();
            int result = helper.DoDecrypt(bb10File, this.secretKey);

            if (result == 0)
            {
                this.SyncResult = SyncResult.Succeed;
            }
            else
            {
                this.ErrorCode = result;
                this.SyncResult = isCancel ? SyncResult.Canceled : SyncResult.Failed;
            }


            Trace.WriteLine("<MT_BB> end decrypt...");
            Trace.Flush();

            return this.SyncResult == SyncResult.Succeed;
        }

        /// <summary>
        /// Cancel may arrive before OnWork creates the helper; in that case only the flag is set.
        /// </summary>
        public override void Cancel()
        {
            if (helper != null)
            {
                helper.CancelDecrypt();
            }
            isCancel = true;
            base.Cancel();
        }
    }
}
