/*
 * Serialized message thread. SmsThreadList.OnSave recomputes MessageCount and AllRead from the
 * live items before writing.
 */
using System;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MsgThreadRecord : DataRecord
    {
        public int Id;

        public int MessageCount;

        public int UnReadCount;

        public bool AllRead;

        public string Snippet;

        public DateTime Time;

        public string[] Numbers;

        public string DisplayName;

        public MsgItemRecord[] Items;
    }
}
