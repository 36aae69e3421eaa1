/*
 * Reads the SMS and iMessage SQLite database from an iPhone backup and presents it through ISMSDB
 * as threads, message items, a message count, a file size and attachment streams. The constructor
 * uses the device version to pick one of two nested readers: SMS5UpperDao for the chat, handle and
 * chat_message_join tables, and SMS5LowerDao for the message, msg_group and madrid tables. Every
 * public reader call takes the shared sync object with Monitor, opens a new SqliteHelper, and
 * disposes it before releasing the lock. Parsed messages carry attachment items that point either
 * to a hashed file next to the database or to a msg_pieces row, and GetAttachmentStream turns
 * those back into streams. GetEmailDateTime converts raw device timestamps to local DateTime
 * values for both readers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syromex.IOSDatabase.Photos;
using System.Data;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.iTunesBackupDevice.COM;
using System.Xml;
using System.IO;
using Mono.Data.Sqlite;
using ZALRELIN.Common;
using ZALRELIN.Device.iCloudBackup.SmartPhone;
using Loger = Syromex.IOSDatabase.Photos.Loger;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    /// <summary>
    /// Facade over one ISMSDBDao that is chosen once in the constructor. Almost every ISMSDB member
    /// forwards to that reader and returns an empty array, null, zero or false when the reader
    /// field is null. Only GetAttachmentStream and GetTempPath do their own work, using tempDir and
    /// the reader's SmsDBPath.
    /// </summary>
    class SMSDB : ISMSDB
    {
        /// <summary>
        /// Reads one msg_pieces row by its ROWID for the Pieces branch of GetAttachmentStream. The
        /// ROWID comes from AttachmentDBItem.id, which SMS5LowerDao.ParseAttachmentList sets to the
        /// msg_pieces ROWID. Only the data column is read here. The other selected columns are
        /// ignored.
        /// </summary>
        private const string SMSItemMsgPieces = "select [ROWID] as [ROWID] ,[data] as [data] ,[content_loc] as [contentLoc] ,[content_type] as [mimeType]" +
            " from [msg_pieces] where [ROWID]=@ROWID";

        /// <summary>
        /// Assigned once in the constructor and only read afterwards. Its SmsDBPath is also the
        /// database opened directly for Pieces attachments.
        /// </summary>
        private ISMSDBDao smsDBdao;
        /// <summary>
        /// Directory that holds the database file. Hashed attachment file names from
        /// IOSUtils.GetFileSHA1 are combined with it, so the database must sit in the same folder
        /// as the backup's media files.
        /// </summary>
        private string tempDir;
        /// <summary>
        /// For example, version 6.1 gives SMS5UpperDao with minor 1, version 5.1 gives SMS5LowerDao
        /// with iMessage reading on, and version 4.3 gives SMS5LowerDao with it off. The sync
        /// object is handed to the reader and is the lock every reader call takes. Any caller that
        /// shares it with other database users is serialized with them.
        /// </summary>
        public SMSDB(string dbPath, Version version, Object sync, string udid)
        {
            // Devices at major version 6 or above use the chat and handle layout, which receives
            // the minor version. Earlier devices use the message and msg_group layout, with
            // iMessage tables read only on major version 5.
            if (version.Major >= 6)
            {
                // The minor number is kept in the reader and later decides how message times are
                // read. For example, 6.0 stores 0, and every message time is then read as seconds
                // from 2001.
                smsDBdao = new SMS5UpperDao(dbPath, version.Minor, sync);
            }
            else
            {
                // The flag is true only for major version 5. Major versions below 5 use the iOS4
                // query variants, which return constants in place of the madrid columns.
                smsDBdao = new SMS5LowerDao(dbPath, version.Major==5, sync);
            }
            // Attachment files are resolved relative to the folder that holds the database, which
            // is also exposed as GetTempPath.
            tempDir = Path.GetDirectoryName(dbPath);
        }

        //IPHONE SMS原始时间为1970
        private static readonly DateTime emailOriginalDateTime1970 = new DateTime(1970, 1, 1, 0, 0, 0);

        //iphone iMessage原始时间 2001
        private static readonly DateTime emailOriginalDateTime2001 = new DateTime(2001, 1, 1, 0, 0, 0);

        /// <summary>
        /// This origin is eight hours before the 2001 origin.
        /// </summary>
        private static readonly DateTime emailOriginalDateTime2001For60 = new DateTime(2000, 12, 31, 16, 0, 0);

        #region IDisposable Members

        /// <summary>
        /// No unmanaged state is held at this level, and each reader call disposes its own
        /// SqliteHelper. So explicit disposal and finalization both end in the empty Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The finalizer only calls Dispose(false), which does nothing here. It exists so a
        /// subclass can override Dispose(bool).
        /// </summary>
        ~SMSDB()
        {
            Dispose(false);
        }

        /// <summary>
        /// Override point for subclasses. disposing is true from Dispose() and false from the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region ISMSDB Members

        /// <summary>
        /// Nothing is held open between reads, because each reader call opens and closes the
        /// database under the lock by itself. BeginRead and EndRead therefore do no work.
        /// </summary>
        public void BeginRead()
        {
        }

        public void EndRead()
        {
        }

        /// <summary>
        /// Same as Refresh(false, progress).
        /// </summary>
        public bool Refresh(IProgress progress)
        {
            return Refresh(false, progress);
        }

        /// <summary>
        /// Reports success without reading anything. Data is read fresh from the database on each
        /// query, so there is no cache to rebuild, and force and progress have no effect.
        /// </summary>
        public bool Refresh(bool force, IProgress progress)
        {
            return true;
        }

        /// <summary>
        /// The lock is taken per call inside the reader, so there is no separate suspend state to
        /// manage.
        /// </summary>
        public void SuspendSync()
        { }

        /// <summary>
        /// Counterpart of SuspendSync, likewise with nothing to do.
        /// </summary>
        public void PerformSync()
        { }

        /// <summary>
        /// Returns false with a count of 0 when no reader was created.
        /// </summary>
        public bool GetCount(out int count)
        {
            // The count comes from the reader, which adds up the message counts of all threads it
            // lists. Messages that belong to no listed thread are not counted.
            if (smsDBdao != null)
            {
                count = smsDBdao.GetSMSCount();
                return true;
            }
            else
            {
                count = 0;
                return false;
            }
        }

        /// <summary>
        /// The size is the length in bytes of the database file on disk, not a sum of message
        /// sizes.
        /// </summary>
        public bool GetSize(out long size)
        {
            if (smsDBdao != null)
            {
                size = smsDBdao.GetSMSSize();
                return true;
            }
            else
            {
                size = 0;
                return false;
            }
        }

        /// <summary>
        /// Threads come back sorted by SmsThreadComparer inside the reader.
        /// </summary>
        public SmsDBThread[] GetThreads()
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetThreads();
            }
            else
            {
                return new SmsDBThread[0];
            }
        }

        /// <summary>
        /// The room name is passed on, but both readers look the thread up by id. SMS5LowerDao also
        /// picks its query by threadType.
        /// </summary>
        public SmsDBThread GetThread(int id, string roomname, SmsDBServiceType threadType)
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetThread(id, roomname, threadType);
            }
            else
                return null;
        }

        /// <summary>
        /// SMS5LowerDao reads iMessage threads by room name and SMS threads by id. SMS5UpperDao
        /// uses the id only.
        /// </summary>
        public SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType threadType)
        {
            if (smsDBdao != null)
                return smsDBdao.GetThreadItems(threadId, roomname, threadType);
            else
                return new SmsDBItem[0];

        }

        /// <summary>
        /// The items of every thread, gathered thread by thread in sorted thread order.
        /// </summary>
        public SmsDBItem[] GetItems()
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetItems();
            }
            else
                return new SmsDBItem[0];
        }

        /// <summary>
        /// Only GUID and Pieces items produce a stream. Text items and any other type reach the end
        /// with stream still null, so callers must handle a null result.
        /// </summary>
        public System.IO.Stream GetAttachmentStream(AttachmentDBItem attachmentDBItem)
        {
            Stream stream = null;
            switch (attachmentDBItem.type)
            {
                case AttachmentDBItemType.GUID:
                    {
                        // Without a device path there is nothing to map to a backup file.
                        if (string.IsNullOrEmpty(attachmentDBItem.location))
                        {
                            return null;
                        }
                        // The device path is turned into a backup key by removing "/var/mobile/"
                        // and adding the "MediaDomain-" prefix. For example,
                        // "/var/mobile/Library/SMS/a.jpg" becomes "MediaDomain-Library/SMS/a.jpg".
                        // That key's hashed name is looked up next to the database file.
                        string key = "MediaDomain-" + attachmentDBItem.location.Replace("/var/mobile/", string.Empty);
                        // GetFileSHA1 turns the domain-qualified key into the backup's stored file
                        // name. An empty result leaves the stream null.
                        string path = IOSUtils.GetFileSHA1(key);
                        if (!string.IsNullOrEmpty(path))
                        {
                            // If the hashed file is missing from the backup folder, the method
                            // returns null instead of throwing.
                            string localpath = Path.Combine(tempDir, path);
                            if (File.Exists(localpath))
                            {
                                // The returned stream is owned by the caller and must be disposed.
                                // It is opened read-only with read sharing, so other readers of
                                // the backup are not blocked.
                                stream = new FileStream(localpath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            }
                        }

                        break;
                    }
                // Pieces attachments are stored as BLOBs in the database itself. A separate
                // SqliteHelper is opened on the reader's database path, outside the reader's lock.
                case AttachmentDBItemType.Pieces:
                    {
                        try
                        {
                            // BLOB attachments are read by msg_pieces ROWID, taken from
                            // attachmentDBItem.id. If several rows match, the last non-null data
                            // wins. Errors are logged, and the method then returns null.
                            SqliteHelper sqlite = new SqliteHelper(smsDBdao.SmsDBPath);
                            // SqliteParameter binds attachmentDBItem.id to @ROWID, so the id must
                            // hold the msg_pieces ROWID set by ParseAttachmentList.
                            using (SqliteDataReader reader = sqlite.ExecuteReader(SMSItemMsgPieces, new SqliteParameter("@ROWID", attachmentDBItem.id)))
                            {
                                while (reader.Read())
                                {
                                    // A NULL column comes back as DBNull.Value, not null, so this
                                    // test alone does not filter it. The as byte[] cast below is
                                    // what skips NULL and non-BLOB values.
                                    if (reader["data"] != null)
                                    {
                                        byte[] blob = reader["data"] as byte[];
                                        if (blob != null)
                                        {
                                            // MemoryStream wraps the BLOB array without copying
                                            // it. The stream belongs to the caller.
                                            stream = new MemoryStream(blob);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception message is logged, and stream keeps whatever value it
                            // had before the failure, usually null.
                            Loger.WriteLine("GetAttachmentStream ExecuteReader" + e.Message, LogerLevel.Error);
                        }
                        break;
                    }
            }
            // Null means nothing was found, nothing could be read, or the attachment type has no
            // stream.
            return stream;
        }

        /// <summary>
        /// Returns the database's directory, which is the same folder used to resolve GUID
        /// attachments.
        /// </summary>
        public string GetTempPath
        {
            get
            {
                return this.tempDir;
            }
        }

        #endregion

        /// <summary>
        /// 转换成CLient时间
        /// </summary>
        public static DateTime GetEmailDateTime(long seconds, OriginType type)
        {
            // Origin chosen by OriginType. Both iMessage types select the 2001 origin in this
            // method.
            DateTime emailOriginalDateTime;
            // Origin plus offset, before conversion to local time.
            DateTime driveTime;
            // Result returned to callers.
            DateTime LocalTime;
            // Zero means the time is unset and maps to DateTime.MinValue rather than the origin
            // date.
            if (seconds != 0)
            {
                // Both iMessage origin types use the 2001 origin, and every other type uses 1970.
                // The result is converted to local time.
                if (type == OriginType.iMessageOrIOS6)
                {
                    // With the 2001 origin, 1000000000 seconds lands about 31.7 years after the
                    // start of 2001.
                    emailOriginalDateTime = emailOriginalDateTime2001;
                }
                else if (type == OriginType.iMessageOrIOS60)
                {
                    // Same origin as iMessageOrIOS6, so the two types give identical results here.
                    emailOriginalDateTime = emailOriginalDateTime2001;
                }
                else
                {
                    // Any other OriginType, including SMS, counts from 1970. For example,
                    // 1000000000 seconds lands about 31.7 years after the start of 1970.
                    emailOriginalDateTime = emailOriginalDateTime1970;
                }

                // Scaling and AddSeconds share one try, so a range failure in either falls to the
                // milliseconds retry.
                try
                {
                    // Values above 9999999999 are treated as milliseconds and scaled to seconds.
                    // For example, 1600000000000 becomes 1600000000.
                    if (seconds > 9999999999)
                    {
                        // Integer division drops the millisecond remainder. For example,
                        // 1600000000999 becomes 1600000000.
                        seconds = seconds / 1000;
                    }
                    // AddSeconds throws ArgumentOutOfRangeException when the result passes
                    // DateTime.MaxValue. The catch below handles that case.
                    driveTime = emailOriginalDateTime.AddSeconds(seconds);
                    // The origin DateTime has an unspecified kind, and ToLocalTime treats such a
                    // value as UTC. The stored offsets are therefore read as UTC and shifted to
                    // the host's time zone.
                    LocalTime = driveTime.ToLocalTime();
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    // When the seconds overflow the DateTime range, the value is retried as
                    // milliseconds from the same origin.
                    LocalTime = emailOriginalDateTime.AddMilliseconds(seconds).ToLocalTime();
                }
            }
            else
                return DateTime.MinValue;

            // Reached only for non-zero input. Zero returned DateTime.MinValue earlier without any
            // time zone shift.
            return LocalTime;
        }

        /// <summary>
        /// This database is read-only through this class, so no operation is ever reported as
        /// available.
        /// </summary>
        public bool HasOperation
        {
            get { return false; }
        }

        /// <summary>
        /// Two email addresses match case-insensitively, and two phone numbers match through
        /// PhoneNumberUtils. An email and a number never match.
        /// </summary>
        public static bool CompareEmailOrNumber(string a, string b)
        {
            bool aIsEmail = IOSUtils.IsEmail(a);
            bool bIsEmail = IOSUtils.IsEmail(b);

            if (aIsEmail && bIsEmail)
            {
                // An invariant-culture, case-insensitive comparison, so letter case in either
                // address does not affect the match.
                return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
            }
            if (!aIsEmail && !bIsEmail)
            {
                // Both values are treated as phone numbers, and the matching rules are those of
                // PhoneNumberUtils.compare.
                return PhoneNumberUtils.compare(a, b);
            }
            return false;
        }

        #region section5
        /// <summary>
        /// Reader for the chat, chat_message_join and handle layout. Each public method opens its
        /// own SqliteHelper under syncRoot and disposes it. The overloads that take a helper expect
        /// the caller to hold the lock already.
        /// </summary>
        public class SMS5UpperDao : ISMSDBDao
        {
            #region SMS5UpperDao Members
            /// <summary>
            /// One row per chat: its message count, its count of unread incoming messages, and its
            /// highest joined message id. The left joins leave these columns null for chats without
            /// messages.
            /// </summary>
            public const string SMSThreadsQuerySql = ""
            + "select [chat].[ROWID] as [chatid], [chat].[properties], [lastmsgidt].[lastmsgid],  [chat].[service_name] as [service], [megcountt].[msgcount], [msgunreadt].[unreadcount] "
            + "from [chat] "
            + "       left join"
            + "    ("
            + "     select [chat_message_join].[chat_id] as [chatid],count(*) as [unreadcount] "
            + "     from [chat_message_join] "
            + "     left join "
            + "  [message] msg"
            + "       on [msg].[ROWID] =  [chat_message_join].[message_id]  "
            + "           where [msg].[is_read] = 0  and [is_from_me] = 0 " 
            + "      group by  [chat_message_join].[chat_id] "
            + " ) [msgunreadt]"

            + "       on [msgunreadt].[chatid] = [chat].[ROWID] "

            + "  left join"
            + "        ("
            + "    select [chat_message_join].[chat_id] as [chatid], count(*) as [msgcount] "
            + "     from [chat_message_join]"
            + "     left join "
            + "  [message] msg"
            + "       on [msg].[ROWID] =  [chat_message_join].[message_id]"
            + "       group by  [chat_message_join].[chat_id] "
            + " ) [megcountt]"
            + "      on [megcountt].[chatid] = [chat].[ROWID] "

            + "       left join "
            + "       ("
            + "  select [chat_message_join].[chat_id] as [chatid],"
            + "    max([chat_message_join].[message_id]) as [lastmsgid] "
            + "     from [chat_message_join] group by [chat_message_join].[chat_id] " 
            + " ) [lastmsgidt]"
            + "       on [lastmsgidt].[chatid] = [chat].[ROWID] " ;

            public const string SMSThreadQuerySql = ""
            + "select [chat].[ROWID] as [chatid], [chat].[properties], [lastmsgidt].[lastmsgid],  [chat].[service_name] as [service], [megcountt].[msgcount], [msgunreadt].[unreadcount] "
            + "from [chat] "
            + "       left join"
            + "    ("
            + "     select [chat_message_join].[chat_id] as [chatid],count(*) as [unreadcount] "
            + "     from [chat_message_join] "
            + "     left join "
            + "  [message] msg"
            + "       on [msg].[ROWID] =  [chat_message_join].[message_id]  "
            + "           where [msg].[is_read] = 0  and [is_from_me] = 0 "
            + "      group by  [chat_message_join].[chat_id] "
            + " ) [msgunreadt]"
            + "       on [msgunreadt].[chatid] = [chat].[ROWID] "

            + "  left join"
            + "        ("
            + "    select [chat_message_join].[chat_id] as [chatid], count(*) as [msgcount] "
            + "     from [chat_message_join]"
            + "     left join "
            + "  [message] msg"
            + "       on [msg].[ROWID] =  [chat_message_join].[message_id]"
            + "       group by  [chat_message_join].[chat_id] "
            + " ) [megcountt]"
            + "      on [megcountt].[chatid] = [chat].[ROWID] "

            + "       left join "
            + "       ("
            + "  select [chat_message_join].[chat_id] as [chatid],"
            + "    max([chat_message_join].[message_id]) as [lastmsgid] "
            + "     from [chat_message_join] group by [chat_message_join].[chat_id] "
            + " ) [lastmsgidt]"
            + "       on [lastmsgidt].[chatid] = [chat].[ROWID] " 
            +" where [chat].[ROWID] = @groupid " ;

            /// <summary>
            /// Returns only message ids. Each one is loaded separately through SMSItemQuerySql, and
            /// the query sets no order, so item order follows the rows SQLite returns.
            /// </summary>
            public const string SMSThreadItemsQuerySql = ""
            + "select [message_id] as [msgid] from [chat_message_join] where [chat_message_join].[chat_id] = @groupid";

            /// <summary>
            /// Looks up an attachment's file name and MIME type by its guid in the attachment
            /// table.
            /// </summary>
            public const string SMSItemAttachment = ""
            + "select [filename] as [fileName] "
            + ",[mime_type] as [mimeType] from [attachment] where [guid]=@guid";

            public static string SMSItemLowerAttachment;

            /// <summary>
            /// Loads one message by ROWID with its sender handle. The left join leaves number and
            /// numberex null when handle_id matches no handle row, and ParseSMSItem then falls back
            /// to the account column. The aliases must match the column names ParseSMSItem reads.
            /// </summary>
            public const string SMSItemQuerySql = ""
            + "select  [message].[ROWID] as id, [text] as [text], [date] as [time],[message].[attributedBody] as [attributedBody], [message].[cache_has_attachments],"
            + "[message].[subject] as subject,[message].[account] as account,[message].[service], [error], [is_delivered] as [isdelivered],"
            + "[handle].[id] as [number], [handle].[uncanonicalized_id] as [numberex] ,    [is_finished] as [isfinished],        [is_from_me] as [isfromme],"
            + "        [is_sent] as [issent], [is_read] as [isread]    from [message] left join [handle]       on [message].[handle_id] = [handle].[ROWID]"
            + " where [message].[ROWID] = @itemid";

            public const string SMSAllItemsQuerySql = ""
            + "Select [ROWID],[text],[address],[date],[flags],[read]  from [message] msg";

            /// <summary>
            /// Counts chat and join pairs. A chat with no messages still contributes one row
            /// because of the left join.
            /// </summary>
            public const string MsgTotalCountQuerySql = ""
            + "select count(*) as [count] from [chat] left join [chat_message_join]  on [chat_message_join].[chat_id] = [chat].[ROWID]";

            /// <summary>
            /// Full path of the database file. It is opened for every call and measured by
            /// GetSMSSize.
            /// </summary>
            private string smsDBPath;
            /// <summary>
            /// Shared lock from SMSDB. Every public overload without a helper argument takes it for
            /// the whole call.
            /// </summary>
            private object syncRoot;
            /// <summary>
            /// Minor part of the device version. In ParseSMSItem, 0 sends every time to the 2001
            /// origin, and any other value uses the threshold rule.
            /// </summary>
            private int version;

            /// <summary>
            /// Lists the participants of one chat through chat_handle_join. A handle row that is
            /// missing gives null number columns, which turn into empty strings in the thread's
            /// numbers.
            /// </summary>
            private string msgNumberSql = "select [chat_handle_join].[chat_id], [handle].[id] as [number], [handle].[uncanonicalized_id] as [numberex], [handle].[service] " 
            +"from [chat_handle_join] "
            +"left join [handle] " 
            +"on [chat_handle_join].[handle_id] = [handle].[ROWID] "
            +"where [chat_handle_join].[chat_id] = @groupid";

            /// <summary>
            /// Only stores its arguments. No database access happens until a query method runs.
            /// </summary>
            public SMS5UpperDao(string smsDBPath, int version, Object syncRoot)
            {
                this.smsDBPath = smsDBPath;
                this.syncRoot = syncRoot;
                this.version = version;
            }
            #endregion SMS5UpperDao
            #region SMS5UpperDao public methods

            /// <summary>
            /// A new helper for each call. The caller disposes it in its finally block, so no
            /// connection lives between calls.
            /// </summary>
            SqliteHelper GetSMSSqliteHelper()
            {
                return new SqliteHelper(smsDBPath);
            }

            /// <summary>
            /// Pattern shared by all public overloads here: enter the lock, open a helper, delegate
            /// to the overload that takes the helper, then dispose the helper and release the lock
            /// in finally. Work already done is not kept if the inner call throws.
            /// </summary>
            public int GetSMSCount()
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetSMSCount(msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// The total is the sum of per-thread counts, so messages that belong to no chat are
            /// not counted.
            /// </summary>
            public int GetSMSCount(SqliteHelper msgSqlite)
            {
                // Starts at zero, so a database without chats reports 0.
                int count = 0;
                // GetThreads runs the full thread query and parses every row, including one item
                // query per chat for its snippet. Counting therefore costs as much as listing.
                foreach (SmsDBThread thread in GetThreads(msgSqlite))
                {
                    // messageCount is 0 for chats whose count column was NULL, so they add
                    // nothing.
                    count += thread.messageCount;
                }
                return count;
            }

            /// <summary>
            /// FileInfo.Length throws FileNotFoundException if the database file is gone. No lock
            /// is taken because the database is not opened.
            /// </summary>
            public long GetSMSSize()
            {
                FileInfo fi = new FileInfo(smsDBPath);
                return fi.Length;
            }
            /// <summary>
            /// Runs under the lock with its own helper. See GetThreads(SqliteHelper) for the
            /// parsing and sorting.
            /// </summary>
            public SmsDBThread[] GetThreads()
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreads(msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Threads the parser rejects are skipped, and the rest are ordered by
            /// SmsThreadComparer.
            /// </summary>
            public SmsDBThread[] GetThreads(SqliteHelper msgSqlite)
            {
                // Collects the parsed threads before sorting.
                List<SmsDBThread> ls = new List<SmsDBThread>();

                // ExecuteQuery runs the thread query with no parameters. A null table gives an
                // empty result.
                DataTable dt = msgSqlite.ExecuteQuery(SMSThreadsQuerySql);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {

                        // ParseSMSThread returns null only for a chat without messages whose
                        // properties plist holds no real value.
                        SmsDBThread tmpThread = ParseSMSThread(msgSqlite, dr);
                        if (tmpThread == null) {
                            continue;
                        }
                            ls.Add(tmpThread);
                    }
                }
                // Sorting happens after all rows are parsed, so the order does not depend on the
                // query order.
                ls.Sort(new SmsThreadComparer());
                return ls.ToArray();
            }

            //解决ios网络问题，导致重复短信
            private bool GetSmsDbThreadTryGetValue(List<NumberSmsDbThread> numberSmsDbThreadList, string number, out SmsDBThread tmpThread)
            {
                // Linear scan. The first entry whose number matches through CompareEmailOrNumber
                // wins. With no match, the method returns false and tmpThread is null.
                bool ret = false;
                tmpThread = null;
                foreach (NumberSmsDbThread smsThread in numberSmsDbThreadList)
                {
                    NumberSmsDbThread tmpNumberSmsDbThread = smsThread;
                    if (CompareEmailOrNumber(tmpNumberSmsDbThread.Number, number))
                    {
                        ret = true;
                        tmpThread = tmpNumberSmsDbThread.SmsDBThread;
                        break;
                    }
                }
                return ret;
            }

            /// <summary>
            /// Only the id is used. roomName is not passed on, and the chat is looked up by its
            /// ROWID.
            /// </summary>
            public SmsDBThread GetThread(int id,string roomName, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                List<SmsDBThread> ls = new List<SmsDBThread>();
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    // The lock is held while the thread's last message is also loaded.
                    return GetThread(id, threadType, msgSqlite);

                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }

                    System.Threading.Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// threadType does not change the query, because every chat layout shares one table
            /// here.
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                // Only the first matching row is used. No row, or a null table, gives null.
                DataTable dt = msgSqlite.ExecuteDataTable(SMSThreadQuerySql, new SqliteParameter("@groupid", id));

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        return ParseSMSThread(msgSqlite, dr);
                    }
                    else
                        return null;
                }
                else
                    return null;
            }

            /// <summary>
            /// Lock and helper wrapper around the overload that takes a helper.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId,string roomname, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreadItems(threadId,roomname, threadType, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }

                    System.Threading.Monitor.Exit(syncRoot);
                }

            }

           
            /// <summary>
            /// Items are returned in the row order of the join query.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId,string roomName, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                // Collects one entry per joined message id.
                List<SmsDBItem> ls = new List<SmsDBItem>();

                // Each joined message id is loaded with its own item query, so a chat of N
                // messages runs N+1 queries.
                DataTable dt = msgSqlite.ExecuteDataTable(SMSThreadItemsQuerySql,
                    new SqliteParameter("@groupId", threadId));
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The id goes through its string form, so any integer-valued column works.
                        // A NULL message_id would make Convert.ToInt32 throw.
                        int msgid = Convert.ToInt32(dr["msgid"].ToString());
                        // GetItem returns null when the joined id has no message row. That null is
                        // added to the list as it is, because the check below tests the list, not
                        // the item.
                        SmsDBItem item = GetItem(msgid, msgSqlite);
                        if (ls != null)
                        {
                            ls.Add(item);
                        }
                    }
                }
                return ls.ToArray();
            }
         
            /// <summary>
            /// Lock and helper wrapper around GetItems(SqliteHelper).
            /// </summary>
            public SmsDBItem[] GetItems()
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetItems(msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }

            }
            /// <summary>
            /// Reuses one helper for the thread query and every per-thread item query, so the whole
            /// export runs inside one lock hold.
            /// </summary>
            public SmsDBItem[] GetItems(SqliteHelper msgSqlite)
            {
                List<SmsDBItem> ls = new List<SmsDBItem>();
                // All items are listed thread by thread in the sorted thread order.
                foreach (SmsDBThread thread in this.GetThreads(msgSqlite))
                {
                    // ChatRoomName and service are passed along, but this reader loads items by
                    // thread id only.
                    foreach (SmsDBItem item in this.GetThreadItems(thread.id, thread.ChatRoomName, thread.service, msgSqlite))
                    {
                        ls.Add(item);
                    }
                }
                return ls.ToArray();
            }
            /// <summary>
            /// Lock and helper wrapper for loading one message by ROWID.
            /// </summary>
            public SmsDBItem GetItem(int id)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetItem(id, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// Only the first row is parsed. A null table or no row gives null, which
            /// ParseSMSThread and GetThreadItems both handle.
            /// </summary>
            public SmsDBItem GetItem(int id, SqliteHelper msgSqlite)
            {
                DataTable dt = msgSqlite.ExecuteDataTable(SMSItemQuerySql,
                    new SqliteParameter("@itemid", id));

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        return ParseSMSItem(msgSqlite, dr);
                    }
                    else
                        return null;
                }
                else
                    return null;
            }

          
            /// <summary>
            /// The last message supplies the snippet, time and state. A chat without messages falls
            /// back to the first "real" value in its properties plist, read as seconds from 1970.
            /// If that plist has no such value, the thread is dropped.
            /// </summary>
            private SmsDBThread ParseSMSThread(SqliteHelper msgSqlite, DataRow row)
            {
                // Fields not set below keep their SmsDBThread defaults. For example, snippet stays
                // unset for a chat without messages.
                SmsDBThread thread = new SmsDBThread();
                // chatid is the chat ROWID. It becomes the thread id passed later to
                // GetThreadItems and GetThread.
                thread.id = Convert.ToInt32(row["chatid"].ToString());

                object msgCount = row["msgcount"];
                // msgcount is NULL when the chat has no join rows, and that maps to 0.
                thread.messageCount = row["msgcount"] == DBNull.Value ? 0 : Convert.ToInt32(msgCount.ToString());
                // Only the exact service name "SMS" maps to SMS. Any other value, including NULL,
                // maps to iMessage.
                thread.service = Convert.ToString(row["service"]) == "SMS" ? SmsDBServiceType.SMS : SmsDBServiceType.IMeassage;

                // unreadcount counts joined messages with is_read 0 and is_from_me 0. It is NULL
                // for chats without unread incoming messages and maps to 0.
                thread.unReadCount = row["unreadcount"] == DBNull.Value ? 0 : Convert.ToInt32(row["unreadcount"]);

                // allRead is derived from the count, so it is true exactly when unReadCount is 0.
                thread.allRead = thread.unReadCount == 0;

                // lastmsgid is the highest message id in the join, which is not necessarily the
                // latest date.
                if (row["lastmsgid"] != DBNull.Value)
                {
                    int id = Convert.ToInt32(row["lastmsgid"].ToString());
                    // The same helper and lock are reused to load the last message, so the
                    // thread's snippet, time and state come from a full ParseSMSItem run.
                    SmsDBItem itemlast = GetItem(id, msgSqlite);
                    if (itemlast != null)
                    {
                        thread.snippet = itemlast.body;
                        thread.time = itemlast.time;
                        thread.lastState = itemlast.sendState;
                    }

                }
                else if (row["properties"] != DBNull.Value)
                {
                    // The properties column is a binary plist. PListHelper.Plist2XML turns it into
                    // XML text, and a false return leaves thread.time unset.
                    byte[] data = row["properties"] as byte[];
                    byte[] output;
                    if (PListHelper.Plist2XML(data, out output))
                    {
                        // The XML bytes are decoded with the system's default code page, not with
                        // a fixed encoding.
                        string xml = System.Text.Encoding.Default.GetString(output);

                        XmlDocument doc = new XmlDocument();
                        // External entity resolution is off while loading the plist XML.
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                        // Only the first real element is used, whatever its key in the plist.
                        XmlNodeList items = doc.GetElementsByTagName("real");
                        if (items.Count == 0)
                        {
                            return null;
                        }
                        string msgtime = items[0].InnerText;
                        // The plist value may have a fraction. Casting through double drops it, so
                        // 412345678.9 becomes 412345678.
                        long time = (long)Convert.ToDouble(msgtime);
                        thread.time = GetEmailDateTime(time, OriginType.SMS);
                    }
                }

                // A failed participant query is logged and gives an empty numbers array instead of
                // failing the thread.
                DataTable numberTable = null;
                try
                {
                    // A failed participant query leaves numberTable null, and the next check turns
                    // that into an empty numbers array.
                    numberTable = msgSqlite.ExecuteDataTable(msgNumberSql, new SqliteParameter("@groupId", thread.id));
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogerLevel.Error);
                }
                if (numberTable == null || numberTable.Rows.Count == 0)
                {
                    thread.numbers = new string[0];
                }
                else
                {
                    thread.numbers = new string[numberTable.Rows.Count];
                    int i = 0;
                    foreach (DataRow row1 in numberTable.Rows)
                    {
                        // The uncanonicalized id is preferred when it is present. Otherwise the
                        // canonical handle id is used.
                        object number = row1["numberex"];
                        // A NULL column arrives as DBNull.Value, whose ToString is empty, so NULL
                        // numberex also falls back to the canonical id.
                        if (number == null || (number != null && string.IsNullOrEmpty(number.ToString())))
                        {
                            thread.numbers[i++] = Convert.ToString(row1["number"]);
                        }
                        else
                        {
                            thread.numbers[i++] = Convert.ToString(number);
                        }

                    }
                }
                return thread;
            }

            #endregion SMS5UpperDao

            #region SMS5UpperDao private methods
            /// <summary>
            /// Returns device paths for a message's attachments, with a leading "~" expanded. For
            /// example, "~/Library/a.jpg" becomes "/var/mobile/Library/a.jpg". Returns null after
            /// logging if the query fails.
            /// </summary>
            private string[] GetSmsAttachmentFileName(SqliteHelper msgSqlite, int messageId)
            {
                // Any failure in the query or the reading loop drops every path found so far and
                // returns null.
                try
                {
                    // Paths are collected in the row order of the attachment join.
                    List<string> fileNameList = new List<string>();

                    // Runs SMSItemAttachmentFileName, the same join that GetSmsAttachmentList
                    // uses.
                    using (SqliteDataReader dr = msgSqlite.ExecuteReader(SMSItemAttachmentFileName, new SqliteParameter("@messageId", messageId)))
                    {
                        while (dr.Read())
                        {
                            // Convert.ToString gives an empty string for a NULL filename, and such
                            // rows are skipped.
                            string location = Convert.ToString(dr["filename"]);
                            if (!string.IsNullOrEmpty(location))
                            {
                                // Remove and Insert both change the same StringBuilder, so the
                                // result is the path with "~" replaced by "/var/mobile".
                                if (location.StartsWith("~"))
                                {
                                    StringBuilder strBuilder = new StringBuilder(location);
                                    StringBuilder strBuilder1 = strBuilder.Remove(0, 1);
                                    strBuilder.Insert(0, "/var/mobile");
                                    location = strBuilder.ToString();
                                }
                                fileNameList.Add(location);
                            }
                        }
                    }
                    return fileNameList.ToArray();
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetSmsAttachmentFileName ExecuteReader" + ex.Message, LogerLevel.Error);
                    // Null, not an empty array, signals a failed query. An attachment-free message
                    // returns an empty array.
                    return null;
                }

            }
            /// <summary>
            /// Joins message_attachment_join to attachment, so each row is one attachment of the
            /// given message, with its guid, file name and MIME type.
            /// </summary>
            private static string SMSItemAttachmentFileName = "select guid, [filename] as [fileName] ,[mime_type] as [mimeType]" +
                " from [message_attachment_join] a join [attachment] b On a.attachment_id=b.[Rowid] where [message_id]=@messageId";

            /// <summary>
            /// One item per attachment row, with its id taken from the row's guid. Any failure,
            /// including a guid that does not parse, is logged, and null is returned for the whole
            /// list.
            /// </summary>
            public List<AttachmentDBItem> GetSmsAttachmentList(SqliteHelper msgSqlite, int messageId)
            {
                // The list is built in the row order of the join. That order is what ParseSMSItem
                // pairs with the placeholders in the text.
                try
                {
                    List<AttachmentDBItem> attachmentList = new List<AttachmentDBItem>();

                    using (SqliteDataReader dr = msgSqlite.ExecuteReader(SMSItemAttachmentFileName, new SqliteParameter("@messageId", messageId)))
                    {
                        while (dr.Read())
                        {
                            // A new item for each row, even when the row has no filename.
                            AttachmentDBItem attachmentItem = new AttachmentDBItem();
                            attachmentItem.smsDBItemId = messageId;
                            // A NULL filename becomes an empty string, so the item keeps an empty
                            // filename and no location.
                            string location = Convert.ToString(dr["filename"]);
                            if (!string.IsNullOrEmpty(location))
                            {
                                // A leading "~" stands for "/var/mobile", matching the prefix
                                // GetAttachmentStream strips when it builds the backup key.
                                if (location.StartsWith("~"))
                                {
                                    // Same rewrite as in GetSmsAttachmentFileName: "~/Library/x"
                                    // becomes "/var/mobile/Library/x".
                                    StringBuilder strBuilder = new StringBuilder(location);
                                    StringBuilder strBuilder1 = strBuilder.Remove(0, 1);
                                    StringBuilder strBuilder2 = strBuilder.Insert(0, "/var/mobile");
                                    location = strBuilder.ToString();
                                }
                                attachmentItem.location = location;
                            }
                            // The column reads as DBNull for NULL, whose ToString gives an empty
                            // MIME type.
                            attachmentItem.mimeType = dr["mimeType"].ToString();
                            // filename keeps the full device path here. ParseSMSItem later
                            // shortens it to the last segment for display.
                            attachmentItem.filename = location;
                            // The guid column must parse as a GUID. If it does not, the Guid
                            // constructor throws, and the catch below drops the whole list.
                            attachmentItem.id = new Guid(dr["guid"].ToString());
                            attachmentList.Add(attachmentItem);
                        }
                    }
                    // May be empty. ParseSMSItem then emits text parts only, and placeholders add
                    // nothing.
                    return attachmentList;
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetSmsAttachmentList data reader" + ex.Message, LogerLevel.Error);
                    return null;
                }
                
            }

            /// <summary>
            /// Builds an item from one message row. The text is split into text parts and media
            /// parts around placeholder characters, then the number, service, time and send state
            /// are filled in.
            /// </summary>
            private SmsDBItem ParseSMSItem(SqliteHelper msgSqlite, DataRow row)
            {
                // Fields are filled step by step, and later steps may override smsType.
                SmsDBItem item = new SmsDBItem();

                // The message ROWID, used as smsDBItemId for every part built below.
                item.id = Convert.ToInt32(row["id"]);
                string subject = string.Empty;
                if (row["subject"] != DBNull.Value)
                {
                    // A NULL subject leaves subject empty, and then no "[subject]" prefix is added
                    // to any text part.
                    subject = Convert.ToString(row["subject"]);
                    item.subject = subject;
                }
                // body keeps the raw text, including any placeholder characters, while the parts
                // below split it up.
                item.body = Convert.ToString(row["text"]);

                // Receives the ordered text and media parts that become item.attachments.
                List<AttachmentDBItem> attachmentList = new List<AttachmentDBItem>();
                // Stays null when the message has no attachments or when GetSmsAttachmentList
                // failed. No media part is built in either case.
                List<AttachmentDBItem> mediaList = null;
                // When the message is flagged as having attachments, it is typed as MMS and its
                // attachment rows are loaded. The service check below can still retype it as
                // iMessage or SMS.
                if (Convert.ToInt32(row["cache_has_attachments"]) == 1)
                {
                    item.smsType = SmsDBType.MMS;
                    // A failed attachment query returns null here, which leaves the message
                    // without media parts.
                    mediaList = GetSmsAttachmentList(msgSqlite, item.id);
                }
                else
                {
                    item.smsType = SmsDBType.SMS;
                }
             
                // SafeGetStr gives the text used for splitting. The loop below assumes a non-null
                // string.
                string text = IOSUtils.SafeGetStr(row, "text");

                // Index of the last media entry used. It starts at -1, so the first placeholder
                // raises it to 0 before use.
                int zeroInt = -1;
                string s = string.Empty;
                // Holds the text gathered since the last placeholder.
                StringBuilder sb = new StringBuilder(s);
                // Set after the subject has been prefixed once, so later text parts appear without
                // it.
                bool isFirstText = false;
                for (int i = 0; i < text.Length; ++i)
                {
                    // Each character 65532 in the text closes the text gathered so far and pulls
                    // the next entry from mediaList by position. The first placeholder uses
                    // mediaList[0], the second mediaList[1], and so on. Placeholders beyond the
                    // list length add no media part.
                    if (text[i] == 65532)
                    {
                        // Two placeholders in a row leave sb empty, so no empty text part is added
                        // between them.
                        if (sb.Length > 0)
                        {
                            string newStr = string.Empty;
                            // The subject is meant to appear once, in front of the first text
                            // part. Text parts are "text/plain" items whose value is the gathered
                            // text.
                            if (!string.IsNullOrEmpty(subject) && !isFirstText)
                            {
                                isFirstText = true;
                                newStr = "[" + subject + "]\n" + sb.ToString();
                            }
                            else
                            {
                                newStr = sb.ToString();
                            }
                            // Each text part gets a new random id, so its id differs from one read
                            // to the next.
                            attachmentList.Add(new AttachmentDBItem()
                            {
                                id = Guid.NewGuid(),
                                smsDBItemId = item.id,
                                mimeType = "text/plain",
                                value = newStr,
                                type = AttachmentDBItemType.Text
                            });
                            // Clears the gathered text so the next part starts empty.
                            sb.Remove(0, sb.Length);
                        }

                        // Advances once for each placeholder, whether or not text came before it.
                        zeroInt++;
                        if (mediaList != null)
                        {
                            // Placeholders beyond the end of mediaList are skipped quietly, so a
                            // list shorter than the placeholder count loses the extra media.
                            if (mediaList.Count - 1 >= zeroInt)
                            {
                                // Only the last path segment becomes the display file name, with
                                // invalid file name characters replaced by '_'. The full location
                                // is kept for opening the file.
                                string[] fileNames = mediaList[zeroInt].filename.Split('/');
                                // The location carried over here is the path GetAttachmentStream
                                // later maps to a backup file.
                                attachmentList.Add(new AttachmentDBItem()
                                    {
                                        id = Guid.NewGuid(),
                                        smsDBItemId = item.id,
                                        filename = IOSUtils.ReplaceFileNameInvliadChars(fileNames[fileNames.Length - 1], '_'),
                                        location = mediaList[zeroInt].location,
                                        mimeType = mediaList[zeroInt].mimeType,
                                        type = AttachmentDBItemType.GUID
                                    });
                            }
                        }
                    }
                    else//得到短信的主体字符
                    {
                        // Ordinary characters build up until the next placeholder or the end of
                        // the text.
                        sb.Append(text[i]);
                    }
                }
                // A message without attachments keeps its text in the body alone.
                if (sb.Length > 0 && mediaList != null)
                {
                    // Trailing text after the last placeholder gets the subject prefix only if no
                    // earlier text part took it.
                    string newStr = string.Empty;
                    if (!string.IsNullOrEmpty(subject) && !isFirstText)
                    {
                        newStr = "[" + subject + "]\n" + sb.ToString();
                    }
                    else
                    {
                        newStr = sb.ToString();
                    }

                    // Added last, so the parts keep the order they have in the message.
                    attachmentList.Add(new AttachmentDBItem()
                    {
                        id = Guid.NewGuid(),
                        smsDBItemId = item.id,
                        mimeType = "text/plain",
                        value = newStr,
                        type = AttachmentDBItemType.Text
                    });
                    sb.Remove(0, sb.Length);
                }

                // For a message without attachments this array is empty, and the text is read from
                // body.
                item.attachments = attachmentList.ToArray();

                // Same rule as for thread numbers: the uncanonicalized id when present, otherwise
                // the canonical handle id.
                object number = row["numberex"];
                if (number == null || (number != null && string.IsNullOrEmpty(number.ToString())))
                {
                    item.number = Convert.ToString(row["number"]);//得到短信的发送号码number
                }
                else
                {
                    item.number = Convert.ToString(number);
                }

                // Only reached when the handle join gave no number at all.
                if (string.IsNullOrEmpty(item.number))
                {
                    // A NULL account becomes an empty string, and item.number then stays empty.
                    string account = Convert.ToString(row["account"]);
                    if (!string.IsNullOrEmpty(account))
                    {
                        // When the handle gives no number, the account is used without its first
                        // two characters. For example, "ab12345" gives "12345".
                        item.number = account.Substring(2, account.Length - 2);
                    }
                }

                //增加对服务的记录
                if (row.Table.Columns.Contains("service"))
                {
                    // A NULL service becomes an empty string and takes the SMS branch.
                    string strService = Convert.ToString(row["service"]);
                    // A case-insensitive match, so "iMessage" and "IMESSAGE" both count. This
                    // overrides the MMS type set for attachment messages.
                    if (string.Compare(strService, "iMessage", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        item.smsType = SmsDBType.IMessage;
                        item.service = SmsDBServiceType.IMeassage;
                    }
                    else
                    {
                        // Any other service resets both fields to SMS, including messages typed
                        // MMS above.
                        item.service = SmsDBServiceType.SMS;
                        item.smsType = SmsDBType.SMS;
                    }
                }
                else
                {
                    // Fallback when the row has no service column at all.
                    item.service = SmsDBServiceType.SMS;
                }

                // A NULL date is DBNull.Value, not null, so it passes this test and then fails
                // TryParse, leaving item.time at its default.
                if (row["time"] != null)
                {
                    long times = 0;
                    // The raw value is parsed from its string form. With version 1, a value of
                    // 400000000 counts from 2001 and 1300000000 counts from 1970.
                    if (long.TryParse(row["time"].ToString(), out times))
                    {
                        // version holds the minor number of the device version. When it is 0,
                        // every time is read as seconds from 2001. Otherwise a value above
                        // 1000000000 is read as seconds from 1970, and anything else as seconds
                        // from 2001.
                        if (version == 0)
                            item.time = GetEmailDateTime(times, OriginType.iMessageOrIOS60);
                        else if (times > 1000000000)
                            item.time = GetEmailDateTime(times, OriginType.SMS);
                        else
                            item.time = GetEmailDateTime(times, OriginType.iMessageOrIOS6);
                    }
                }

                // For outgoing messages, only issent == 1 together with error == 0 counts as Sent,
                // and anything else is SendFailed. Incoming messages are always Received, and
                // their read flag comes from isread.
                int isfromme = Convert.ToInt32(row["isfromme"].ToString());
                if (isfromme == 1)
                {
                    // issent and error are read only for outgoing rows.
                    int issent = Convert.ToInt32(row["issent"].ToString());
                    int error = Convert.ToInt32(row["error"].ToString());
                    if (issent == 1 && error == 0)
                    {
                        // Outgoing rows never set read, so it keeps its default.
                        item.sendState = SmsDBSendState.Sent;
                    }
                    else
                    {
                        item.sendState = SmsDBSendState.Fail;
                    }
                }
                else
                {
                    int isread = Convert.ToInt32(row["isread"].ToString());
                    // Every incoming row is an inbox item, and its read flag comes directly from
                    // is_read.
                    item.sendState = SmsDBSendState.InBox;
                    item.read = isread == 1;
                }
                // The returned item is fully populated. GetItem hands it on without further
                // changes.
                return item;
            }

            /// <summary>
            /// Explicit interface implementation. SMSDB reads it to open the same database for
            /// Pieces attachments.
            /// </summary>
            string ISMSDBDao.SmsDBPath
            {
                get { return this.smsDBPath; }
            }
            #endregion SMS5UpperDao
        }
        #endregion
        #region section 4/section 5 lower

        /// <summary>
        /// Reader for the message and msg_group layout. When readIMessage is set, iMessage chats
        /// from madrid_chat are listed as well. Locking and helper ownership follow the same
        /// pattern as SMS5UpperDao.
        /// </summary>
        public class SMS5LowerDao : ISMSDBDao
        {

            #region SMS5LowerDao Members
            public const string AddressQuerySql = ""
            + "select person.[ROWID] as id,person.[First] as first,person.[Last] as last,person.[Middle] as middle "
            + " ,min([ROWID]) from (select * from ABMultiValue where property = @property and value = @value) propertis , ABPerson "
            + " person  where propertis.[record_id] = person.rowid  ";

            /// <summary>
            /// The first half lists one-to-one iMessage chats keyed by handle. The second half
            /// lists group chats keyed by room name. Rows with madrid_flags 4097 are counted as
            /// unread.
            /// </summary>
            public const string IMSGThreadsQuerySql = ""
            + "SELECT b.madrid_handle as madrid,a.total as msg_count,b.date as lastTime, b.flags as flags, b. text as snippet,c.madrid_roomname as roomname,c.unReadCount as unread_count,d.participants as participants "
            + "FROM (SELECT COUNT(*) as total, madrid_handle FROM message "
            + "WHERE madrid_handle in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle) a "
            + "LEFT JOIN "
            + " (SELECT DISTINCT(date), flags, text, madrid_handle "
            + "FROM message WHERE date in "
            + "(SELECT MAX(date) FROM message WHERE madrid_handle in"
            + " (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle) "
            + "AND madrid_roomname is null  "
            + "AND madrid_handle "
            + "in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) "
            + "GROUP by madrid_handle) "
            + "b, "
            + " (SELECT madrid_roomname,madrid_handle, "
            + "count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount "
            + "FROM message WHERE madrid_handle in "
            + " (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle)c "
            + "  ,(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is null) d "
            + "ON b.madrid_handle = a.madrid_handle AND a.madrid_handle = c.madrid_handle And c.madrid_handle = d.chat_identifier  "
            + "UNION "
            + "SELECT b.madrid_handle,a.total as msg_count, b.date as lastTime,b.flags as flags, b. text as snippet, c.madrid_roomname as roomname,c.unReadCount as unReadCount,d.participants as participants "
            + "FROM (SELECT COUNT(*) as total, madrid_roomname FROM message "
            + "WHERE madrid_roomname in "
            + "(SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) "
            + "GROUP by madrid_roomname)"
            + " a LEFT JOIN "
            + "(SELECT date, flags, madrid_handle,text, madrid_roomname "
            + "FROM message WHERE date in (SELECT MAX(date) FROM message "
            + "WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by  madrid_roomname) "
            + "AND madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) "
            + "b, "
            + "(SELECT madrid_roomname, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message "
            + "WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by  madrid_roomname)c, "
            + "(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is not null) d "
            + "ON b.madrid_roomname = a.madrid_roomname AND a.madrid_roomname = c.madrid_roomname And c.madrid_roomname = d.chat_identifier  ";

            /// <summary>
            /// Values of the SMS flags column as this reader interprets them.
            /// </summary>
            public enum SMSFlags : int
            {
                /// <summary>
                /// Used by ParseSMSThread and ParseSMSItem in this reader. Flag values not listed
                /// here map to Unknown, except 129, which ParseSMSItem hides.
                /// </summary>
                Read = 2, Send = 3, SendError = 33
            };

            /// <summary>
            /// Values of the madrid_flags column as this reader interprets them.
            /// </summary>
            public enum MadridFlags : int
            {
                /// <summary>
                /// Used by ParseIMessageThread and ParseSMSItem. ParseIMessageThread treats all
                /// four read and unread values as inbox, and ParseSMSItem tells read from unread.
                /// </summary>
                Read = 12289, ReadLink = 77825, Unread = 4097, UnreadLink = 69633, Send = 36869, SendError = 5, SendLinkError = 65541
            }

            /// <summary>
            /// Builds one row per msg_group: its message count, its unread count from madrid_flags,
            /// and its latest message, picked as the message whose date equals the group's maximum
            /// integer date. If two messages share that date, GROUP BY keeps one of them.
            /// </summary>
            public const string SMSThreadsQuerySql = ""
            + "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet,c.date as time,c.flags as flags "
            + "FROM  "
            + "(SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group) Group BY group_id) b "
            + "LEFT JOIN "
            + " (SELECT group_id as aid,count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount " 
            + " FROM message WHERE group_id in "
            + "(SELECT ROWID FROM msg_group) GROUP BY group_id) a, "
            + "(SELECT date,flags,text,group_id as cid "
            + "FROM message WHERE date in (SELECT  Max(cast(date as INTEGER)) "
            + "FROM message WHERE group_id in "
            + " (SELECT ROWID FROM msg_group) GROUP BY group_id) "
            + "AND group_id in (SELECT ROWID FROM msg_group) "
            + "GROUP BY group_id) c "
            + "ON a.aid = b.bid AND a.aid = c.cid ";

            /// <summary>
            /// Same as SMSThreadsQuerySql but with the unread count fixed at 0, because this query
            /// does not read madrid_flags.
            /// </summary>
            public const string iOS4_SMSThreadsQuerySql = ""
            + "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet,c.date as time,c.flags as flags "
            + "FROM  "
            + "(SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group) Group BY group_id) b "
            + "LEFT JOIN "
            + " (SELECT group_id as aid,0 as unreadCount "
            + " FROM message WHERE group_id in "
            + "(SELECT ROWID FROM msg_group) GROUP BY group_id) a, "
            + "(SELECT date,flags,text,group_id as cid "
            + "FROM message WHERE date in (SELECT  Max(cast(date as INTEGER)) "
            + "FROM message WHERE group_id in "
            + " (SELECT ROWID FROM msg_group) GROUP BY group_id) "
            + "AND group_id in (SELECT ROWID FROM msg_group) "
            + "GROUP BY group_id) c "
            + "ON a.aid = b.bid AND a.aid = c.cid ";

            public const string IMSGThreadQuerySql = ""
            + "SELECT b.madrid_handle as madrid,a.total as msg_count,b.date as lastTime, b.flags as flags, b. text as snippet,c.madrid_roomname as roomname,c.unReadCount as unread_count,d.participants as participants "
            + "FROM (SELECT COUNT(*) as total, madrid_handle FROM message "
            + "WHERE madrid_handle in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle) a "
            + "LEFT JOIN "
            + " (SELECT DISTINCT(date), flags, text, madrid_handle "
            + "FROM message WHERE date in "
            + "(SELECT MAX(date) FROM message WHERE madrid_handle in"
            + " (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle) "
            + "AND madrid_roomname is null  "
            + "AND madrid_handle "
            + "in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) "
            + "GROUP by madrid_handle) "
            + "b, "
            + " (SELECT madrid_roomname,madrid_handle, "
            + "count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount "
            + "FROM message WHERE madrid_handle in "
            + " (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null "
            + "GROUP by madrid_handle)c "
            + "  ,(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is null) d "
            + "ON b.madrid_handle = a.madrid_handle AND a.madrid_handle = c.madrid_handle And c.madrid_handle = d.chat_identifier  "
            + "UNION "
            + "SELECT b.madrid_handle,a.total as msg_count, b.date as lastTime,b.flags as flags, b. text as snippet, c.madrid_roomname as roomname,c.unReadCount as unReadCount,d.participants as participants "
            + "FROM (SELECT COUNT(*) as total, madrid_roomname FROM message "
            + "WHERE madrid_roomname in "
            + "(SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) "
            + "GROUP by madrid_roomname)"
            + " a LEFT JOIN "
            + "(SELECT date, flags, madrid_handle,text, madrid_roomname "
            + "FROM message WHERE date in (SELECT MAX(date) FROM message "
            + "WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by  madrid_roomname) "
            + "AND madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) "
            + "b, "
            + "(SELECT madrid_roomname, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message "
            + "WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by  madrid_roomname)c, "
            + "(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is not null) d "
            + "ON b.madrid_roomname = a.madrid_roomname AND a.madrid_roomname = c.madrid_roomname And c.madrid_roomname = d.chat_identifier  "
            + "where statistics.[id] = @id";

            public const string SMSThreadQuerySql = ""
            + "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet,c.date as time,c.flags as flags "
            + "FROM  "
            + "(SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group) Group BY group_id) b "
            + "LEFT JOIN "
            + " (SELECT group_id as aid,count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount "
            + " FROM message WHERE group_id in "
            + "(SELECT ROWID FROM msg_group) GROUP BY group_id) a, "
            + "(SELECT date,flags,text,group_id as cid "
            + "FROM message WHERE date in (SELECT  Max(cast(date as INTEGER)) "
            + "FROM message WHERE group_id in "
            + " (SELECT ROWID FROM msg_group) GROUP BY group_id) "
            + "AND group_id in (SELECT ROWID FROM msg_group) "
            + "GROUP BY group_id) c "
            + "ON a.aid = b.bid AND a.aid = c.cid  where a.aid = @id";

            /// <summary>
            /// Lists madrid_chat entries that have no messages at all, both group chats by room
            /// name and one-to-one chats by handle, so that empty conversations still appear.
            /// </summary>
            private const string IMSGThreadsNullQuerySql = ""
            + "Select chat_identifier,roomname,properties,participants from (select chat_identifier,roomname,properties,chatCount,participants "
            + "from (SELECT "
            + "chat_identifier,properties,room_name as roomname, participants "
            + "FROM madrid_chat Where room_name  is not null) a "
            + "left join (SELECT COUNT(*) as chatCount,madrid_roomname  FROM message GROUP BY madrid_roomname) b on b.madrid_roomname=a.roomname)"
            + "where chatCount is null "
            + "UNION "
            + "Select chat_identifier,roomname,properties,participants from (select chat_identifier,roomname,properties,chatCount,participants from "
            + "(SELECT chat_identifier,properties,room_name as roomname, participants "
            + "FROM madrid_chat Where room_name  is  null) a "
            + "left join (SELECT COUNT(*) as chatCount,madrid_handle  FROM message Where madrid_roomname is null GROUP BY madrid_handle) b on b.madrid_handle=a.chat_identifier) where chatCount is null";


            /// <summary>
            /// Selects every message with the madrid columns, aliased to the names that
            /// ParseSMSItem and ParseAttachmentList read.
            /// </summary>
            public const string SMSItemsFilesQuerySql = ""
            + "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,"
            + "[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,"
            + "[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],"
            +"   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags] "
            + " from [message]";

            /// <summary>
            /// Like SMSItemsFilesQuerySql, but it also returns madrid_service as service and
            /// madrid_flags in place of flags.
            /// </summary>
            public const string IMSGItemsFilesQuerySql = ""
            + "Select [message].[ROWID] as id,[message].[madrid_handle], [message].[madrid_account] as madridAccount,"
            +"[message].[text], [message].[address] ,[message].[madrid_attributedBody] as [attributedBody],[message].madrid_error as madridError,[message].[subject] as subject, [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],"
            +"[message].[date], [message].[read] , [message].[madrid_service] as service, [message].[madrid_flags] as [flags] "
            +" from [message]";
            /// <summary>
            /// Layout without the madrid columns. Those columns are returned as constants or null,
            /// so the parsers can read the same column names either way.
            /// </summary>
            public const string iOS4_SMSItemsFilesQuerySql = ""
            + "Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,"
            + "null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,"
            + "null as [attributedBody], "
            + "[message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message]";

            //flags = 2 for received
            //flags = 3 for sent
            //flags = 33 for sending failed
            public const string SMSThreadItemsQuerySql = ""
            + "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,"
            + "[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,"
            + "[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],"
            + "   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags] "
            + " from [message] where [message].[group_id] = @groupId And association_id<>0 GROUP BY association_id UNION "
            + "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,"
            + "[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,"
            + "[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],"
            + "   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags] "
            + " from [message] where [message].[group_id] = @groupId And association_id=0";

            /// <summary>
            /// Rows with a non-zero association_id are collapsed by GROUP BY to one row per
            /// association. Rows with association_id 0 are all kept, and the UNION merges both
            /// sets. The madrid columns are returned as constants or NULL, so the parsers use one
            /// code path.
            /// </summary>
            public const string iOS4_SMSThreadItemsQuerySql = ""
            + "Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,"
            + "null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read ,"
            + "null as [attributedBody], "
            + "[message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message] where [message].[group_id] = @groupId "
            + "And association_id<>0 GROUP BY association_id UNION "
            + "Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,"
            + "null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read ,"
            + "null as [attributedBody], "
            + "[message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message] where [message].[group_id] = @groupId "
            + "And association_id=0";

            /// <summary>
            /// A one-to-one chat matches on handle with no room. A group chat matches on room name.
            /// Both use the same parameter.
            /// </summary>
            public const string IMSGThreadItemsQuerySql = ""
            + "Select [message].[ROWID] as id,[message].[madrid_handle], [message].[madrid_account] as madridAccount,"
            + "[message].[text], [message].[address] ,[message].[madrid_attributedBody] as [attributedBody],[message].madrid_error as madridError,[message].[subject] as subject, [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],"
            + "[message].[date], [message].[read] , [message].[madrid_service] as service, [message].[madrid_flags] as [flags] "
            + " from [message]"
            + " Where ([madrid_roomname] is null And  [madrid_handle] = @roomName) Or [madrid_roomname] = @roomName ";

            public const string SMSItemAttachment = ""
            + "select [filename] as [fileName]"
            + ",[mime_type] as [mimeType] from [madrid_attachment] where [attachment_guid]=@guid";

            /// <summary>
            /// Loads one message by ROWID with the same columns as the thread item queries.
            /// </summary>
            public const string SMSItemQuerySql = ""
            + "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,"
            + "[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,"
            + "[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],"
            + "   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags] "
            + " from [message] where [message].[ROWID] = @id";

            /// <summary>
            /// All msg_pieces rows of one message. ParseAttachmentList uses it when a message has
            /// recipients but no attributed body.
            /// </summary>
            private const string SMSItemMsgPieces = "select [ROWID] as [ROWID] ,[data] as [data],[content_loc] as [contentLoc] ,[content_type] as [mimeType]" +
            " from [msg_pieces] where [message_id]=@messageId";

            /// <summary>
            /// Reads only the data BLOB of one piece by ROWID.
            /// </summary>
            private const string SMSItemMsgPiecesData = "select [data] as [data]" +
            " from [msg_pieces] where [ROWID]=@ROWID";

            #endregion SMS5LowerDao

            #region SMS5LowerDao Variable
            /// <summary>
            /// Path of the database file. It is opened for every call and measured by GetSMSSize.
            /// </summary>
            private string smsDBPath;
            /// <summary>
            /// True only for major version 5. It selects the madrid-aware queries and adds the
            /// iMessage thread listings.
            /// </summary>
            private bool readIMessage;

            /// <summary>
            /// Participant addresses for one msg_group, read from the address column.
            /// </summary>
            private string msgNumberSql = "Select * from [group_member] g where g.[group_id] = @groupId";
            /// <summary>
            /// Shared lock from SMSDB. Besides the database access, it keeps concurrent calls from
            /// sharing dateList.
            /// </summary>
            private object syncRoot;

            /// <summary>
            /// Only stores its arguments. The database is opened lazily for each call.
            /// </summary>
            public SMS5LowerDao(string smsDBPath, bool readIMessage, object syncRoot)
            {
                this.smsDBPath = smsDBPath;
                this.readIMessage = readIMessage;
                this.syncRoot = syncRoot;
            }
            #endregion SMS5LowerDao

            #region SMS5LowerDao Methods

            /// <summary>
            /// A new helper for each call, disposed by the caller in finally.
            /// </summary>
            SqliteHelper GetSMSSqliteHelper()
            {
                return new SqliteHelper(smsDBPath);
            }

            /// <summary>
            /// Same lock, open, delegate and dispose pattern as SMS5UpperDao.GetSMSCount.
            /// </summary>
            public int GetSMSCount()
            {
                SqliteHelper msgSqlite = null;
                int count = 0;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    count = GetSMSCount(msgSqlite);
                    return count;
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Adds up msg_count over every listed thread, SMS and iMessage alike. Empty chats add
            /// 0.
            /// </summary>
            public int GetSMSCount(SqliteHelper msgSqlite)
            {
                int count = 0;
                foreach (SmsDBThread thread in GetThreads(msgSqlite))
                {
                    count += thread.messageCount;
                }
                return count;
            }

            /// <summary>
            /// The byte length of the database file. No lock is taken because the database is not
            /// opened.
            /// </summary>
            public long GetSMSSize()
            {
                FileInfo fi = new FileInfo(smsDBPath);
                return fi.Length;
            }
            /// <summary>
            /// Lock and helper wrapper around GetThreads(SqliteHelper).
            /// </summary>
            public SmsDBThread[] GetThreads()
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreads(msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }

            }
            /// <summary>
            /// SMS threads come first, then iMessage threads and empty chats when readIMessage is
            /// set. All are sorted together at the end.
            /// </summary>
            public SmsDBThread[] GetThreads(SqliteHelper msgSqlite)
            {
                List<SmsDBThread> ls = new List<SmsDBThread>();

                string sql = string.Empty;
                // The iOS4 variant avoids madrid_flags, which that layout does not have, and
                // reports 0 unread for every group.
                if (readIMessage)
                {
                    sql = SMSThreadsQuerySql;
                }
                else
                {
                    sql = iOS4_SMSThreadsQuerySql;
                }
                // SMS groups are parsed first. ParseSMSThread always returns a thread.
                DataTable dt = msgSqlite.ExecuteQuery(sql);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        SmsDBThread tmpThread = ParseSMSThread(msgSqlite, dr);
                        ls.Add(tmpThread);
                    }
                }
                if (readIMessage)
                {
                    // The iMessage listing covers one-to-one chats by handle and group chats by
                    // room name, each with its count, last message and unread count.
                    dt = msgSqlite.ExecuteDataTable(IMSGThreadsQuerySql);
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // iMessage threads have no numeric id and use -1. They are later
                            // identified by ChatRoomName.
                            SmsDBThread tmpThread = ParseIMessageThread(msgSqlite, dr);

                            ls.Add(tmpThread);
                        }
                    }

                    //读取没有message信息的chat
                    dt = msgSqlite.ExecuteDataTable(IMSGThreadsNullQuerySql);
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            SmsDBThread tmpThread = ParseIMessageNullThread(msgSqlite, dr);
                            ls.Add(tmpThread);
                        }
                    }
                }

                // The final order comes only from SmsThreadComparer, not from which query produced
                // a thread.
                ls.Sort(new SmsThreadComparer());

                return ls.ToArray();
            }

            //解决ios网络问题，导致重复短信
            private bool GetSmsDbThreadTryGetValue(List<NumberSmsDbThread> numberSmsDbThreadList, string number, out SmsDBThread tmpThread)
            {
                // Linear scan. The first entry whose number matches through CompareEmailOrNumber
                // wins. With no match, the method returns false and tmpThread is null.
                bool ret = false;
                tmpThread = null;
                foreach (NumberSmsDbThread smsThread in numberSmsDbThreadList)
                {
                    NumberSmsDbThread tmpNumberSmsDbThread = smsThread;
                    if (CompareEmailOrNumber(tmpNumberSmsDbThread.Number, number))
                    {
                        ret = true;
                        tmpThread = tmpNumberSmsDbThread.SmsDBThread;
                        break;
                    }
                }
                return ret;
            }

            /// <summary>
            /// A thread for a chat without messages: zero counts, Unknown state, and a time taken
            /// from the properties plist when one is present. Returns null if the plist has no
            /// "real" value.
            /// </summary>
            private SmsDBThread ParseIMessageNullThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread thread = new SmsDBThread();

                // Empty iMessage chats have no group id either, so they are found through
                // ChatRoomName.
                thread.id = -1;
                thread.messageCount = 0;
                thread.snippet = string.Empty;

                if (dataRow["roomname"] != DBNull.Value)
                {
                    // A group chat is named by its room name. A one-to-one chat falls back to its
                    // chat identifier below.
                    thread.ChatRoomName = Convert.ToString(dataRow["roomname"]);
                }
                else
                {
                    thread.ChatRoomName = Convert.ToString(dataRow["chat_identifier"]);
                }

                thread.unReadCount = 0;
                thread.allRead = thread.unReadCount == 0;
                // Without a properties plist, thread.time keeps its default.
                if (dataRow["properties"] != DBNull.Value)
                {
                    byte[] data = dataRow["properties"] as byte[];
                    byte[] output;
                    if (PListHelper.Plist2XML(data, out output))
                    {
                        // The XML bytes are decoded with the system's default code page.
                        string xml = System.Text.Encoding.Default.GetString(output);

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                        XmlNodeList items = doc.GetElementsByTagName("real");
                        if (items.Count == 0)
                        {
                            // A plist without any real element drops the whole thread.
                            return null;
                        }
                        string msgtime = items[0].InnerText;

                        // A fractional plist value is truncated toward zero by the cast from
                        // double.
                        long time = (long)Convert.ToDouble(msgtime);
                        thread.time = GetEmailDateTime(time, OriginType.SMS);
                    }
                }

                thread.lastState = SmsDBSendState.None;
                // Group chats list their participants from the plist "string" entries. One-to-one
                // chats use the chat identifier as the only number.
                if (dataRow["roomname"] != DBNull.Value && dataRow["participants"] != DBNull.Value)
                {
                    // Every string element in the participants plist becomes a participant, in
                    // document order.
                    byte[] data = dataRow["participants"] as byte[];
                    byte[] output;
                    if (PListHelper.Plist2XML(data, out output))
                    {
                        string xml = System.Text.Encoding.Default.GetString(output);

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null; 
                        doc.LoadXml(xml);
                        XmlNodeList items = doc.GetElementsByTagName("string");
                        int i = 0;
                        // The array is sized from the string elements found, so it has exactly one
                        // slot for each of them.
                        thread.numbers = new string[items.Count];
                        foreach (XmlNode xmlnode in items)
                        {
                            thread.numbers[i++] = xmlnode.InnerText;
                        }
                    }
                }
                else
                {
                    // Used for one-to-one chats, and for group chats whose participants column is
                    // NULL.
                    thread.numbers = new string[] { Convert.ToString(dataRow["chat_identifier"]) };
                }

                thread.service = SmsDBServiceType.IMeassage;
                return thread;
            }

            /// <summary>
            /// The time follows the same rule as items: a value above 1000000000 is read as seconds
            /// from 1970, and anything else as seconds from 2001.
            /// </summary>
            private SmsDBThread ParseSMSThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread thread = new SmsDBThread();

                // id is the msg_group ROWID. It is the key used later by the participant and item
                // queries.
                thread.id = Convert.ToInt32(dataRow["id"].ToString());
                // Only groups with at least one message come out of the thread query, so msg_count
                // is at least 1.
                thread.messageCount = Convert.ToInt32(dataRow["msg_count"].ToString());
                thread.snippet = Convert.ToString(dataRow["snippet"]);
                // allRead and unReadCount both come from the same column. The iOS4 query fixes it
                // at 0, so every thread there counts as all read.
                thread.allRead = Convert.ToInt32(dataRow["unread_count"]) == 0;

                thread.unReadCount = Convert.ToInt32(dataRow["unread_count"]);

                // Stays 0 and leaves thread.time unset when the date column does not parse as an
                // integer.
                long time = 0;
                if (dataRow["time"] != null)
                {
                    if (long.TryParse(dataRow["time"].ToString(), out time))
                    {
                        if (time > 1000000000)
                            thread.time = GetEmailDateTime(time, OriginType.SMS);
                        else
                            thread.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                    }
                }
                DataTable numberTable = null;
                try
                {
                    // Reads every group_member row of the group. A failed query is logged and
                    // gives an empty numbers array.
                    numberTable = msgSqlite.ExecuteDataTable(msgNumberSql, new SqliteParameter("@groupId", thread.id));
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogerLevel.Error);
                }
                if (numberTable == null || numberTable.Rows.Count == 0)
                {
                    thread.numbers = new string[0];
                }
                else
                {
                    thread.numbers = new string[numberTable.Rows.Count];
                    int i = 0;
                    foreach (DataRow row in numberTable.Rows)
                    {
                        // One number for each member row, taken from its address column, in row
                        // order.
                        thread.numbers[i++] = Convert.ToString(row["address"]);
                    }
                }
                // Only flags 2 and 3 map to a state here. Send errors and other values fall to
                // Unknown.
                switch (Convert.ToInt32(dataRow["flags"].ToString()))
                {
                    case (int)SMSFlags.Read:
                        {
                            thread.lastState = SmsDBSendState.InBox;
                            break;
                        }
                    case (int)SMSFlags.Send:
                        {
                            thread.lastState = SmsDBSendState.Sent;
                            break;
                        }
                    default:
                        thread.lastState = SmsDBSendState.None;
                        break;
                }
                // Every thread from this parser is marked SMS, which later sends its item lookup
                // to the group id queries.
                thread.service = SmsDBServiceType.SMS;
                return thread;
            }

            private SmsDBThread ParseIMessageThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread thread = new SmsDBThread();

                // iMessage threads have no numeric key. ChatRoomName, set next, identifies them.
                thread.id = -1;
                thread.messageCount = Convert.ToInt32(dataRow["msg_count"].ToString());
                thread.snippet = Convert.ToString(dataRow["snippet"]);
                // Kept as an object because the column may be NULL. It is parsed after the room
                // name is set.
                object unreadCount = dataRow["unread_count"];

                if (dataRow["roomname"] != DBNull.Value)
                {
                    // A group chat row carries its room name. A one-to-one row has NULL there and
                    // falls back to the handle.
                    thread.ChatRoomName = Convert.ToString(dataRow["roomname"]);
                }
                else
                {
                    thread.ChatRoomName = Convert.ToString(dataRow["madrid"]);
                }

                int count;
                // A NULL value is DBNull.Value, whose ToString is empty, so TryParse fails and the
                // count becomes 0.
                if (unreadCount != null)
                {
                    if (int.TryParse(unreadCount.ToString(), out count))
                    {
                        thread.unReadCount = count;
                    }
                    else
                    {
                        thread.unReadCount = 0;
                    }
                }
                else
                {
                    thread.unReadCount = 0;
                }
                // Derived from the final unReadCount, so it is true exactly when that is 0.
                thread.allRead = thread.unReadCount == 0;

                long time;
                // A NULL or non-integer lastTime leaves thread.time unset.
                if (dataRow["lastTime"] != null)
                {
                    if (long.TryParse(dataRow["lastTime"].ToString(), out time))
                    {
                        // iMessage times here always count from 2001, with no 1970 threshold
                        // check.
                        thread.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                    }
                }

                // flags comes from the same last message as the snippet and time.
                object flags = dataRow["flags"];
                // A null flags value means no last message was joined, and it is shown as
                // SendFailed.
                if (flags is DBNull)
                {
                    thread.lastState = SmsDBSendState.Fail;
                }
                else
                {
                    // The column is parsed from its string form and then matched against
                    // MadridFlags.
                    switch (Convert.ToInt32(flags.ToString()))
                    {
                        case (int)MadridFlags.Unread:
                        case (int)MadridFlags.Read:
                        case (int)MadridFlags.UnreadLink:
                        case (int)MadridFlags.ReadLink:
                            // Read, unread and their link forms all count as received in the
                            // thread summary.
                            thread.lastState = SmsDBSendState.InBox;
                            break;
                        // Only MadridFlags.Send counts as sent at thread level. ParseSMSItem also
                        // accepts two more values.
                        case (int)MadridFlags.Send:
                            thread.lastState = SmsDBSendState.Sent;
                            break;
                        // Both error values mark the last message as failed.
                        case (int)MadridFlags.SendError:
                        case (int)MadridFlags.SendLinkError:
                            thread.lastState = SmsDBSendState.Fail;
                            break;
                        default:
                            thread.lastState = SmsDBSendState.None;
                            break;
                    }
                }

                // Same participant rule as ParseIMessageNullThread: plist strings for group chats,
                // otherwise the handle alone.
                if (dataRow["roomname"] != DBNull.Value && dataRow["participants"] != DBNull.Value)
                {
                    byte[] data = dataRow["participants"] as byte[];
                    byte[] output;
                    if (PListHelper.Plist2XML(data, out output))
                    {
                        string xml = System.Text.Encoding.Default.GetString(output);

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                        XmlNodeList items = doc.GetElementsByTagName("string");
                        int i = 0;
                        thread.numbers = new string[items.Count];
                        foreach (XmlNode xmlnode in items)
                        {
                            thread.numbers[i++] = xmlnode.InnerText;
                        }
                    }
                }
                else
                {
                    thread.numbers = new string[] { Convert.ToString(dataRow["madrid"]) };
                }

                // Marked iMessage, so GetThreadItems later selects its messages by ChatRoomName.
                thread.service = SmsDBServiceType.IMeassage;
                return thread;
            }

            /// <summary>
            /// Lock and helper wrapper around GetThread(id, threadType, helper).
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                List<SmsDBThread> ls = new List<SmsDBThread>();
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThread(id, threadType, msgSqlite);

                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }

                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Only SMS and iMessage queries exist. Any service other than SMS takes the iMessage
            /// branch.
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                DataTable dt = null;
                // SMS threads are looked up by id, and iMessage threads by the same id with the
                // iMessage query.
                if (threadType == SmsDBServiceType.SMS)
                    dt = msgSqlite.ExecuteDataTable(SMSThreadQuerySql, new SqliteParameter("@id", id));
                else
                    dt = msgSqlite.ExecuteDataTable(IMSGThreadQuerySql, new SqliteParameter("@id", id));

                // A null table or no row gives null. Otherwise only the first row is parsed, with
                // the parser chosen by threadType.
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    if (threadType == SmsDBServiceType.SMS)
                    {
                        return ParseSMSThread(msgSqlite, dr);
                    }
                    else
                    {
                        return ParseIMessageThread(msgSqlite, dr);
                    }
                }
                else
                    return null;
            }

            /// <summary>
            /// Lock and helper wrapper around GetThreadItems(SqliteHelper).
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomName, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreadItems(threadId, roomName, threadType, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }

                    System.Threading.Monitor.Exit(syncRoot);
                }

            }

            /// <summary>
            /// Returns the parsed messages of one thread, leaving out rows the parser drops.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomName, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                List<SmsDBItem> ls = new List<SmsDBItem>();
                DataTable dt;
                // iMessage threads are fetched by room name and SMS threads by group id. The iOS4
                // query is used when the madrid columns are not read.
                if (threadType == SmsDBServiceType.IMeassage)
                {
                    // The room name is bound to both sides of the query's OR, so it matches a
                    // one-to-one handle or a group room name.
                    dt = msgSqlite.ExecuteDataTable(IMSGThreadItemsQuerySql,
                    new SqliteParameter("@roomName", roomName));

                }
                else
                {
                    // Picks the SMS item query that matches the layout, with or without the madrid
                    // columns.
                    if (readIMessage)
                    {
                        dt = msgSqlite.ExecuteDataTable(SMSThreadItemsQuerySql,
                    new SqliteParameter("@groupId", threadId));
                    }
                    else
                    {
                        dt = msgSqlite.ExecuteDataTable(iOS4_SMSThreadItemsQuerySql,
                    new SqliteParameter("@groupId", threadId));
                    }
                }
                if (dt != null)
                {
                    // Reset the duplicate-date filter so that dates from a previous thread do not
                    // hide messages in this one.
                    dateList.Clear();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows the parser returns as null, either hidden flags or duplicate dates,
                        // are left out.
                        SmsDBItem item = ParseSMSItem(msgSqlite, dr, threadType);
                        if (item != null)
                        {
                            if (ls != null)
                            {
                                ls.Add(item);
                            }
                        }
                    }
                }
                return ls.ToArray();
            }

          
            /// <summary>
            /// Lock and helper wrapper around GetItems(SqliteHelper).
            /// </summary>
            public SmsDBItem[] GetItems()
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetItems(msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }

            }
            /// <summary>
            /// Goes thread by thread, so dateList is cleared for each thread, and duplicates are
            /// only checked within a thread.
            /// </summary>
            public SmsDBItem[] GetItems(SqliteHelper msgSqlite)
            {
                List<SmsDBItem> ls = new List<SmsDBItem>();
                foreach (SmsDBThread thread in this.GetThreads(msgSqlite))
                {
                    foreach (SmsDBItem item in this.GetThreadItems(thread.id, thread.ChatRoomName, thread.service, msgSqlite))
                    {
                        ls.Add(item);
                    }
                }
                return ls.ToArray();
            }

            /// <summary>
            /// Lock and helper wrapper. Its result comes from GetItem(id, helper).
            /// </summary>
            public SmsDBItem GetItem(int id)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetItem(id, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Returns null for every id. This reader builds items only through GetThreadItems.
            /// </summary>
            public SmsDBItem GetItem(int id, SqliteHelper msgSqlite)
            {
                return null;
            }

            private SmsDBItem ParseSMSItem(SqliteHelper msgSqlite, DataRow row, SmsDBServiceType threadType)
            {
                SmsDBItem item = new SmsDBItem();
                // SafeGetInt reads the ROWID alias id, which is used as smsDBItemId for the parts.
                item.id = IOSUtils.SafeGetInt(row, "id");
                string subject = string.Empty;
                // The body built from the subject here is replaced whenever text is not null, so
                // the "[subject]" body form only survives when text is null.
                if (row["subject"] != DBNull.Value)
                {
                    subject = Convert.ToString(row["subject"]);
                    if (!string.IsNullOrEmpty(subject))
                        item.body = "[" + subject + "]" + (row["text"] == DBNull.Value ? string.Empty : Convert.ToString(row["text"]));
                    else
                        item.body = row["text"] == DBNull.Value ? string.Empty : Convert.ToString(row["text"]);
                }

                if (row["text"] != DBNull.Value)
                    item.body = row["text"] == DBNull.Value ? string.Empty : Convert.ToString(row["text"]);
                // address, the SMS sender or recipient, takes precedence over madrid_handle.
                if (row["address"] != DBNull.Value)
                {
                    item.number = Convert.ToString(row["address"]);
                }
                else
                {
                    item.number = Convert.ToString(row["madrid_handle"]);
                }

                // When neither address nor handle gives a number, the account is used without its
                // first two characters. For example, "ab12345" gives "12345". The account must
                // then be at least two characters long.
                if (string.IsNullOrEmpty(item.number))
                {
                    // The iOS4 queries return NULL here, so with no address the number stays
                    // empty.
                    string account = Convert.ToString(row["madridAccount"]);
                    if (!string.IsNullOrEmpty(account))
                    {
                        item.number = account.Substring(2, account.Length - 2);
                    }
                }

                // The type follows the thread's service, not anything in the row.
                if (threadType == SmsDBServiceType.IMeassage)
                {
                    item.smsType = SmsDBType.IMessage;
                }
                else
                {
                    item.smsType = SmsDBType.SMS;
                }
                // The read column is converted to a boolean, so 0 gives false and any other
                // integer gives true. The iMessage flag handling below may override it.
                item.read = Convert.ToBoolean(row["read"]);

                // SafeGetInt reads flags. For iMessage rows it holds madrid_flags, and for SMS
                // rows the flags column.
                int flags = IOSUtils.SafeGetInt(row, "flags");
                // iMessage flags decide both the send state and the read state, and override the
                // read column set just above. Flags 45069 and 102405 are treated as sent together
                // with MadridFlags.Send. Any flag not listed gives Unknown.
                if (threadType == SmsDBServiceType.IMeassage)
                {
                    // Chooses the send and read state from the madrid flags.
                    switch (flags)
                    {
                        // Unread incoming iMessage: inbox state with read cleared, whatever the
                        // read column held.
                        case (int)MadridFlags.Unread:
                            {
                                item.sendState = SmsDBSendState.InBox;
                                item.read = false;
                                break;
                            }
                        case (int)MadridFlags.Read:
                        case (int)MadridFlags.ReadLink:
                            {
                                item.sendState = SmsDBSendState.InBox;
                                item.read = true;
                                break;
                            }
                        case (int)MadridFlags.Send:
                        case 45069:
                        case 102405:
                            {
                                item.sendState = SmsDBSendState.Sent;
                                break;
                            }
                       
                        default:
                            {
                                item.sendState = SmsDBSendState.None;
                                break;
                            }
                            
                    }
                }
                else if (threadType == SmsDBServiceType.SMS)
                {
                    // SMS flags map to inbox, sent or failed. Flag 129 is handled on its own
                    // below.
                    switch (flags)
                    {
                        case (int)SMSFlags.Read:
                            item.sendState = SmsDBSendState.InBox;
                            break;
                        case (int)SMSFlags.Send:
                            item.sendState = SmsDBSendState.Sent;
                            break;
                        case (int)SMSFlags.SendError:
                            item.sendState = SmsDBSendState.Fail;
                            break;
                        // Rows with flag 129 are left out of the SMS list completely: a null
                        // return makes GetThreadItems skip the row.
                        case 129:
                            return null;//ios 6.0,hide this message
                        default:
                            item.sendState = SmsDBSendState.None;
                            break;
                    }
                }


                // DBNull.Value is not null, so a NULL date passes this test and then fails
                // TryParse, leaving item.time unset.
                if (row["date"] != null)
                {
                    long time = 0;
                    // Dates are compared raw before conversion, so two rows match only if they
                    // have exactly the same stored value.
                    if (long.TryParse(row["date"].ToString(), out time))
                    {
                        // Sent and failed SMS rows whose raw date was already seen in this thread
                        // are dropped. dateList holds the dates seen in the current GetThreadItems
                        // call, so the first row with a given date wins and later ones return
                        // null.
                        if (threadType == SmsDBServiceType.SMS && item.sendState != SmsDBSendState.InBox)
                        {
                            // Only SMS rows that are not inbox rows take part in the duplicate
                            // check. Received rows with the same date are all kept.
                            if (!dateList.Contains(time))
                            {
                                dateList.Add(time);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        // A raw value above 1000000000 is read as seconds from 1970, and a smaller
                        // one as seconds from 2001. For example, 1300000000 maps to 2011 from
                        // 1970, while 400000000 maps to about 2013 from 2001.
                        if (time > 1000000000)
                            item.time = GetEmailDateTime(time, OriginType.SMS);
                        else
                            item.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                    }
                }

                // Any non-zero iMessage error overrides the send state set from the flags above,
                // including Received, and turns it into SendFailed.
                int error = IOSUtils.SafeGetInt(row, "madridError");
                // madridError is 0 in the iOS4 queries, so this override applies only to layouts
                // with that column.
                if (error != 0)
                {
                    item.sendState = SmsDBSendState.Fail;
                }
                // Attachments are built last, after the row passed every filter above.
                item.attachments = ParseAttachmentList(msgSqlite, row, item);
                return item;
            }
            /// <summary>
            /// dateList is per instance and is cleared at the start of each GetThreadItems call.
            /// Duplicate detection therefore never spans two threads, but two calls running at once
            /// on one instance would share it, which is why callers hold syncRoot.
            /// </summary>
            List<long> dateList = new List<long>();


            /// <summary>
            /// Picks one of three ways to build the parts: the plain text alone, the text split by
            /// the attributed body and attachment GUIDs, or the msg_pieces rows. The choice depends
            /// on which of attributedBody, recipients and madrid_attachmentInfo are present.
            /// </summary>
            private AttachmentDBItem[] ParseAttachmentList(SqliteHelper msgSqlite, DataRow row, SmsDBItem record)
            {
                List<AttachmentDBItem> attachmentList = new List<AttachmentDBItem>();
                // A NULL subject leaves this empty, so no text part gets a prefix.
                string subject = string.Empty;
                if (row["subject"] != DBNull.Value)
                {
                    subject = Convert.ToString(row["subject"]);
                }

                // Holds the text of the single text part in the first two branches.
                string str;
                // Plain-text branch: with no attributed body and an empty or missing recipients
                // value, whether stored as a string or as bytes, the whole text (with any subject
                // prefixed) becomes one text part.
                if (row["attributedBody"] == DBNull.Value && (row["recipients"] == DBNull.Value || (row["recipients"] != DBNull.Value && ((row["recipients"] is string && ((string)row["recipients"]).Length == 0) || ((row["recipients"] is byte[]) && ((byte[])row["recipients"]).Length == 0)))))
                {
                    // One text part holding the whole text. Placeholder characters in it are not
                    // split out.
                    str = IOSUtils.SafeGetStr(row, "text");
                    if (!string.IsNullOrEmpty(subject))
                    {
                        str = "[" + subject + "]\n" + str;
                    }
                    // Exactly one part is produced in this branch, with a new random id.
                    attachmentList.Add(new AttachmentDBItem()
                    {
                        id = Guid.NewGuid(),
                        smsDBItemId = record.id,
                        mimeType = "text/plain",
                        value = str,
                        type = AttachmentDBItemType.Text
                    });
                }
                else if (row["attributedBody"] != DBNull.Value)
                {
                    // The attributed body is present but there is no attachment info, so the
                    // message is text only.
                    if (row["madrid_attachmentInfo"] == DBNull.Value)
                    {
                        // The whole text becomes one part, as in the plain branch.
                        str = IOSUtils.SafeGetStr(row, "text");
                        if (!string.IsNullOrEmpty(subject))
                        {
                            str = "[" + subject + "]\n" + str;
                        }

                        attachmentList.Add(new AttachmentDBItem()
                        {
                            id = Guid.NewGuid(),
                            smsDBItemId = record.id,
                            mimeType = "text/plain",
                            value = str,
                            type = AttachmentDBItemType.Text
                        });
                    }
                    else
                    {
                        // This branch assumes the attachment info column holds bytes. A non-BLOB
                        // value would make the cast give null and the loop throw.
                        byte[] madrid_attachmentInfo = row["madrid_attachmentInfo"] as byte[];
                        //产生一个guid集合
                        List<string> guidList = new List<string>();
                        // Each byte equal to 36 is treated as a marker, and the next 36 bytes are
                        // taken as one GUID string in UTF-8. GUIDs are kept in the order they
                        // appear, and that order is matched one by one to the placeholders in the
                        // text.
                        for (int i = 0; i < madrid_attachmentInfo.Length; ++i)
                        {
                            // For example, a marker at index 10 gives a GUID from bytes 11 to 46.
                            // If fewer than 36 bytes follow a marker, ConstrainedCopy throws and
                            // the exception leaves this method.
                            if (madrid_attachmentInfo[i] == 36)
                            {
                                byte[] guidBytes = new byte[36];
                                System.Array.ConstrainedCopy(madrid_attachmentInfo, i + 1, guidBytes, 0, guidBytes.Length);
                                string guid = System.Text.Encoding.UTF8.GetString(guidBytes);
                                guidList.Add(guid);
                            }
                        }
                        // The plain text whose placeholders drive the splitting below.
                        string text = IOSUtils.SafeGetStr(row, "text");
                        // The attributed body as raw bytes. The fixed offsets below require it to
                        // be at least 122 bytes long.
                        byte[] bytesContent = row["attributedBody"] as byte[];
                        string strContent = string.Empty;


                        // The byte at offset 121 of the attributed body is read as the length of
                        // the text stored from offset 122. The value 129 is handled separately
                        // below. For example, a byte of 12 copies bytes 122 to 133 and decodes
                        // them as UTF-8.
                        int mcontentLen = (int)bytesContent[121];
                        // Every value other than 129 is taken as the direct length of the text.
                        if (mcontentLen != 129)
                        {
                            byte[] contentCopy = new byte[mcontentLen];
                            Array.Copy(bytesContent, 122, contentCopy, 0, mcontentLen);
                            strContent = Encoding.UTF8.GetString(contentCopy);
                        }
                        else
                        {
                            UTF8Encoding utf8 = new UTF8Encoding();
                            byte[] gg = utf8.GetBytes(text);
                            // When the text is exactly 129 characters long, the byte is still read
                            // as a direct length of 129.
                            if (text.Length == 129)
                            {
                                byte[] contentCopy = new byte[mcontentLen];
                                Array.Copy(bytesContent, 122, contentCopy, 0, mcontentLen);
                                strContent = Encoding.UTF8.GetString(contentCopy);
                            }
                            else
                            {
                                // For the 129 case, when the text is not exactly 129 characters,
                                // offsets 122 and 123 are read as a 16-bit length in machine byte
                                // order and the text starts at 124. For example, bytes 0x2C 0x01
                                // on a little-endian host give 300, so bytes 124 to 423 are
                                // decoded.
                                byte[] byLength = new byte[2];
                                Array.Copy(bytesContent, 122, byLength, 0, 2);
                                // The conversion uses the host's byte order, and the result is
                                // treated as a signed 16-bit length.
                                int mcont = (int)BitConverter.ToInt16(byLength, 0);
                                byLength = new byte[mcont];
                                Array.Copy(bytesContent, 124, byLength, 0, mcont);
                                strContent = Encoding.UTF8.GetString(byLength);
                            }
                        }
                        // sb is the decoded attributed-body text. It is consumed from the front as
                        // text parts and placeholders are matched.
                        StringBuilder sb = new StringBuilder(strContent);

                        string[] fileAry = guidList.ToArray();
                        // Index of the last GUID used. It starts at -1, so the first matched
                        // placeholder uses fileAry[0].
                        int fileAryIndex = -1;

                        string s = string.Empty;
                        // Text gathered from the text column since the last placeholder.
                        StringBuilder sb1 = new StringBuilder(s);
                        bool isFirstText = false;
                        for (int i = 0; i < text.Length; ++i)
                        {
                            // Character 65532 marks where an attachment sits in the message text.
                            // The text gathered before it becomes a text part, and the placeholder
                            // at the head of sb selects the next GUID from fileAry.
                            if (text[i] == 65532)
                            {
                                // Two placeholders in a row leave sb1 empty, so no text part is
                                // added between them.
                                if (sb1.Length > 0)
                                {
                                    string newStr = string.Empty;
                                    if (!string.IsNullOrEmpty(subject) && !isFirstText)
                                    {
                                        newStr = "[" + subject + "]\n" + sb1.ToString();
                                    }
                                    else
                                    {
                                        newStr = sb1.ToString();
                                    }

                                    // A text part is emitted only when sb, the decoded attributed
                                    // body, starts with exactly the text gathered from the text
                                    // column. The matched prefix is then removed from sb so that
                                    // sb stays aligned with the position in the text.
                                    if (sb.Length >= sb1.Length)
                                    {
                                        char[] charAry = new char[sb1.Length];
                                        sb.CopyTo(0, charAry, 0, charAry.Length);
                                        string add = new string(charAry);

                                        // If the texts differ, the part is dropped, but sb1 is
                                        // still cleared below.
                                        if (add == sb1.ToString())
                                        {
                                            attachmentList.Add(new AttachmentDBItem()
                                            {
                                                id = Guid.NewGuid(),
                                                smsDBItemId = record.id,
                                                mimeType = "text/plain",
                                                value = newStr,
                                                type = AttachmentDBItemType.Text
                                            });
                                            //处理一个文件之后，字符设置为空
                                            StringBuilder subAttachment1 = sb.Remove(0, sb1.ToString().Length);
                                        }
                                    }
                                    // sb1 is cleared whether or not a part was added, so the next
                                    // segment starts empty.
                                    StringBuilder subAttachment = sb1.Remove(0, sb1.Length);
                                }

                                // An exhausted attributed body ends GUID matching for the rest of
                                // the text.
                                if (sb.Length > 0)
                                {
                                    // The GUID index only advances when the aligned attributed
                                    // body also shows a placeholder here. This keeps fileAry and
                                    // the placeholders in step, because each GUID is used once, in
                                    // order.
                                    if (sb.ToString()[0] == 65532)
                                    {
                                        fileAryIndex++;
                                        // Adds the media items for this GUID to attachmentList in
                                        // place. A GUID with no matching madrid_attachment row
                                        // adds nothing.
                                        GetSmsAttachmentFileName(msgSqlite, fileAry[fileAryIndex], record.id, attachmentList);
                                        StringBuilder subAttachment = sb.Remove(0, 1);
                                    }
                                }
                            }
                            else
                            {
                                // Ordinary characters build up until the next placeholder.
                                StringBuilder strBulder = sb1.Append(text[i]);
                            }
                        }
                        // Text after the last placeholder goes through the same prefix check as
                        // the text parts inside the loop.
                        if (sb1.Length > 0)
                        {
                            // Text that remains after the last placeholder becomes the final text
                            // part, if sb still starts with it.
                            string newStr = string.Empty;
                            if (!string.IsNullOrEmpty(subject) && !isFirstText)
                            {
                                newStr = "[" + subject + "]\n" + sb1.ToString();
                            }
                            else
                            {
                                newStr = sb1.ToString();
                            }

                            if (sb.Length >= sb1.Length)
                            {
                                char[] charAry = new char[sb1.Length];
                                sb.CopyTo(0, charAry, 0, charAry.Length);
                                string add = new string(charAry);

                                if (add == sb1.ToString())
                                {
                                    attachmentList.Add(new AttachmentDBItem()
                                    {
                                        id = Guid.NewGuid(),
                                        smsDBItemId = record.id,
                                        mimeType = "text/plain",
                                        value = newStr,
                                        type = AttachmentDBItemType.Text
                                    });
                                    StringBuilder subAttachment1 = sb.Remove(0, sb1.ToString().Length);
                                }
                            }
                            // Cleared at the end as well, though nothing reads sb1 after this
                            // point.
                            StringBuilder subAttachment = sb1.Remove(0, sb1.Length);
                        }
                    }
                }
                else
                {
                    // Remaining case: no attributed body but recipients are present. Parts are
                    // read from msg_pieces for this message, and only rows with a content location
                    // are used.
                    try
                    {
                        // Rows come in the order the query returns them for this message, and each
                        // row becomes one part.
                        using (SqliteDataReader sqliteReader =
                            msgSqlite.ExecuteReader(SMSItemMsgPieces, new SqliteParameter("@messageId", record.id)))
                        {
                            // Takes the ROWID of each row. That ROWID becomes the part's id and is
                            // what GetAttachmentStream later queries.
                            int msgMediaId = 0;
                            while (sqliteReader.Read())
                            {
                                msgMediaId = Convert.ToInt32(sqliteReader["ROWID"]);
                                // Rows without a content location are skipped, even if they hold
                                // data.
                                if (sqliteReader["contentLoc"] != DBNull.Value)
                                {
                                    // The as string cast gives null for a NULL content type, which
                                    // then takes the BLOB branch.
                                    string mimeType = sqliteReader["mimeType"] as string;

                                    // A text/plain piece is decoded as UTF-8 and always gets the
                                    // bracketed subject prefix, even when the subject is empty,
                                    // which gives "[]\n" followed by the text.
                                    if (string.Compare(mimeType, "text/plain", StringComparison.CurrentCulture) == 0)
                                    {
                                        byte[] data = sqliteReader["data"] as byte[];
                                        UTF8Encoding utf8 = new UTF8Encoding();
                                        // A NULL data column makes GetString throw. The catch logs
                                        // it, and the parts built before that row are still
                                        // returned.
                                        string strtext = "[" + subject + "]\n" + utf8.GetString(data);

                                        attachmentList.Add(new AttachmentDBItem()
                                        {
                                            id = msgMediaId,
                                            smsDBItemId = record.id,
                                            mimeType = "text/plain",
                                            value = strtext,
                                            type = AttachmentDBItemType.Text
                                        });
                                    }
                                    else
                                    {
                                        // Any other piece is returned as a BLOB attachment keyed
                                        // by its msg_pieces ROWID. GetAttachmentStream later reads
                                        // its data column back using that id.
                                        attachmentList.Add(new AttachmentDBItem()
                                        {
                                            id = msgMediaId,
                                            mimeType = mimeType,
                                            type = AttachmentDBItemType.Pieces,
                                            smsDBItemId = record.id,
                                            location = sqliteReader["contentLoc"] as string,
                                            filename = sqliteReader["contentLoc"] as string
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the error and keeps any parts already added. The item's attachment
                        // array may then be shorter than its msg_pieces rows.
                        Loger.WriteLine("ParseAttachmentList SQLiteDataReader " + ex.Message, LogerLevel.Error);
                    }
                }
                // Whichever branch ran, the parts come back in the order they were built.
                return attachmentList.ToArray();
            }

            /// <summary>
            /// Adds one media item for each attachment row with a file name. The GUID string is
            /// kept as the item id. Query failures are logged, and the list is left as it was.
            /// </summary>
            private void GetSmsAttachmentFileName(SqliteHelper msgSqlite, string guid, int parentId, List<AttachmentDBItem> attachmentList)
            {
                // Adds any media items for this GUID directly to the caller's list.
                try
                {
                    string filename = string.Empty;
                    string mimeType = string.Empty;
                    // The GUID string is bound to @guid and matched against attachment_guid in
                    // madrid_attachment.
                    using (SqliteDataReader dr = msgSqlite.ExecuteReader(SMSItemAttachment, new SqliteParameter("@guid", guid)))
                    {
                        while (dr.Read())
                        {
                            // The as string cast gives null for a NULL filename, and such rows are
                            // skipped.
                            filename = dr["filename"] as string;
                            mimeType = dr["mimeType"] as string;
                            if (!string.IsNullOrEmpty(filename))
                            {
                                // Only the last path segment is used as the display name, with
                                // invalid characters replaced by '_'.
                                string[] location = filename.Split('/');

                                // The full stored path goes into location, which
                                // GetAttachmentStream maps to a backup file. The shortened name
                                // goes into filename for display.
                                attachmentList.Add(new AttachmentDBItem()
                                {
                                    id = guid,
                                    filename = IOSUtils.ReplaceFileNameInvliadChars(location[location.Length - 1], '_'),
                                    location = filename,
                                    smsDBItemId = parentId,
                                    type = AttachmentDBItemType.GUID,
                                    mimeType = mimeType
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetSmsAttachmentFileName exception" + ex.Message, LogerLevel.Error);
                }
            }

            /// <summary>
            /// Explicit interface implementation. SMSDB reads it for Pieces attachments, which are
            /// read from this same database.
            /// </summary>
            string ISMSDBDao.SmsDBPath
            {
                get { return this.smsDBPath; }
            }

            /// <summary>
            /// The room name is not used here. The lookup goes by id and service type only.
            /// </summary>
            public SmsDBThread GetThread(int id, string roomname, SmsDBServiceType service)
            {
                // The room name is dropped here. GetThread(id, service) takes the lock and opens
                // its own helper.
                return GetThread(id, service);
            }

            #endregion SMS5LowerSectionDao
        }
        #endregion
    }
}
