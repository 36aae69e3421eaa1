/*
 * Serialized call log entry with number, time, duration, call type and contact reference.
 */
using System;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalllogRecord : DataRecord
    {
        public int Id;
        public string Number;
        public DateTime Time;
        public double Duration;
        public CallType CallType;
        public int ContactId;

        /// <summary>
        /// 联系信息名字
        /// </summary>
        public string ContactName;
    }
}
