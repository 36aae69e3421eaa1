/*
 * Serialized message with number, subject, content, type, time, send state, flags and attachments.
 * ContactId is a string, while ThreadId is an int.
 */
using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MsgItemRecord : DataRecord
    {
        public int Id;
        public string Number;
        public string Subject;
        public string Content;
        public SmsType SmsType;
        public DateTime Time;
        public SmsSendState SendState;
        public string ContactId;
        public int ThreadId;
        public bool Locked;
        public bool Read;
        public MsgAttachmentRecord[] Attachments;
    }
}
