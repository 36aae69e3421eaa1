/*
 * Holds one call-log entry for the device layer, exposing its fields read-only through ICallItem.
 * An entry is built either from explicit values, with a random id, or by loading a CallRecord from
 * a CallLogNode through FromNode. FromNode turns the node's milliseconds into a TimeSpan and
 * derives the call type from the flags bit and the duration.
 */
using System;
using ZALRELIN.Common.Data;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS;
using IOSUtils = Syromex.IOSDatabase.Photos.IOSUtils;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class CallItem : DataItem<CallItem.CallRecord>, ICallItem
    {
        /// <summary>
        /// One shared generator for every item; Next returns a non-negative int.
        /// </summary>
        private static readonly Random idGenerator = new Random();

        private CallLogManager owner;

        public CallItem(CallLogManager owner)
        {
            this.owner = owner;
        }

        public CallItem(CallLogManager owner,string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;

            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            Record.id = idGenerator.Next();
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public int Id
        {
            get { return this.Record.id; }
        }

        public string Number
        {
            get { return this.Record.number; }
        }

        public DateTime Time
        {
            get { return this.Record.time; }
        }

        public TimeSpan Duration
        {
            get { return this.Record.duration; }
        }

        public CallType CallType
        {
            get { return this.Record.calltype; }
        }

        /// 本地通讯录ID。 0：未关联。 大于0有效
        public int ContactId
        {
            get{ return this.Record.contactid; }           
        }

        /// 通话记录中记录的联系人姓名(如果有的话)
        public string ContactName
        {
            get { return Record.name; } 
        }

        internal class CallRecord : DataRecord
        {
            public int id;                 
            public string number;          
            public string name;            
            public DateTime time;            
            public TimeSpan duration;        
            public CallType calltype;        
            public int contactid;   

            public CallRecord()
            {
            }

            public void FromNode(CallLogNode node)
            {
                // The row id becomes the record id, in place of the random id used for hand-built
                // items.
                id = (int)node.rowid;
                number = node.address;
                time = IOSUtils.AutoUTCToDateTime(node.date);
                // Duration is taken as milliseconds: 45000 becomes 45 seconds.
                duration = TimeSpan.FromMilliseconds(node.duration);

                // Bit 0 of flags marks an outgoing call; zero duration makes an incoming call
                // missed and an outgoing one UnClaimed.
                if ((node.flags & 1) == 0)
                {
                    // Only bit 0 is tested, so flags of 4 count as incoming: with a duration of
                    // 30000 the call is In, and with 0 it is NoAnswered.
                    calltype = node.duration == 0 ? CallType.NoAnswered : CallType.In;
                }
                else if ((node.flags & 1) == 1)
                {
                    calltype = node.duration == 0 ? CallType.UnClaimed : CallType.Out;
                }
                else
                {
                    calltype = CallType.Other;
                }
            }


        }
    }
}
