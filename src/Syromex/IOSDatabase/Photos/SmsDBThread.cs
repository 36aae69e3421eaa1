/*
 * A DataRecord holding a thread's summary in public fields: message and unread counts, a snippet
 * and time, its numbers, display name, service, last send state and an int array.
 */
using System;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Photos
{
    public class SmsDBThread : DataRecord
    {
        #region Public Filed Members

        public int id;
        public int messageCount;
        public string ChatRoomName;
        public int unReadCount;
        public bool allRead;
        public string snippet;
        public DateTime time;
        public string[] numbers;
        public string displayName;
        public SmsDBServiceType service;
        public SmsDBSendState lastState;
        public int[] otherIdArr;
        #endregion

    }
}
