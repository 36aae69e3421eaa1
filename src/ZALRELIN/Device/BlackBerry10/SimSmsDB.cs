/*
 * Turns a BlackBerry 10 backup's text-messaging SQLite database into thread and message records
 * with resolved attachment files. GetSimThreadList reads every conversation, then each
 * conversation's contacts and messages. ParseSmsItem reads each message's attachment rows, folds
 * inline text into the body and hands the other rows to ParseAttachItem. ParseAttachItem maps
 * device paths to backup paths, or writes inline bodies out as files under NewAttachFiles. Parsed
 * messages are also gathered into smsRecordList for SimSmsArray, so that property reflects only
 * the latest GetSimThreadList call. Parse errors are traced, and the failing message or attachment
 * is dropped instead of thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Mono.Data.Sqlite;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.BlackBerry10;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry10 {
    public class SimSmsDB {
        private string rootDir;
        /// <summary>
        /// Holds one of two candidate backup folders for the messaging database, picked in the
        /// constructor. GetLocalPath also rebases device text_messaging paths onto it.
        /// </summary>
        private string textSmsDir;
        private string osVersion;

        private string dbPath;
        private const string DBNAME_10_2_0 = "messages.db";

        // M/media
        private string mediaRootDir;

        private SqliteHelper helper;

        /// <summary>
        /// Filled by GetSimThreadList with every parsed message across all threads. It stays null
        /// until that method has got past its database-exists check once.
        /// </summary>
        private List<SmsRecord> smsRecordList;

        /// <summary>
        /// Folder inside textSmsDir that receives copied and written-out attachments;
        /// GetNewAttachPath builds file names in it.
        /// </summary>
        private string newAttachDir;
        /// <summary>
        /// Precondition: rootBackupDir must be non-empty, or ArgumentException is thrown. The
        /// database path is fixed here but not checked; GetSimThreadList checks that it exists.
        /// </summary>
        public SimSmsDB(string rootBackupDir) {
            if (string.IsNullOrEmpty(rootBackupDir)) {
                throw new ArgumentException("Root Path doesn't exist!");
            }
            this.rootDir = rootBackupDir;
            // Tries the first layout; if that directory is absent, the second layout is used
            // without checking it.
            this.textSmsDir = Path.Combine(rootBackupDir, @"S/settings/var/db/text_messaging");
            if (!Directory.Exists(this.textSmsDir)) {
                this.textSmsDir = Path.Combine(rootBackupDir, @"S/settings/accounts/1000/_startup_data/sysdata/text_messaging");
            }
            this.dbPath = Path.Combine(this.textSmsDir, DBNAME_10_2_0);
            this.mediaRootDir = Path.Combine(this.rootDir, @"M/media");

            helper = new SqliteHelper(dbPath);

            // newAttachDir is still null at this point, so Directory.Exists returns false and the
            // folder is always set and created. CreateDirectory does nothing if the folder already
            // exists.
            if (!Directory.Exists(newAttachDir)) {
                newAttachDir = Path.Combine(textSmsDir, "NewAttachFiles");
                Directory.CreateDirectory(newAttachDir);
            }
        }


        /// <summary>
        /// With addNullThread true, every conversation is kept, including those with no messages or
        /// none that parsed. With false, only threads with at least one parsed message are kept.
        /// Threads come back in the order the Conversations query returns them.
        /// </summary>
        public List<ThreadRecord> GetSimThreadList(bool addNullThread) {
            Trace.WriteLine("<MT_BB> Start Load Sms...");

            List<ThreadRecord> result = new List<ThreadRecord>();

            // Returns an empty list when the database file is missing, and leaves smsRecordList as
            // it was.
            if (!File.Exists(dbPath)) {
                Trace.WriteLine("<MT_BB>  simdb path does not exist!");
                return result;
            }

            List<DBThreadItem> dbThreadList = QueryAllDBThreads();

            this.smsRecordList = new List<SmsRecord>();

            foreach (DBThreadItem dbThreadItem in dbThreadList) {
                ThreadRecord threadInfo = new ThreadRecord();
                threadInfo.Id = dbThreadItem.threadId;
                threadInfo.Time = ConvertTimeStamp(dbThreadItem.timeStamp);

                List<DBSmsItem> dbSmsItemList = QuerySmsById(threadInfo.Id);
                // Counts database rows, so messages that ParseSmsItem later rejects are included
                // here but not in Items or Ids.
                threadInfo.MessageCount = dbSmsItemList.Count;

                List<DBContactItem> dbContactItemList = QueryContactById(threadInfo.Id);
                List<SmsContactName> contactNameList = new List<SmsContactName>();
                threadInfo.Numbers = new string[dbContactItemList.Count];
                // Builds DisplayName by joining contact names with ", ", with no separator after
                // the last one: contacts "Ann" and "Bo" give "Ann, Bo". DisplayName starts as
                // null, and null plus a string is that string.
                for (int i = 0; i < dbContactItemList.Count; i++) {
                    DBContactItem dbContact = dbContactItemList[i];
                    SmsContactName item = new SmsContactName() { ContactId = dbContact.contactId, ContactName = dbContact.name, Number = dbContact.address };
                    contactNameList.Add(item);
                    threadInfo.Numbers[i] = dbContact.address;
                    if (i == dbContactItemList.Count - 1) {
                        threadInfo.DisplayName += dbContact.name;
                    } else {
                        threadInfo.DisplayName += (dbContact.name + ", ");
                    }
                }

                // A non-empty conversation name replaces the joined contact names.
                if (!string.IsNullOrEmpty(dbThreadItem.name)) {
                    threadInfo.DisplayName = dbThreadItem.name;
                }

                threadInfo.NameArray = contactNameList.ToArray();
                List<SmsRecord> itemList = new List<SmsRecord>();
                // Messages arrive ordered by timeStamp, so Snippet ends as the content of the
                // latest message with non-empty Content. Attachment messages have their Content
                // cleared and never set it. Ids is created on the first parsed message, so it
                // stays null for a thread that has none.
                foreach (DBSmsItem smsItem in dbSmsItemList) {
                    SmsRecord smsRecord = ParseSmsItem(smsItem);

                    if (smsRecord != null) {
                        if (!smsRecord.Read) {
                            threadInfo.UnReadCount++;
                        }
                        if (threadInfo.Ids == null) {
                            threadInfo.Ids = new List<int>();
                        }
                        threadInfo.Ids.Add(smsRecord.Id);
                        if (!string.IsNullOrEmpty(smsRecord.Content)) {
                            threadInfo.Snippet = smsRecord.Content;
                        }
                        itemList.Add(smsRecord);

                        this.smsRecordList.Add(smsRecord);
                    }
                }
                threadInfo.Items = itemList.ToArray();
                threadInfo.AllRead = (threadInfo.UnReadCount == 0);

                // threadInfo is never null here, so the first operand reduces to addNullThread.
                if ((addNullThread && threadInfo != null) || (!addNullThread && itemList.Count > 0)) {
                    result.Add(threadInfo);
                }
            }
            Trace.WriteLine("<MT_BB> end load sms...");
            return result;
        }


        /// <summary>
        /// Precondition: GetSimThreadList must have run past its file check, otherwise
        /// smsRecordList is null and this throws. Each read returns a new array.
        /// </summary>
        public SmsRecord[] SimSmsArray {
            get {
                return this.smsRecordList.ToArray();
            }
        }

        /// <summary>
        /// Returns null on any exception, and the caller skips that message. SmsType keeps its
        /// default for message types other than the two listed below. If no attachments survive,
        /// the type is forced to Text.
        /// </summary>
        private SmsRecord ParseSmsItem(DBSmsItem smsItem) {
            try {
                SmsRecord result = new SmsRecord();
                result.Id = smsItem.id;
                result.Time = ConvertTimeStamp(smsItem.timeStamp);
                result.Locked = false;
                if (!string.IsNullOrEmpty(smsItem.sendersAddress)) {
                    result.Number = smsItem.sendersAddress;
                }
                // sendersId keeps its -1 default when not filled, which gives "-1".
                result.ContactId = smsItem.sendersId.ToString();
                switch (smsItem.type) {
                    case "application/vnd.blackberry.sms":
                        result.SmsType = SmsType.Text;
                        break;
                    case "application/vnd.blackberry.mms":
                        result.SmsType = SmsType.Attach;
                        break;
                }
                result.ThreadId = smsItem.threadId;

                List<BB10SmsAttachRecord> attachRecordList = new List<BB10SmsAttachRecord>();
                List<DBAttachItem> dbAttachList = QueryAttachById(smsItem.id);

                foreach (DBAttachItem dbAttach in dbAttachList) {
                    // Inline text parts are text/plain rows with no file path and attIndex 0. Rows
                    // come ordered by attIndex, and any such rows are joined with newlines into
                    // Content. Every other row, including text/plain rows at other indexes, goes
                    // through ParseAttachItem.
                    if (dbAttach.type == "text/plain" && string.IsNullOrEmpty(dbAttach.path) && dbAttach.attIndex == 0) {
                        if (!string.IsNullOrEmpty(result.Content)) {
                            result.Content += "\n";
                        }
                        result.Content += dbAttach.bodyBytes;
                    } else {
                        BB10SmsAttachRecord attachInfo = ParseAttachItem(dbAttach, result.Time);
                        if (attachInfo != null) {
                            attachRecordList.Add(attachInfo);
                        }
                    }
                }

                result.Attachments = attachRecordList.ToArray();
                // For a message with attachments, the collected text becomes Subject and Content
                // is emptied. A message whose attachments all failed to resolve is treated as
                // plain text.
                if (result.Attachments.Length != 0) {
                    result.Subject = result.Content;
                    result.Content = string.Empty;
                } else {
                    result.SmsType = SmsType.Text;
                }

                // Folder IDs outside these four leave SendState at its default and Read false, so
                // such messages count as unread in GetSimThreadList.
                switch (smsItem.folderId) {
                    case (int)SmsFolderID.Inbox:
                        result.SendState = SmsSendState.Received;
                        // Read state is only taken from inbox rows (status 1). Outbox, sent and
                        // draft messages are the user's own, so they are marked read.
                        result.Read = (smsItem.status == 1);
                        break;
                    case (int)SmsFolderID.Outbox:
                        result.SendState = SmsSendState.NotSend;
                        result.Read = true;
                        break;
                    case (int)SmsFolderID.Sent:
                        result.SendState = SmsSendState.Success;
                        result.Read = true;
                        break;
                    case (int)SmsFolderID.Draft:
                        result.SendState = SmsSendState.Draft;
                        result.Read = true;
                        break;
                }

                return result;
            } catch (Exception ex) {
                Trace.WriteLine("<MT_BB> ParseSmsItem SimDB Error: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns null when no local file could be found or written, or on any exception, so a
        /// message carries only attachments that have a Path. Both times come from the owning
        /// message.
        /// </summary>
        private BB10SmsAttachRecord ParseAttachItem(DBAttachItem dbAttach, DateTime ownerTime) {
            try {
                BB10SmsAttachRecord item = new BB10SmsAttachRecord();
                item.AddedTime = item.ModifiedTime = ownerTime;

                item.Extension = Path.GetExtension(dbAttach.name).TrimStart(new char[] { '.' });
                item.FileName = dbAttach.name;
                item.Id = dbAttach.rowId;
                item.MediaType = GetAttachType(dbAttach.type);
                // The MIME type from the extension wins; the database type is used only when the
                // extension gives nothing.
                item.MimeType = MimeTypes.MimeTypeByExtension(item.Extension);
                if (string.IsNullOrEmpty(item.MimeType)) {
                    item.MimeType = dbAttach.type;
                }
                item.StoreMedium = StoreMedium.Card;
                item.Title = dbAttach.name;
                item.Type = dbAttach.type;

                // 设置Path
                if (!string.IsNullOrEmpty(dbAttach.path)) {
                    string devPath = GetLocalPath(dbAttach.path);
                    if (!string.IsNullOrEmpty(devPath) && File.Exists(devPath)) {
                        string pathFileName = Path.GetFileName(devPath);
                        // A backup file stored under a name other than the attachment name is
                        // copied, with overwrite, into newAttachDir under the attachment name, so
                        // the copy keeps its extension. For example, stored "att_12" with name
                        // "photo.jpg" becomes NewAttachFiles/photo.jpg. When the name has no
                        // extension, the backup file is used where it is.
                        if (pathFileName != dbAttach.name && !string.IsNullOrEmpty(item.Extension)) {
                            string targetFile = GetNewAttachPath(dbAttach.name);
                            File.Copy(devPath, targetFile, true);  // 修复 因为没有扩展名而无法显示的BUG.
                            item.Path = targetFile;
                        } else {
                            item.Path = devPath;
                        }

                        FileInfo f = new FileInfo(item.Path);
                        item.Size = f.Length;
                    } else {
                        // When the mapped file is missing, the media folder above it is searched
                        // by title and extension. An empty devPath contains no "/media/" and finds
                        // nothing.
                        Trace.WriteLine("<MT_BB>Sim Attach can't find path: " + dbAttach.path);
                        FileInfo f = this.GetAttachFile(devPath, item.Title, item.Extension);
                        if (f != null) {
                            item.Path = f.FullName;
                            item.Size = f.Length;
                        } else {
                            Trace.WriteLine("<MT_BB>Sim Attach still can't find path: " + dbAttach.path);
                        }
                    }
                }

                // Only reached for text rows that were not folded into Content, meaning their
                // attIndex is not 0 or their type is not exactly text/plain. The body string is
                // written to a file in newAttachDir using Encoding.Default. Failures here are
                // swallowed, which leaves Path empty, so the attachment is dropped below.
                if (string.IsNullOrEmpty(dbAttach.path) && item.MediaType == MediaType.Text) {
                    try {
                        byte[] buffer = Encoding.Default.GetBytes(dbAttach.bodyBytes);
                        string newFile = GetNewAttachPath(dbAttach.name);
                        // Strips the trailing four-character ".txt" from both the target path and
                        // the name fields: "report.xls.txt" becomes "report.xls" with extension
                        // "xls". This also changes dbAttach.name, which the extension fallback
                        // below reads.
                        if (dbAttach.name.EndsWith(".cs.txt") || dbAttach.name.EndsWith(".xls.txt")) {
                            newFile = newFile.Substring(0, newFile.Length - 4);
                            string name = dbAttach.name;
                            dbAttach.name = name.Substring(0, name.Length - 4);
                            item.Title = dbAttach.name;
                            item.Extension = Path.GetExtension(dbAttach.name).TrimStart(new char[] { '.' });
                            item.FileName = dbAttach.name;
                        }

                        using(FileStream fs = new FileStream(newFile, FileMode.Create, FileAccess.ReadWrite)) {
                            fs.Write(buffer, 0, buffer.Length);
                            fs.Close();
                        }

                        FileInfo f = new FileInfo(newFile);
                        item.Path = f.FullName;
                        item.Size = f.Length;
                    } catch { }
                }

                // When the name has no extension, it is taken from the resolved file and appended
                // to the name. For example, name "photo" with a path ending "att_12.jpg" gives
                // "photo.jpg" for both FileName and Title.
                if (string.IsNullOrEmpty(item.Extension)) {
                    if (!string.IsNullOrEmpty(item.Path)) {
                        item.Extension = Path.GetExtension(item.Path).TrimStart(new char[] { '.' });
                        if (!string.IsNullOrEmpty(item.Extension)) {
                            item.FileName = item.Title = dbAttach.name + "." + item.Extension;
                        }
                    }
                }
                item.Thumbnail = null;


                if (string.IsNullOrEmpty(item.Path)) {
                    return null;
                }

                return item;
            } catch (Exception ex) {
                Trace.WriteLine("<MT_BB> SimDB ParseAttachItem Error: " + ex.Message);
            }
            return null;
        }


        /// <summary>
        /// Keeps only the last path component of the name, so the result always sits directly
        /// inside newAttachDir. An empty name, "." or ".." throws ArgumentException, which the
        /// callers' try blocks catch.
        /// </summary>
        private string GetNewAttachPath(string name) {
            string fileName = Path.GetFileName(name);
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..") {
                throw new ArgumentException("Invalid attachment name: " + name);
            }
            return Path.Combine(this.newAttachDir, fileName);
        }

        /// <summary>
        /// Searches the whole subtree of the folder directly under media that holds path. The first
        /// pass matches file names as stored. If nothing matches, a second pass re-decodes each
        /// name's Encoding.Default bytes as UTF-8 and matches again.
        /// </summary>
        private FileInfo GetAttachFile(string path, string title, string extension) {
            if (!path.Contains("/media/")) {
                return null;
            }

            string rootPath = this.GetPath(path);

            FileInfo resultFile = null;
            if (Directory.Exists(rootPath)) {
                DirectoryInfo di = new DirectoryInfo(rootPath);
                FileInfo[] fileArray = di.GetFiles("*", SearchOption.AllDirectories);
                resultFile = GetAttachFile(fileArray, title, extension, false);
                if (resultFile == null) {
                    resultFile = GetAttachFile(fileArray, title, extension, true);
                }
            }

            return resultFile;
        }

        /// <summary>
        /// Walks up until the parent directory name ends with "media" in any case, and returns that
        /// child. For example, ".../M/media/photos/a/x.jpg" returns ".../M/media/photos". It makes
        /// one recursive call per directory level.
        /// </summary>
        private string GetPath(string path) {
            string parentPath = Path.GetDirectoryName(path);
            if (parentPath.ToLower().EndsWith("media")) {
                return path;
            }

            return GetPath(parentPath);
        }

        /// <summary>
        /// When an extension is given, files with a different extension (compared
        /// case-insensitively) are skipped. Among names containing title, the largest file wins,
        /// and on equal sizes the first one found is kept. An empty title matches every file.
        /// Errors are traced, and the best match found so far is returned.
        /// </summary>
        private FileInfo GetAttachFile(FileInfo[] files, string title, string extension, bool changeEncode) {
            FileInfo resultFile = null;
            try {
                foreach (FileInfo file in files) {
                    if (!string.IsNullOrEmpty(extension) && file.Extension.TrimStart('.').ToLower() != extension.ToLower()) {
                        continue;
                    }

                    string name = file.Name;

                    if (changeEncode) {
                        byte[] buffer = Encoding.Default.GetBytes(name);
                        name = Encoding.UTF8.GetString(buffer);
                    }

                    if (name.Contains(title)) {
                        if (resultFile == null) {
                            resultFile = file;
                        } else if (resultFile.Length < file.Length) {
                            resultFile = file;
                        }
                    }
                }
            } catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine("<MT_BB> GetAttachFile Error: " + ex.Message);
            }
            return resultFile;
        }

        /// <summary>
        /// Audio, image and video are matched as case-insensitive substrings. text/plain and
        /// text/x-vcard need an exact, case-sensitive match. Every other type, including vCalendar
        /// and location, is Unknown.
        /// </summary>
        private MediaType GetAttachType(string type) {
            if (string.IsNullOrEmpty(type)) {
                return MediaType.Unknown;
            }
            if (type.ToLower().Contains("audio/")) {
                return MediaType.Audio;
            }
            if (type.ToLower().Contains("image/")) {
                return MediaType.Image;
            }
            if (type.ToLower().Contains("video/")) {
                return MediaType.Video;
            }
            switch (type) {
                case "text/plain":
                    return MediaType.Text;
                case "text/x-vcard":
                    return MediaType.Vcard;
                case "text/x-vcalendar":
                case "application/bb.location":
                    break;
            }
            return MediaType.Unknown;
        }

        /// <summary>
        /// Maps a device path to the backup. Shared-storage paths go under M/media by their first
        /// folder, where BlackBerry10Utils.FindFile is called with the file name. text_messaging
        /// paths in either layout are rebased onto textSmsDir. Unknown prefixes and exceptions give
        /// string.Empty.
        /// </summary>
        private string GetLocalPath(string devPath) {
            string localPath = string.Empty;
            try {
                if (devPath.StartsWith("/accounts/1000/shared/")) {
                    string name = Path.GetFileName(devPath);
                    // "/accounts/1000/shared/photos/a.jpg" gives name "a.jpg" and folder "photos".
                    // A file directly under the prefix leaves no "/", so Substring throws and the
                    // result is empty.
                    string fileName = devPath.Replace("/accounts/1000/shared/", string.Empty);
                    fileName = fileName.Substring(0, fileName.IndexOf("/"));
                    localPath = Path.Combine(this.rootDir, @"M/media");
                    localPath = Path.Combine(localPath, fileName);
                    localPath = BlackBerry10Utils.FindFile(localPath, name);
                } else if (devPath.StartsWith("/var/db/text_messaging/")) {
                    localPath = devPath.Replace("/var/db/text_messaging/", string.Empty);
                    localPath = Path.Combine(this.textSmsDir, localPath);
                } else if (devPath.StartsWith("/accounts/1000/_startup_data/sysdata/text_messaging/")) {
                    localPath = devPath.Replace("/accounts/1000/_startup_data/sysdata/text_messaging/", string.Empty);
                    localPath = Path.Combine(this.textSmsDir, localPath);
                } else {
                    System.Diagnostics.Trace.WriteLine("BlackBerry Unknown Path: " + devPath);
                }
            } catch (Exception ex) {
                Trace.WriteLine("<MT_BB> GetLocalPath Error: " + ex.Message);
            }

            return localPath;
        }

        /// <summary>
        /// Reads timeStamp as milliseconds added to the epoch after TimeZone.ToLocalTime has
        /// converted it, so 1000 gives one second after that converted epoch.
        /// </summary>
        private DateTime ConvertTimeStamp(long timeStamp) {
            return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(timeStamp);
        }

        #region QueryDB
        /// <summary>
        /// Row shapes filled by SqliteHelper.ExecuteDataList. The queries alias columns to these
        /// field names, for example body as bodyBytes and conversationKey as threadId. Fields start
        /// at -1 or empty.
        /// </summary>
        class DBAttachItem {
            [Obfuscation]
            public int rowId = -1;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public string type = string.Empty;
            [Obfuscation]
            public string path = string.Empty;
            [Obfuscation]
            public string iconPath = string.Empty;
            [Obfuscation]
            public int msgId = -1;
            [Obfuscation]
            public string encoding = string.Empty;
            [Obfuscation]
            public string bodyBytes = string.Empty;
            [Obfuscation]
            public int attIndex = -1;
        }

        class DBContactItem {
            [Obfuscation]
            public int contactId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public string address = string.Empty;
        }

        class DBThreadItem {
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public int accountId = -1;
            [Obfuscation]
            public int status = -1;
            [Obfuscation]
            public string subject = string.Empty;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public long timeStamp = -1;
        }

        class DBSmsItem {
            [Obfuscation]
            public int id = -1;
            [Obfuscation]
            public string type = string.Empty;
            [Obfuscation]
            public int accountId = -1;
            [Obfuscation]
            public int folderId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public string subject = string.Empty;
            [Obfuscation]
            public long timeStamp = -1;
            [Obfuscation]
            public int status = -1;
            [Obfuscation]
            public int transmissionStatus = -1;
            [Obfuscation]
            public int inbound = -1;
            [Obfuscation]
            public string sendersName = string.Empty;
            [Obfuscation]
            public string sendersAddress = string.Empty;
            [Obfuscation]
            public int sendersId = -1;
        }

        /// <summary>
        /// Each base SELECT ends with a space or has one added before its WHERE clause is appended.
        /// Message rows are ordered by timeStamp and attachment rows by attIndex, which
        /// GetSimThreadList and ParseSmsItem rely on.
        /// </summary>
        private static string GetAllAttah_10_2_0 = @"SELECT rowId, name, type, path, iconPath, msgId, encoding, body as bodyBytes, attIndex from Attachments ";
        private static string GetAttahById_10_2_0 = GetAllAttah_10_2_0 + " where msgId = @id order by attIndex";

        private static string GetAllContact_10_2_0 = @"SELECT contactId, conversationKey as threadId, name, address from Contacts ";
        private static string GetContactById_10_2_0 = GetAllContact_10_2_0 + " where conversationKey = @threadId";

        private static string GetAllSms_10_2_0 = @"SELECT id, type, accountId, folderId, conversationId as threadId, subject, timeStamp, status, transmissionStatus, inbound, sourceId, sendersName, sendersAddress, sendersId from Messages ";
        private static string GetSmsById_10_2_0 = GetAllSms_10_2_0 + "where conversationId = @threadId order by timeStamp";

        private static string GetAllThread_10_2_0 = @"SELECT conversationId as threadId, accountId, status, subject, name, timeStamp from Conversations ";

        private List<DBThreadItem> QueryAllDBThreads() {
            return helper.ExecuteDataList<DBThreadItem>(SimSmsDB.GetAllThread_10_2_0);
        }

        /// <summary>
        /// IDs are passed as SqliteParameter values, not spliced into the SQL text.
        /// </summary>
        private List<DBAttachItem> QueryAttachById(int msgId) {
            return helper.ExecuteDataList<DBAttachItem>(SimSmsDB.GetAttahById_10_2_0, new SqliteParameter("@id", msgId));
        }

        private List<DBSmsItem> QuerySmsById(int threadId) {
            return helper.ExecuteDataList<DBSmsItem>(SimSmsDB.GetSmsById_10_2_0, new SqliteParameter("@threadId", threadId));

        }

        private List<DBContactItem> QueryContactById(int threadId) {
            return helper.ExecuteDataList<DBContactItem>(SimSmsDB.GetContactById_10_2_0, new SqliteParameter("@threadId", threadId));
        }
        #endregion


    }
}
