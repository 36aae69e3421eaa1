/*
 * Plain data records for message threads, messages and their attachments, filled by SimSmsDB and
 * wrapped by SmsLoadTask. The fields are public and carry no checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using ZALRELIN.Common;
namespace ZALRELIN.Device.BlackBerry10 {
    public class ThreadRecord : DataRecord {
        public int Id;

        public int MessageCount;

        public int UnReadCount;

        public bool AllRead;

        public string Snippet;

        public DateTime Time;

        public string[] Numbers;

        public string DisplayName;
        /// <summary>
        /// Holds only messages that parsed, so its length can be lower than MessageCount.
        /// </summary>
        public SmsRecord[] Items;

        public SmsContactName[] NameArray;

        public string AccountId;

        /// <summary>
        /// Null for a thread with no parsed messages, not an empty list.
        /// </summary>
        public List<int> Ids;
        public override string ToString() {
            return string.Format("{0}: Id-{1}, MessageCount-{3}, UnReadCount-{4}， Snippet-{2}", DisplayName, Id, MessageCount, UnReadCount, Snippet);
        }
    }

    [Obfuscation]
    public class SmsRecord : DataRecord {

        public int Id;
        /// <summary>
        /// Holds the text of messages that have attachments; SimSmsDB empties Content for those
        /// messages.
        /// </summary>
        public string Subject;
        public string Content;
        public string Number;
        public SmsType SmsType;
        public DateTime Time;
        public SmsSendState SendState;
        public string ContactId;
        public int ThreadId;
        public bool Locked;
        public bool Read;
        /// <summary>
        /// Starts as an empty array, so Length can be read before SimSmsDB assigns it; ToString
        /// relies on this.
        /// </summary>
        public BB10SmsAttachRecord[] Attachments = new BB10SmsAttachRecord[0];

        public override string ToString() {
            return string.Format("{0}: Id-{1}, AttachCount-{2}", Content, Id, Attachments.Length);
        }
    }

    [Obfuscation]
    public class BB10SmsAttachRecord : DataRecord {
        public long Id;
        public string Type;
        public string FileName;
        public string Extension;
        /// <summary>
        /// Either a backup file or a file under NewAttachFiles. SimSmsDB drops attachments whose
        /// Path is empty.
        /// </summary>
        public string Path;
        public string MimeType;      // audio/3gpp, text/plain
        public byte[] Thumbnail;   // thumbnail image bytes
        public string Title;
        public MediaType MediaType; // audio, video, image, text, vcard
        public long Size;                   // length in bytes
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public StoreMedium StoreMedium;
    }
}
