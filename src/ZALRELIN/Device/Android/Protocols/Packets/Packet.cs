/*
 * Base of the protocol packets: it holds the id attribute and element name, and builds the
 * matching packet class from an incoming element.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml;
    using ZALRELIN.Serialization;
    using System.Xml.Serialization ;

    public class Packet
    {
        private string id;
        private string nodeName;

        public Packet() { }

        /// <summary>
        /// Elements named iq become IQResponsePacket and msg becomes MsgResponsePacket, each parsed
        /// with its base body type; GetResponse&lt;T&gt; and GetBody&lt;T&gt; parse again with a
        /// subclass. Any other element becomes a plain Packet with only its id and name.
        /// </summary>
        public static Packet FromXml(XmlElement Node)
        {
            if (XmlUtils.SameText(Node.Name, "iq"))
            {
                IQResponsePacket pkt = new IQResponsePacket(Node, typeof(IQResponse));
                return pkt;
            }
            else if (XmlUtils.SameText(Node.Name, "msg"))
            {
                MsgResponsePacket pkt = new MsgResponsePacket(Node,typeof(MsgBody));
                return pkt;
            }
            else
            {
                Packet pkt = new Packet();
                pkt.Load(Node);
                return pkt;
            }
        }

        protected virtual void Load(XmlElement Node)
        {
            this.id = Node.GetAttribute("id");
            this.nodeName = Node.Name;
        }

        /// <summary>
        /// Writes only the id; subclasses call this first and then add their own attributes.
        /// </summary>
        public virtual void Save(XmlElement Node)
        {
            Node.SetAttribute("id", this.id);
        }

        /// <summary>
        /// 获取或设置消息 ID
        /// </summary>
        public string Id
        {
            get { return this.id; }
            internal set { this.id = value; }
        }

        /// <summary>
        /// 获取节点名称
        /// </summary>
        public virtual string NodeName
        {
            get { return this.nodeName; }
        }
    }
}
