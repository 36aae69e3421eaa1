/*
 * Reads BBM chat data out of a BlackBerry 10 backup folder and turns it into thread and message
 * records. The constructor picks the data directory for the given OS version, opens master.db for
 * one-to-one and multi-party conversations and bbgroups.db for group chats, and reads the device
 * owner's user id. GetThreads returns group threads first and then conversation threads, each
 * filled with its participants, messages and attachments. Most queries and path rules branch on
 * the version kind. Attachment files are located under the backup root and may be copied beside
 * the source under their stored display name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using ZALRELIN.Common.Data;
using Mono.Data.Sqlite;
using System.Data;
using System.Diagnostics;
using ZALRELIN.Device.BlackBerry10;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Keeps one SqliteHelper per database open for its lifetime, plus the owner's user id, and
    /// reuses them for every query it runs.
    /// </summary>
    public class BBMDB
    {
        /// <summary>
        /// Holds one row of the Groups table. Its field names match the columns that SELECT *
        /// returns.
        /// </summary>
        private class GroupDBItem
        {
            [Obfuscation]
            public int Id = -1;
            [Obfuscation]
            public string DisplayName = string.Empty;

        }

        /// <summary>
        /// Holds a raw BBGRecords row as returned by GetRecods, with no filtering or conversion
        /// applied.
        /// </summary>
        public class BBGRecord
        {
            [Obfuscation]
            public int GroupId;
            [Obfuscation]
            public int TableId;
            [Obfuscation]
            public long Time;
            [Obfuscation]
            public long TimeReceived;
            [Obfuscation]
            public int Deleted;
            [Obfuscation]
            public string PinAuthor;
            [Obfuscation]
            public string PinCreator;
            [Obfuscation]
            public string Key;
            [Obfuscation]
            public byte[] Value;

            /// <summary>
            /// Builds a debug string of group id, table id, key and the UTF-8 text of Value.
            /// </summary>
            public override string ToString()
            {
                string valueString = string.Empty;
                // A null Value makes GetString throw. The catch then leaves the empty string, so
                // the placeholder text is used only when a non-empty array fails to decode.
                try
                {
                    valueString = Encoding.UTF8.GetString(Value);
                }
                catch
                {
                    if (Value != null && Value.Length > 0)
                    {
                        valueString = "有数据但解不出来";
                    }
                }

                return string.Format("{0}_{1}_Key{2}_Value:{3}", this.GroupId, this.TableId, this.Key, valueString);
            }
        }

        /// <summary>
        /// Holds a BBGRecords row as selected by GetTextMsgByGroupId_10_2_0. The -1 and empty
        /// defaults stand wherever a column is not filled.
        /// </summary>
        class GSmsDBItem
        {
            /// <summary>
            /// The SQLite rowid becomes the message id in ParseToGroupSms, so ids are unique within
            /// bbgroups.db.
            /// </summary>
            public int rowid = -1;
            [Obfuscation]
            public int TableId = -1;
            [Obfuscation]
            public int GroupId = -1;
            /// <summary>
            /// Milliseconds, which is why ParseToGroupSms converts it with isMillisecond set to
            /// true.
            /// </summary>
            [Obfuscation]
            public long Time = -1;// 时间戳 单位毫秒    
            [Obfuscation]
            public long TimeReceived = -1;
            [Obfuscation]
            public string PinAuthor = string.Empty;//通过PinAuthor来关联通讯录联系人   联系人表PIN字段
            /// <summary>
            /// ParseToGroupSms keeps a text row only when Key ends with "/" plus PinAuthor. For
            /// image rows, Key is the photo file name without its extension.
            /// </summary>
            [Obfuscation]
            public string Key = string.Empty;
            [Obfuscation]
            public byte[] Value = new byte[0];
        }

        /// <summary>
        /// Member list of a group: each distinct author PIN that wrote a record in it.
        /// </summary>
        static string GetContactPinList_10_2_0 = "SELECT DISTINCT PinAuthor FROM BBGRecords WHERE GroupId = @id";
        static string GetGroups_10_2_0 = "SELECT * FROM Groups";
        /// <summary>
        /// Reads the group's text table plus table 106 in one pass. Ordering by Time lets the last
        /// row set the thread snippet and time.
        /// </summary>
        static string GetTextMsgByGroupId_10_2_0 = "SELECT rowid, GroupId, TableId, Time, TimeReceived, PinAuthor, Key, Value FROM BBGRecords WHERE (TableId = @tableId OR TableId = 106) AND GroupId = @id ORDER BY Time";
        /// <summary>
        /// Finds the group's message table id through an index entry whose Name starts with "IM:".
        /// </summary>
        static string GetTableIdByGroupId_10_2_0 = "SELECT TableId FROM BBGTableIndex WHERE Name LIKE 'IM:%' AND GroupId=@id";

        /// <summary>
        /// Holds one participant row. The field names match the column aliases used in both the
        /// 10.2 and the 10.3 contact queries.
        /// </summary>
        private class ContactDBItem
        {
            [Obfuscation]
            public int userId = -1;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public string nickName = string.Empty;
            [Obfuscation]
            public string email = string.Empty;
            [Obfuscation]
            public string pin = string.Empty;
        }
        /// <summary>
        /// Newest conversations come first, so GetNGThreads emits threads in that order.
        /// </summary>
        static string GetALLThread_10_2_0 = "SELECT * FROM Conversations ORDER BY MessageTimestamp DESC";


        /// <summary>
        /// Holds one Conversations row. MessageCount 0 makes GetNGThreads skip the thread, and a
        /// non-empty DraftMessage adds a draft record.
        /// </summary>
        private class ThreadDBItem
        {
            [Obfuscation]
            public int ConversationId = -1;
            [Obfuscation]
            public string UriId = string.Empty;
            [Obfuscation]
            public string ExternalId = string.Empty;
            [Obfuscation]
            public int OwnerId = -1;
            [Obfuscation]
            public int IsPrivate = -1;
            [Obfuscation]
            public int InvitorId = -1;
            [Obfuscation]
            [Obfuscation]
            public string Subject = string.Empty;
            [Obfuscation]
            public int IsConference = -1;
            [Obfuscation]
            public string DraftMessage = string.Empty;
            [Obfuscation]
            public long MessageTimestamp = -1;
            [Obfuscation]
            public long Timestamp = -1;
            [Obfuscation]
            public int MessageCount = -1;
        }
        /// <summary>
        /// For 10.2, a LEFT JOIN to UserPins keeps users without a PIN, so pin can be null.
        /// </summary>
        static string GetALLContacts_10_2_0 = "SELECT a.UserId as userId, a.DisplayName as name, a.Nickname as nickName, a.EmailAddress as email, b.Pin as pin FROM Users a LEFT JOIN UserPins b ON a.UserId=b.userId";

        /// <summary>
        /// Narrows the contact list to the users who are participants in one conversation.
        /// </summary>
        static string GetContactsByThreadId_10_2_0 = GetALLContacts_10_2_0 + " WHERE a.UserId in (SELECT UserId FROM Participants WHERE ConversationId = @id)";
        /// <summary>
        /// Column aliases match the NGSMSDBItem field names. The trailing space lets a WHERE clause
        /// be appended.
        /// </summary>
        static string GetAllSMS_10_2_0 = "SELECT TextMessageId as msgId, Ordinal as ordinal, PacketId as packetId, ConversationId as threadId, ParticipantId as participantid, Type, IsInbound, State, Content, FileTransferId as fileAttachId, PictureTransferId as imgAttachId, Timestamp FROM TextMessages ";
        static string GetSmsByThreadId_10_2_0 = GetAllSMS_10_2_0 + " WHERE ConversationId = @id ORDER BY Timestamp";

        /// <summary>
        /// Resolves a ParticipantId to its user row through the Participants table.
        /// </summary>
        static string GetUserId_10_2_0 = GetALLContacts_10_2_0 + " WHERE a.UserId = (SELECT UserId FROM Participants WHERE ParticipantId = @id)";

        static string GetFileAttachments_10_2_0 = "SELECT FileTransferId as attachId, Description, ConversationId as threadId, UserId, Incoming, State, Path, ContentType, SuggestedFilename as name, TotalSize FROM FileTransfers";
        /// <summary>
        /// Maps a picture transfer to its small file transfer id. ParseToSms then looks that id up
        /// in FileTransfers.
        /// </summary>
        static string GetFileTransItemId = "SELECT SmallFileTransferId FROM PictureTransfers WHERE PictureTransferId = @id";
        /// <summary>
        /// For V10_2_0 the attachment must also match the conversation and participant. Other
        /// versions use the id-only query below.
        /// </summary>
        static string GetAttachById_10_2_0 = GetFileAttachments_10_2_0 + " WHERE ConversationId = @threadId AND ParticipantId = @participantId AND FileTransferId=@id";
        static string GetAttachById_10_3_0 = GetFileAttachments_10_2_0 + " WHERE FileTransferId=@id";
        #region 10_3_0
        /// <summary>
        /// The 10.3 schema keeps the PIN on Users and drops users without one. The queries below
        /// therefore append AND rather than WHERE.
        /// </summary>
        static string GetAllContacts_10_3_0 = "SELECT UserId as userId, DisplayName as name, Nickname as nickName,EmailAddress as email, Pin as pin FROM Users WHERE Pin is not null";
        static string GetContactsByThreadId_10_3_0 = GetAllContacts_10_3_0 + " AND UserId in (SELECT UserId FROM Participants WHERE ConversationId = @id)";
        static string GetUserId_10_3_0 = GetAllContacts_10_3_0 + " AND UserId = (SELECT UserId FROM Participants WHERE ParticipantId = @id)";
        #endregion

        const string PhotoDirName_10_2_0 = "photos";

        /// <summary>
        /// Holds one FileTransfers row. Path is the on-device location that ParseToAttach maps into
        /// the backup folder.
        /// </summary>
        private class AttachDBItem
        {
            [Obfuscation]
            public int attachId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public int UserId = -1;
            [Obfuscation]
            public int Incoming = -1;
            [Obfuscation]
            public int State = -1;
            [Obfuscation]
            public string Path = string.Empty;
            [Obfuscation]
            public string ContentType = string.Empty;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public long TotalSize = -1;
            [Obfuscation]
            public string Description = string.Empty;
        }

        /// <summary>
        /// Holds one TextMessages row. The -1 defaults for fileAttachId and imgAttachId mean "no
        /// attachment" in ParseToSms.
        /// </summary>
        private class NGSMSDBItem
        {
            [Obfuscation]
            public int msgId = -1;
            [Obfuscation]
            public int ordinal = -1;
            [Obfuscation]
            public int packetId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public int participantid = -1;
            /// <summary>
            /// 1 means inbound. Any other value is treated as sent.
            /// </summary>
            [Obfuscation]
            public int isInbound = -1;//表示发送还是接收
            [Obfuscation]
            public long Timestamp = -1;
            [Obfuscation]
            public string Content = string.Empty;
            [Obfuscation]
            public int fileAttachId = -1;
            [Obfuscation]
            public int imgAttachId = -1;
            [Obfuscation]
            public int Type = -1;
            [Obfuscation]
            public int State = -1;
        }

        /// <summary>
        /// Backup root. Attachment and photo paths for versions after 10.2.x are built from it.
        /// </summary>
        private string rootPath;
        /// <summary>
        /// Folder holding master.db and bbgroups.db. For 10.2.x, attachment and group photo paths
        /// are also built from it.
        /// </summary>
        private string dbDir;
        private SqliteHelper masterHelper;
        private SqliteHelper groupHelper;
        /// <summary>
        /// The lowest UserId in Users, used as the device owner. It stays 0 when that query yields
        /// nothing parseable.
        /// </summary>
        private int defaultUserId;
        /// <summary>
        /// Raw dump query used only by GetRecods.
        /// </summary>
        private readonly string GetAllBBGRecords = "SELECT * FROM BBGRecords ORDER by TableId";
        private VersionKind kind = VersionKind.V10_2_0;
        /// <summary>
        /// Both database helpers and the owner id are set up here, so every other method relies on
        /// the constructor having run.
        /// </summary>
        public BBMDB(string rootPath, VersionKind kind)
        {
            this.kind = kind;
            dbDir = Path.Combine(rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/appdata/data");
            if (!Directory.Exists(dbDir))
            {
                dbDir = Path.Combine(rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/appdata/data");
            }

            // Version 10.3.1 always uses the _startup_data folder, whatever exists on disk. Other
            // versions use it only when the appdata folder is missing.
            if (!Directory.Exists(dbDir) || kind == VersionKind.V10_3_1)
            { 
                dbDir = Path.Combine(rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/_startup_data/data");
            }
            this.rootPath = rootPath;
            string message = Path.Combine(dbDir, "master.db");
            string bbGrup = Path.Combine(dbDir, "bbgroups.db");
            masterHelper = new SqliteHelper(message);
            groupHelper = new SqliteHelper(bbGrup);
            // Must run after masterHelper is created, because it queries master.db.
            GetCurDevUserId();
        }

        /// <summary>
        /// Group threads from bbgroups.db come before conversation threads from master.db. Their
        /// ids come from different tables.
        /// </summary>
        public List<ThreadRecord> GetThreads()
        {
            var smsList = new List<ThreadRecord>();
            smsList.AddRange(GetGThreads());
            smsList.AddRange(GetNGThreads());
            return smsList;
        }


        /// <summary>
        /// Builds one ThreadRecord per conversation that has messages. Participants, messages and a
        /// possible draft are gathered through the Query and Parse helpers.
        /// </summary>
        private List<ThreadRecord> GetNGThreads()
        {
            var smsList = new List<ThreadRecord>();
            List<ThreadDBItem> threadList = QueryNGThreads();
            foreach (var item in threadList)
            {
                if (item.MessageCount == 0)
                {
                    continue;
                }
                ThreadRecord conversation = new ThreadRecord();
                conversation.AllRead = true;
                conversation.UnReadCount = 0;
                // The conversation timestamp is read as seconds, unlike group message times.
                conversation.Time = ConvertTimeStamp(item.MessageTimestamp, false);
                conversation.Id = item.ConversationId;
                conversation.AccountId = "BBM";
                string originPin = string.Empty;
                List<ContactDBItem> contactList = QueryNGContacts(conversation.Id);
                conversation.NameArray = new SmsContactName[contactList.Count];
                List<string> numbers = new List<string>();
                // Joins participant names with ", " to form the display name. A nickname is
                // preferred over the display name when it is set.
                for (int i = 0; i < contactList.Count; i++)
                {
                    var oldcontact = contactList[i];
                    SmsContactName name = new SmsContactName()
                    {
                        ContactId = oldcontact.userId,
                        ContactName = string.IsNullOrEmpty(oldcontact.nickName) ? oldcontact.name : oldcontact.nickName,
                        Number = oldcontact.pin
                    };
                    if (!string.IsNullOrEmpty(conversation.DisplayName))
                    {
                        conversation.DisplayName += ", ";
                    }
                    conversation.DisplayName += name.ContactName;
                    numbers.Add(name.Number);
                    conversation.NameArray[i] = name;
                    // Remembers the owner's PIN so a draft can be attributed to the owner.
                    if (this.defaultUserId == oldcontact.userId)
                    {
                        originPin = oldcontact.pin;
                    }
                }
                conversation.Numbers = numbers.ToArray();
                // Messages arrive ordered by Timestamp, so the last non-empty content becomes the
                // snippet.
                List<NGSMSDBItem> smsDbList = this.QueryNGSmses(conversation.Id);
                List<SmsRecord> smsItemList = new List<SmsRecord>();
                foreach (var msg in smsDbList)
                {
                    SmsRecord sms = ParseToSms(msg);
                    // ParseToSms returns null for skipped types and failures. Those messages are
                    // left out of Items, Ids and the count.
                    if (sms != null)
                    {
                        smsItemList.Add(sms);
                        if (conversation.Ids == null)
                        {
                            conversation.Ids = new List<int>();
                        }
                        conversation.Ids.Add(sms.Id);
                        if (!string.IsNullOrEmpty(sms.Content))
                        {
                            conversation.Snippet = sms.Content;
                        }
                    }
                }
                // A draft is added as an extra record with id 100000 plus the conversation id, for
                // example 100007 for conversation 7. It replaces the snippet and takes the
                // conversation's time.
                if (!string.IsNullOrEmpty(item.DraftMessage))
                {
                    SmsRecord draft = new SmsRecord();
                    draft.SmsType = SmsType.Sms;
                    draft.Content = item.DraftMessage;
                    draft.Id = 100000 + conversation.Id;
                    draft.SendState = SmsSendState.Draft;
                    draft.ThreadId = conversation.Id;
                    draft.Time = conversation.Time;
                    draft.Number = originPin;
                    draft.ContactId = this.defaultUserId.ToString();
                    conversation.Snippet = draft.Content;
                    smsItemList.Add(draft);
                }
                // The count covers the parsed messages plus the draft, not the MessageCount
                // column.
                conversation.MessageCount = smsItemList.Count;
                conversation.Items = smsItemList.ToArray();
                smsList.Add(conversation);
            }
            return smsList;
        }

        /// <summary>
        /// Maps one TextMessages row to an SmsRecord. It resolves the author through Participants
        /// and the attachments through FileTransfers. Any exception is logged and yields null.
        /// </summary>
        private SmsRecord ParseToSms(NGSMSDBItem oldSms)
        {
            // Message types 5 and above are skipped entirely.
            if (oldSms.Type >= 5)
            {
                return null;
            }
            try
            {
                SmsRecord sms = new SmsRecord();
                sms.Id = oldSms.msgId;
                sms.Time = ConvertTimeStamp(oldSms.Timestamp, false);
                sms.ThreadId = oldSms.threadId;
                sms.Locked = false;
                sms.Subject = string.Empty;
                sms.Read = true;
                sms.SendState = SmsSendState.Received;
                ContactDBItem user = null;
                // 10.2.0 and 10.2.1 use the UserPins join. Any other kind uses the 10.3 query.
                if (kind == VersionKind.V10_2_0 || kind == VersionKind.V10_2_1)
                {
                    user = this.masterHelper.ExecuteDataItem<ContactDBItem>(GetUserId_10_2_0,
                                                 new SqliteParameter("@id", oldSms.participantid));
                }
                else
                {
                    user = this.masterHelper.ExecuteDataItem<ContactDBItem>(GetUserId_10_3_0,
                                                 new SqliteParameter("@id", oldSms.participantid));
                }

                if (user != null)
                {
                    sms.ContactId = user.userId.ToString();
                    sms.Number = user.pin;
                }

                // The inbound flag overrides the Received default set above.
                if (oldSms.isInbound == 1)
                {
                    sms.SendState = SmsSendState.Received;
                }
                else
                {
                    sms.SendState = SmsSendState.Sent;
                }
                sms.Content = oldSms.Content;
                if (oldSms.imgAttachId != -1
                    || oldSms.fileAttachId != -1)
                {
                    // A picture attachment wins over a file attachment. Its picture id is first
                    // mapped to the small file transfer id, which is the id FileTransfers knows.
                    int itemId = oldSms.fileAttachId;
                    if (oldSms.imgAttachId != -1)
                    {
                        itemId = this.masterHelper.ExecuteGetField(GetFileTransItemId,
                                                    new SqliteParameter("@id", oldSms.imgAttachId));
                    }
                    var attachList = QueryNGAttach(oldSms.threadId, oldSms.participantid,
                                                   itemId);
                    if (attachList != null
                        && attachList.Count > 0)
                    {
                        List<BB10SmsAttachRecord> attachs = new List<BB10SmsAttachRecord>();
                        foreach (var item in attachList)
                        {
                            BB10SmsAttachRecord attach = ParseToAttach(item, sms.Time);
                            if (attach != null)
                            {
                                attachs.Add(attach);
                            }

                            // For versions other than V10_2_0, an empty message body is filled
                            // with the attachment's Description. Each matching row may set it, but
                            // only the first one does, because the body is then no longer empty.
                            if (this.kind != VersionKind.V10_2_0 && string.IsNullOrEmpty(sms.Content))
                            {
                                sms.Content = item.Description;
                            }
                        }
                        sms.Attachments = attachs.ToArray();
                        // A message is Mms only when at least one attachment row resolved to an
                        // existing file. Otherwise it stays Sms with an empty attachment array.
                        sms.SmsType = attachs.Count > 0 ? SmsType.Mms : SmsType.Sms;
                    }
                    else
                    {
                        sms.SmsType = SmsType.Sms;
                    }
                }
                else
                {
                    sms.SmsType = SmsType.Sms;
                }
                return sms;
            }
            catch (Exception exp)
            {
                Trace.WriteLine("<MT_BB> BBMDB ParseToSms Error: " + exp.Message);
            }
            return null;
        }



        /// <summary>
        /// Maps a FileTransfers row to an attachment record by translating its on-device path into
        /// the backup folder. Returns null when no file is found or on any exception.
        /// </summary>
        private BB10SmsAttachRecord ParseToAttach(AttachDBItem oldAttach, DateTime ownerTime)
        {
            try
            {
                BB10SmsAttachRecord attach = new BB10SmsAttachRecord();
                attach.AddedTime = attach.ModifiedTime = ownerTime;
                attach.Thumbnail = null;
                // Without a stored name, the file name, title and extension are all taken from the
                // device path.
                if (string.IsNullOrEmpty(oldAttach.name))
                {
                    attach.Extension = Path.GetExtension(oldAttach.Path);
                    attach.FileName = Path.GetFileName(oldAttach.Path);
                    attach.Title = Path.GetFileNameWithoutExtension(oldAttach.Path);
                }
                else
                {
                    attach.Extension = Path.GetExtension(oldAttach.name);
                    attach.FileName = oldAttach.name;
                    attach.Title = Path.GetFileNameWithoutExtension(oldAttach.name);
                }
                attach.StoreMedium = StoreMedium.RemovableMass;
                attach.Id = oldAttach.attachId;
                attach.MimeType = attach.Type = oldAttach.ContentType;
                attach.MediaType = GetAttachType(oldAttach.ContentType);

                // For 10.2.x, paths under the app's data folder map into dbDir, and paths under
                // the shared folder map into rootPath M\media.
                if (kind == VersionKind.V10_2_0 || kind == VersionKind.V10_2_1)
                {
                    string attachPath = string.Empty;
                    if (oldAttach.Path.Contains("/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/"))
                    {
                        // Drops the device prefix and switches to backslashes, so
                        // "…/data/files/a.jpg" becomes dbDir\files\a.jpg.
                        attachPath = oldAttach.Path.Replace("/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/", string.Empty);
                        attachPath = attachPath.Replace('/', '\\');
                        attachPath = Path.Combine(this.dbDir, attachPath);
                    }
                    else if (oldAttach.Path.Contains("/accounts/1000/shared/"))
                    {
                        // Keeps only the first folder after the shared prefix. For example,
                        // "/accounts/1000/shared/photos/x/b.jpg" gives "photos", and FindFile then
                        // searches M\media\photos for "b.jpg". With no further slash, Substring
                        // throws and the catch returns null.
                        var pah = oldAttach.Path.Replace("/accounts/1000/shared/", string.Empty);
                        pah = pah.Substring(0, pah.IndexOf("/"));
                        attachPath = Path.Combine(this.rootPath, @"M\media");
                        attachPath = Path.Combine(attachPath, pah);
                        attachPath = BlackBerry10Utils.FindFile(attachPath, Path.GetFileName(oldAttach.Path));
                    }
                    else
                    {
                        Trace.WriteLine("<MT_BB> Get 1020 Attach Path , unknown path: " + oldAttach.Path);
                    }

                    if (File.Exists(attachPath))
                    {
                        var dir = Path.GetDirectoryName(attachPath);
                        // When the stored name differs from the file on disk, the file is copied
                        // beside it under that name, overwriting any existing copy, and the
                        // attachment points to the copy.
                        string destAttachPath = Path.Combine(dir, GetCopyFileName(attach.FileName, attachPath));
                        if (attachPath != destAttachPath)
                        {
                            File.Copy(attachPath, destAttachPath, true);
                            attach.Path = destAttachPath;
                        }
                        else
                        {
                            attach.Path = attachPath;
                        }
                        attach.Size = oldAttach.TotalSize;
                        return attach;
                    }
                }
                else
                {
                    // Versions after 10.2.x recognise three device path shapes. Each one is
                    // resolved under rootPath by file name.
                    var fileName = Path.GetFileName(oldAttach.Path);
                    string attachPath = string.Empty;
                    if (oldAttach.Path.Contains("/accounts/1000/shared/"))
                    {
                        var pah = oldAttach.Path.Replace("/accounts/1000/shared/", string.Empty);
                        pah = pah.Substring(0, pah.IndexOf("/"));
                        attachPath = Path.Combine(this.rootPath, @"M/media");
                        attachPath = Path.Combine(attachPath, pah);
                        attachPath = BlackBerry10Utils.FindFile(attachPath, fileName);
                    }
                    else if (oldAttach.Path.Contains("/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/tmp/transfer/"))
                    {
                        var tempPath = Path.Combine(this.rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/appdata/data/tmp/transfer");
                        attachPath = BlackBerry10Utils.FindFile(tempPath, fileName);
                    }
                    else if (oldAttach.Path.Contains("/accounts/1000/sharewith/bbmDataConsumers/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/files")
                        || oldAttach.Path.Contains("/accounts/1000/_startup_data/sharewith/bbmDataConsumers/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/files/"))
                    {
                        // Both the plain and the _startup_data sharewith paths resolve to the same
                        // backup folder. Only a direct match by file name is tried, with no
                        // search.
                        var filesDir = Path.Combine(this.rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/sharewith/bbmDataConsumers/files");
                        var filePath = Path.Combine(filesDir, fileName);
                        if (File.Exists(filePath))
                        {
                            // Copies the file under its stored display name when that differs, as
                            // in the 10.2 branch.
                            attachPath = Path.Combine(filesDir, GetCopyFileName(attach.FileName, filePath));
                            if (attachPath != filePath)
                            {
                                File.Copy(filePath, attachPath, true);
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLine("<MT_BB> Get 1030 Attach Path , unknown path: " + oldAttach.Path);
                    }

                    // An empty attachPath from the unknown-path branch fails this check, so the
                    // method returns null.
                    if (File.Exists(attachPath))
                    {
                        attach.Path = attachPath;
                        attach.Size = oldAttach.TotalSize;
                        return attach;
                    }
                }
            }
            catch (Exception exp)
            {
                Trace.WriteLine("<MT_BB> ParseToAttach BBMDB Error: " + exp.Message);
            }
            return null;
        }

        /// <summary>
        /// Uses only the last path segment of the stored name. "../x.jpg" gives "x.jpg", while an
        /// empty name, ".", or ".." falls back to the source file's name.
        /// </summary>
        private static string GetCopyFileName(string name, string sourcePath)
        {
            string fileName = Path.GetFileName(name);
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
            {
                fileName = Path.GetFileName(sourcePath);
            }
            return fileName;
        }

        private List<ThreadDBItem> QueryNGThreads()
        {
            return this.masterHelper.ExecuteDataList<ThreadDBItem>(GetALLThread_10_2_0);
        }

        /// <summary>
        /// Messages of one conversation in Timestamp order. The snippet logic in GetNGThreads
        /// depends on that order.
        /// </summary>
        private List<NGSMSDBItem> QueryNGSmses(int threadId)
        {
            return this.masterHelper.ExecuteDataList<NGSMSDBItem>(GetSmsByThreadId_10_2_0,
                                                                  new SqliteParameter("@id", threadId));
        }

        private List<ContactDBItem> QueryNGContacts(int threadId)
        {
            if (kind == VersionKind.V10_2_0 || kind == VersionKind.V10_2_1)
            {
                return this.masterHelper.ExecuteDataList<ContactDBItem>(GetContactsByThreadId_10_2_0,
                                                                        new SqliteParameter("@id", threadId));
            }
            return this.masterHelper.ExecuteDataList<ContactDBItem>(GetContactsByThreadId_10_3_0,
                                                                    new SqliteParameter("@id", threadId));
        }

        private List<AttachDBItem> QueryNGAttach(int threadId, int participantId, int attachId)
        {
            var paramList = new List<SqliteParameter>();
            paramList.Add(new SqliteParameter("@id", attachId));
            if (kind == VersionKind.V10_2_0)
            {
                paramList.Add(new SqliteParameter("@threadId", threadId));
                paramList.Add(new SqliteParameter("@participantId", participantId));
                return this.masterHelper.ExecuteDataList<AttachDBItem>(GetAttachById_10_2_0, paramList.ToArray());
            }
            return this.masterHelper.ExecuteDataList<AttachDBItem>(GetAttachById_10_3_0, paramList.ToArray());
        }

        /// <summary>
        /// Adds the value to the Unix epoch converted to local time. For example, 60 adds one
        /// minute with isMillisecond false, and 60000 adds one minute with it true.
        /// </summary>
        private DateTime ConvertTimeStamp(long timeStamp, bool isMillisecond)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            if (isMillisecond)
            {
                return dateTimeStart.AddMilliseconds(timeStamp);
            }
            return dateTimeStart.AddSeconds(timeStamp);
        }
        /// <summary>
        /// Takes the smallest UserId in Users as the device owner. If TryParse fails, defaultUserId
        /// is left at 0.
        /// </summary>
        private void GetCurDevUserId()
        {
            int.TryParse(this.masterHelper.ExecuteGetField("SELECT MIN(UserId) FROM Users"),
                out this.defaultUserId);
        }


        /// <summary>
        /// Audio, image and video are matched case-insensitively anywhere in the string, so
        /// "IMAGE/JPEG" gives Image. The text types match only exactly, so "Text/Plain" falls
        /// through to File.
        /// </summary>
        private MediaType GetAttachType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return MediaType.File;
            }
            if (type.ToLower().Contains("audio/"))
            {
                return MediaType.Audio;
            }
            else if (type.ToLower().Contains("image/"))
            {
                return MediaType.Image;
            }
            else if (type.ToLower().Contains("video/"))
            {
                return MediaType.Video;
            }
            switch (type)
            {
                case "text/plain": return MediaType.Text;
                case "text/x-vcard": return MediaType.VCard;
                // vCalendar and location types break out of the switch and end up as File.
                case "text/x-vcalendar": break;
                case "application/bb.location": break;
            }
            return MediaType.File;
        }

        #region private functions

        #region BBM群组

        /// <summary>
        /// 查找所有的群组
        /// </summary>
        private List<ThreadRecord> GetGThreads()
        {
            // Builds one ThreadRecord per row in Groups, with members taken from distinct message
            // authors.
            List<GroupDBItem> groupList = this.QueryGroups();
            List<ThreadRecord> threadList = new List<ThreadRecord>();
            string originPin = string.Empty;
            foreach (var item in groupList)
            {
                ThreadRecord thread = new ThreadRecord();
                thread.Id = item.Id;
                thread.DisplayName = item.DisplayName;
                thread.AllRead = true;
                thread.UnReadCount = 0;
                thread.AccountId = "BBM";
                List<string> groupMemberList = new List<string>();
                DataTable table = this.groupHelper.ExecuteDataTable(GetContactPinList_10_2_0,
                    new SqliteParameter("@id", thread.Id));
                foreach (DataRow row in table.Rows)
                {
                    groupMemberList.Add(row["PinAuthor"].ToString());
                }
                // The full contact list is queried again for every group. It is also passed to
                // ParseToGroupSms to match authors to contacts.
                var contactList = this.QueryContacts();
                // Both arrays are sized by the number of distinct author PINs. Matching contacts
                // fill them in contact-list order through index.
                thread.NameArray = new SmsContactName[groupMemberList.Count];
                thread.Numbers = new string[groupMemberList.Count];
                int index = 0;
                foreach (var contact in contactList)
                {
                    if (groupMemberList.Contains(contact.pin))
                    {
                        if (contact.userId == this.defaultUserId)
                        {
                            originPin = contact.pin;
                        }
                        SmsContactName name = new SmsContactName()
                        {
                            Number = contact.pin,
                            ContactId = contact.userId,
                            ContactName = string.IsNullOrEmpty(contact.nickName) ? contact.name : contact.nickName
                        };
                        thread.NameArray[index] = name;
                        thread.Numbers[index] = name.Number;
                        index++;
                    }
                }
                // The table id found here picks which BBGRecords rows count as text messages for
                // this group.
                var tableId = this.groupHelper.ExecuteGetField(GetTableIdByGroupId_10_2_0,
                    new SqliteParameter("@id", thread.Id));
                List<GSmsDBItem> smsDbList = this.QueryGSmsList(thread.Id, tableId);
                List<SmsRecord> smsItemList = new List<SmsRecord>();
                foreach (var msg in smsDbList)
                {
                    SmsRecord sms = ParseToGroupSms(msg, contactList);
                    if (sms != null)
                    {
                        smsItemList.Add(sms);
                        if (thread.Ids == null)
                        {
                            thread.Ids = new List<int>();
                        }
                        thread.Ids.Add(sms.Id);
                        if (!string.IsNullOrEmpty(sms.Content))
                        {
                            thread.Snippet = sms.Content;
                        }
                    }
                }
                thread.Items = smsItemList.ToArray();
                // Messages are time-ordered, so the last one sets the thread time. A group with no
                // messages keeps the default time.
                if (smsItemList.Count > 0)
                {
                    thread.Time = smsItemList[smsItemList.Count - 1].Time;
                }
                thread.MessageCount = smsItemList.Count;
                threadList.Add(thread);
            }
            return threadList;
        }

        /// <summary>
        /// Maps a group record to an SmsRecord. Table-106 rows become image messages, and every
        /// other kept row becomes text.
        /// </summary>
        private SmsRecord ParseToGroupSms(GSmsDBItem oldSms, List<ContactDBItem> contacts)
        {
            // Rows whose key does not end with the author's PIN are dropped, unless they are
            // table-106 rows.
            if (!oldSms.Key.EndsWith("/" + oldSms.PinAuthor))
            {
                if (oldSms.TableId != 106)
                {
                    return null;
                }
            }

            try
            {
                SmsRecord smsItem = new SmsRecord();
                smsItem.Id = oldSms.rowid;
                smsItem.Locked = false;
                smsItem.Read = true;
                smsItem.Subject = string.Empty;
                smsItem.ThreadId = oldSms.GroupId;
                smsItem.Number = oldSms.PinAuthor;
                // Group times are milliseconds since the epoch.
                smsItem.Time = this.ConvertTimeStamp(oldSms.Time, true);
                string smsContent = Encoding.UTF8.GetString(oldSms.Value);
                // A leading 0x04 byte is removed before decoding, and the rest of the bytes is
                // read as UTF-8.
                if (oldSms.Value.Length > 0 && oldSms.Value[0] == 0x04)
                {
                    byte[] temp04 = new byte[oldSms.Value.Length - 1];
                    Array.Copy(oldSms.Value, 1, temp04, 0, temp04.Length);
                    smsContent = System.Text.Encoding.UTF8.GetString(temp04);
                }

                smsItem.Content = smsContent;
                if (oldSms.TableId == 106)
                {
                    // The record key names the photo file. If no such file exists in the group's
                    // photo folder, the whole message is dropped.
                    string imgPath = this.GetGroupImgAttach(oldSms.GroupId, oldSms.Key);
                    if (string.IsNullOrEmpty(imgPath))
                    {
                        return null;
                    }
                    BB10SmsAttachRecord attach = new BB10SmsAttachRecord();
                    attach.AddedTime = attach.ModifiedTime = smsItem.Time;
                    attach.Extension = System.IO.Path.GetExtension(imgPath);
                    attach.FileName = System.IO.Path.GetFileName(imgPath);
                    attach.Id = smsItem.Id;
                    attach.MediaType = MediaType.Image;
                    attach.Path = imgPath;
                    attach.Size = new FileInfo(imgPath).Length;
                    attach.StoreMedium = StoreMedium.RemovableMass;
                    attach.Thumbnail = null;
                    attach.Title = System.IO.Path.GetFileNameWithoutExtension(imgPath);
                    smsItem.Attachments = new BB10SmsAttachRecord[] { attach };
                    smsItem.SmsType = SmsType.Mms;
                }
                else
                {
                    smsItem.SmsType = SmsType.Sms;
                }
                // The sender is found by PIN. When it is the owner id the message counts as sent,
                // otherwise as received. An unmatched PIN leaves ContactId and SendState unset.
                var user = contacts.Find(a => a.pin == smsItem.Number);
                if (user != null)
                {
                    smsItem.ContactId = user.userId.ToString();
                    if (user.userId == this.defaultUserId)
                    {
                        smsItem.SendState = SmsSendState.Sent;
                    }
                    else
                    {
                        smsItem.SendState = SmsSendState.Received;
                    }
                }
                return smsItem;
            }
            catch (Exception exp)
            {
                Trace.WriteLine("<MT_BB> ParseToGroupSms BBMDB Error: " + exp.Message);
            }
            return null;
        }

        /// <summary>
        /// Looks in the group's photo folder, named by group id, for a file whose name without
        /// extension equals key, so key "abc" matches "abc.jpg". Returns an empty string when
        /// nothing matches.
        /// </summary>
        private string GetGroupImgAttach(int threadId, string key)
        {
            string dir = string.Empty;
            if (kind == VersionKind.V10_2_0 || kind == VersionKind.V10_2_1)
            {
                // For 10.2.x the photos sit beside the databases. Other versions use the sharewith
                // folder under rootPath.
                dir = Path.Combine(this.dbDir, PhotoDirName_10_2_0);
                dir = Path.Combine(dir, threadId.ToString());
            }
            else
            {
                dir = Path.Combine(this.rootPath, @"A/app/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/sharewith/bbmDataConsumers/bbgroups/photos");
                dir = Path.Combine(dir, threadId.ToString());
            }
            if (Directory.Exists(dir))
            {
                DirectoryInfo root = new DirectoryInfo(dir);
                var files = root.GetFiles("*", System.IO.SearchOption.TopDirectoryOnly);
                foreach (System.IO.FileInfo fileInfo in files)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
                    if (name == key)
                    {
                        return fileInfo.FullName;
                    }
                }
            }
            return string.Empty;
        }

        private List<GroupDBItem> QueryGroups()
        {
            return this.groupHelper.ExecuteDataList<GroupDBItem>(GetGroups_10_2_0);
        }

        private List<ContactDBItem> QueryContacts()
        {
            if (kind == VersionKind.V10_2_0 || kind == VersionKind.V10_2_1)
            {
                return this.masterHelper.ExecuteDataList<ContactDBItem>(GetALLContacts_10_2_0);
            }
            return this.masterHelper.ExecuteDataList<ContactDBItem>(GetAllContacts_10_3_0);
        }

        private List<GSmsDBItem> QueryGSmsList(int groupId, int tableId)
        {
            var paramList = new List<SqliteParameter>();
            paramList.Add(new SqliteParameter("@tableId", tableId));
            paramList.Add(new SqliteParameter("@id", groupId));
            return this.groupHelper.ExecuteDataList<GSmsDBItem>(GetTextMsgByGroupId_10_2_0, paramList.ToArray());
        }
        #endregion

        #region 备份相关群组解析
        /// <summary>
        /// Returns every BBGRecords row ordered by TableId, with no filtering, parsing or contact
        /// matching.
        /// </summary>
        public List<BBGRecord> GetRecods()
        {
            List<BBGRecord> list = this.groupHelper.ExecuteDataList<BBGRecord>(GetAllBBGRecords);
            return list;
        }

        #endregion
        #endregion
    }
}
