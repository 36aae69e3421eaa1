/*
 * Declares the XML payloads for call-log traffic: queries that pair a MediaAction with one
 * call-log entry or a call action, the response listing entries, and an incoming-call message
 * body.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class CalllogQuery : IQQuery
    {
        public MediaAction action;
        [System.Xml.Serialization.XmlElement("calllog")]
        public CallLogNode item;
        public CalllogQuery(MediaAction action, CallLogNode node) : base("calllog")
        {
            this.action = action;
            this.item = node;
        }
    }
    public class CallQuery : IQQuery
    {
        public CallQuery(MediaAction action) : base("call") { this.action = action; }
        public MediaAction action;
    }
    public class CallLogResponse : IQResponse
    {
        [System.Xml.Serialization.XmlElement("calllog")]
        public CallLogNode[] items;
    }
    public class CallLogNode
    {
        [XmlAttribute]
        public int id;
        /// <summary>
        /// Under XmlSerializer rules an oldid of 0 matches the DefaultValue and is left out of the
        /// XML.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.DefaultValue(0)]
        public int oldid;
        public string name;
        public string number;
        public long duration;
        public long time;
        public CallLogType type;
        public int contactid;
    }
    public class CallInMsgBody : Packets.MsgBody
    {
        public CallInAction action;
        [XmlElement("calllog")]
        public CalllogNode item;
        /// <summary>
        /// A slimmer node than CallLogNode, with only number and name, under the same calllog
        /// element name.
        /// </summary>
        public class CalllogNode
        {
            public string number;
            public string name;
        }
    }
}
