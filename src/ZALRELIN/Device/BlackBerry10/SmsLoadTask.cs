/*
 * Rebuilds the manager's thread and message lists from the backup database during the task's work
 * call. Only threads with at least one parsed message are loaded. Each message item is linked to
 * the SmsThread created for its thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ZALRELIN;
using ZALRELIN.Common;
using ZALRELIN.Device.BlackBerry10;
using ZALRELIN.Common.Data;
using Mono.Data.Sqlite;

namespace ZALRELIN.Device.BlackBerry10 {
    /// <summary>
    /// Clears and reloads the manager's message and thread lists from the backup database, then
    /// marks both lists Loaded, or Error on failure.
    /// </summary>
    class SmsLoadTask : AsyncTask {
        private SMSManager manager;

        public SmsLoadTask(SMSManager manager, SyncCompletedHandler handler, object userState) : base(handler, userState) {
            this.manager = manager;
        }

        protected override bool OnWork(object workUserState) {

            // Both lists are marked Loading and cleared before the query. On failure they are left
            // empty, or partly filled if the error came mid-loop, with state Error.
            manager.smsList.SyncState = SyncState.Loading;
            manager.threadList.SyncState = SyncState.Loading;

            manager.smsList.ListClear();
            manager.threadList.ListClear();

            try {
                List<ThreadRecord> result = manager.Device.SimSMSDB.GetSimThreadList(false);
                foreach (var record in result) {
                    // Each thread is added before its messages, so every SmsItem's thread is
                    // already in threadList.
                    SmsThread thread = new SmsThread(manager, record);
                    ((DataItemList<SmsThread, ISmsThread>)manager.threadList).Add(thread);
                    foreach (var r in record.Items) {
                        SmsItem item = new SmsItem(thread, r);
                        manager.smsList.Add(item);
                    }
                }
                manager.smsList.SyncState = SyncState.Loaded;
                manager.threadList.SyncState = SyncState.Loaded;
                return true;
            } catch (Exception ex) {
                manager.smsList.SyncState = SyncState.Error;
                manager.threadList.SyncState = SyncState.Error;
                Trace.WriteLine("<MT_BB> Load Sms Task Error: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            // Reached only on the failure path, because the success path returns before this line.
            Trace.Flush();

            return false;
        }
    }
}
