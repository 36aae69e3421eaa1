/*
 * Settable holder for one call-log row; CallRecord.FromNode reads its rowid, address, flags,
 * duration and date.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class CallLogNode
    {
        public CallLogNode()
        { 
        
        }

        public int rowid { get; set; }
        public string address { get; set; }
        public int flags { get; set; }
        public long duration { get; set; }
        public long date { get; set; }
        public DateTime dateText { get; set; }
        public int originated { get; set; }
    }
}
