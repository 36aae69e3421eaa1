/*
 * Background task that decrypts a BB10 backup with a user password through DecryptHelper. A result
 * code of 0 means success; any other code becomes Canceled if Cancel was called, else Failed. The
 * handler given here receives the package, the secret key produced during decryption and the raw
 * code.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Xml.Serialization;


using Mono.Data.Sqlite;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    class DecryptByPswTask : AsyncTask
    {
        private BB10BackupFileInfo bb10File;
        private string password;
        private DecryptCompletedHandler handler;
        private DecryptHelper helper;
        private bool isCancel;
        private EventHandler getSecretKeyFinish;
        public DecryptByPswTask(IBBBackupFileInfo bb10File, string password, EventHandler getSecretKeyFinish, DecryptCompletedHandler handler, object userState)
            : base(userState)
        {
            // The cast throws InvalidCastException if any IBBBackupFileInfo other than a
            // BB10BackupFileInfo is passed.
            this.bb10File = (BB10BackupFileInfo)bb10File;
            this.password = password;
            this.handler = handler;
            this.getSecretKeyFinish = getSecretKeyFinish;
        }


        protected override bool OnWork(object workUserState)
        {
            Trace.WriteLine("<MT_BB>have psw, start decrypt, package name: " + bb10File.FilePath);

            helper = new DecryptHelper();

            string secretKey = string.Empty;
            int result = helper.DoDecrypt(bb10File, this.password, ref secretKey, getSecretKeyFinish);

            if (result == 0)
            {
                this.SyncResult = SyncResult.Succeed;
            }
            else
            {
                this.SyncResult = isCancel ? SyncResult.Canceled : SyncResult.Failed;
            }

            Trace.WriteLine("<MT_BB> end decrypt...");
            Trace.Flush();

            // The handler is called here directly, before OnWork returns, and not through the base
            // class, which was given only userState.
            if (this.handler != null)
            {
                DecryptCompletedEventArgs e = new DecryptCompletedEventArgs(
                    bb10File, secretKey, this.userState, SyncResult, result, string.Empty);
                this.handler(this, e);
            }

            return SyncResult == SyncResult.Succeed;
        }
            

        /// <summary>
        /// Stops the helper if decryption has started, and sets the flag OnWork reads to report
        /// Canceled instead of Failed.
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
