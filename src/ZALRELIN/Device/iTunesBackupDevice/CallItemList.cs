/*
 * Reads the backup's call history into a read-only list of CallItem entries. OnLoad clears the
 * list, then reads every row of the older call database and every row of the newer one. For each
 * row it maps the direction bit and the duration to a CallType, converts the date and the
 * duration, and adds a new CallItem owned by the CallLogManager. The manager supplies the device,
 * its music-mode setting and the backup's database paths.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Common.Data;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.IOS;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>,ICallItemList
    {
        /// <summary>
        /// The manager that owns this list; every loaded CallItem is created with it as owner.
        /// </summary>
        private CallLogManager owner;

        public CallItemList(CallLogManager owner)
        {
            this.owner = owner;
        }

        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            return null;
        }

        public ICallItem Find(int id)
        {
            return null;
        }

        /// <summary>
        /// Fills the list from the older call database, then the newer one; entries from both are
        /// added to the same list.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            try
            {
                // The list is cleared first, so each load replaces the previous entries. A failure
                // later on leaves the list holding only the rows added before it.
                this.ListClear();
                // Music mode has no call history, so the list is left empty and the load still
                // counts as successful.
                if (owner.Device.IsMusicMode)
                {
                    return true;
                }
                // Both paths come from the backup folder: the older WirelessDomain database and
                // the newer HomeDomain one.
                string filePath = owner.Device.BackupDiretoryInfo.CalllogDBFullPath;
                string iOS8FilePath = owner.Device.BackupDiretoryInfo.iOS8CalllogDBFullPath;
                // Fails only when neither database exists; either one alone is enough.
                if (!File.Exists(filePath) && !File.Exists(iOS8FilePath))
                {
                    return false;
                }
                if(File.Exists(filePath))
                {
                    SqliteHelper helper = new SqliteHelper(filePath);
                    // All columns of the call table are mapped onto CallLogNode. A null or empty
                    // result adds nothing, and the load goes on to the newer database.
                    var list = helper.ExecuteDataList<CallLogNode>("select * from call");
                    if (list != null)
                    {
                        if (list.Count > 0)
                        {
                            foreach (CallLogNode node in list)
                            {
                                CallType callType = CallType.Other;
                                // Traced: flags 0 with duration 42 gives In, and flags 1 with
                                // duration 0 gives UnClaimed. Only bit 0 of flags is tested, so
                                // flags 5 counts as outgoing.
                                if ((node.flags & 1) == 0)
                                {
                                    callType = node.duration == 0 ? CallType.NoAnswered : CallType.In;
                                }
                                else if ((node.flags & 1) == 1)
                                {
                                    callType = node.duration == 0 ? CallType.UnClaimed : CallType.Out;
                                }
                                else
                                {
                                    callType = CallType.Other;
                                }
                                // In the older database, date is in seconds since 1970 and
                                // duration is in seconds.
                                DateTime time = IOSUtils.DateTimeFrom1970(node.date);
                                TimeSpan ts = TimeSpan.FromSeconds(node.duration);
                                // The constructor gives each entry a random Id, so the database
                                // row ids are not kept.
                                ZALRELIN.Device.iTunesBackupDevice.CallItem logitem = new CallItem(owner,
                                    node.address,
                                    time,
                                    ts,
                                    callType);
                                this.ListAdd(logitem);
                            }
                        }
                    }
                }
                // An error in the newer database is logged, not raised, so records from the older
                // one are kept.
                try
                {
                    if (File.Exists(iOS8FilePath))
                    {
                        SqliteHelper helper = new SqliteHelper(iOS8FilePath);
                        // The query renames columns to match CallLogNode's members. ZDATE is
                        // shifted by 978307200 seconds and formatted by SQLite as local-time text,
                        // which arrives in dateText.
                        var list = helper.ExecuteDataList<CallLogNode>
                            ("select Z_PK as rowid, ZCALLTYPE as flags , ZORIGINATED as originated, DATETIME(ZDATE + 978307200, 'unixepoch', 'localtime') as dateText, ZDURATION as duration, ZADDRESS as address from ZCALLRECORD");
                        if (list != null)
                        {
                            if (list.Count > 0)
                            {
                                foreach (CallLogNode node in list)
                                {
                                    CallType callType = CallType.Other;
                                    // The newer database records the direction in ZORIGINATED
                                    // (1: outgoing), mapped to originated, rather than in flags.
                                    if ((node.originated & 1) == 0)
                                    {
                                        callType = node.duration == 0 ? CallType.NoAnswered : CallType.In;
                                    }
                                    else if ((node.originated & 1) == 1)
                                    {
                                        callType = node.duration == 0 ? CallType.UnClaimed : CallType.Out;
                                    }
                                    else
                                    {
                                        callType = CallType.Other;
                                    }
                                    // The date already comes back as local time from the query, so
                                    // it needs no conversion here, unlike the DateTimeFrom1970
                                    // step for the older database.
                                    DateTime time = node.dateText;
                                    // ZDURATION is read as seconds, the same as the older
                                    // database's duration.
                                    TimeSpan ts = TimeSpan.FromSeconds(node.duration);
                                    ZALRELIN.Device.iTunesBackupDevice.CallItem logitem = new CallItem(owner,
                                        node.address,
                                        time,
                                        ts,
                                        callType);
                                    this.ListAdd(logitem);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    Loger.WriteLine("ios 8 db is read error", LogerLevel.Error);
                }
                // Reached when at least one database exists and the older one reads without error,
                // whether or not the newer one failed.
                this.SyncState = SyncState.Connected;
                return true;
            }
            catch
            {
                // Any other failure marks the list as in error and the load returns false.
                this.SyncState = SyncState.Error;
            }
            // Reached only after the outer catch. The case where neither database exists returns
            // false earlier, without setting the Error state.
            return false;
        }
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        /// <summary>
        /// Only reading is offered, which matches a backup that can't be written.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
        }
        #region IMobileWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region ICallItemList 成员


        /// <summary>
        /// These explicit ICallItemList members pass straight to the base list's Clear, Remove,
        /// RemoveAt and indexer.
        /// </summary>
        void ICallItemList.Clear()
        {
            base.Clear();
        }

        bool ICallItemList.Remove(ICallItem value)
        {
            return base.Remove(value);
        }

        void ICallItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICallItem ICallItemList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
