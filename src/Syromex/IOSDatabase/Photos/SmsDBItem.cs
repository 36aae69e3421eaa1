/*
 * A DataRecord holding one message's text, time, state flags and thread id in public fields, plus
 * its attachments as an array of AttachmentDBItem.
 */
using System;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Photos
{
    public class SmsDBItem : DataRecord
    {
        #region Public Field Members

        public int id;
        public string number;
        public string subject;
        public string body;
        public SmsDBType smsType;
        public DateTime time;
        public SmsDBSendState sendState;
        public SmsDBServiceType service;
        public int threadId;
        public bool locked;
        public bool read;
        public AttachmentDBItem[] attachments;

        #endregion
    }
}
