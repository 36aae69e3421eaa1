/*
 * Builds the outgoing XML iq element for a command. The element gets a type attribute from the
 * packet type. For get and set packets, the query is serialized as a child element and then adds
 * its own content to that child; other types carry only the attribute.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    using System.Xml;
    using ZALRELIN.Common;
    using ZALRELIN.Serialization;

    /// <summary>
    /// 客户端命令，请求
    /// </summary>
    [XmlRoot("iq")]
    public class IQPacket : Packet
    {
        IQPacketType iqtype;
        IQQuery query;

        public IQPacket(IQPacketType iqtype, IQQuery query)
        {
            this.query = query;
            this.iqtype = iqtype;
        }

        public override void Save(XmlElement Node)
        {
            // The base Save writes its shared parts first; a null query gives an iq element with
            // no child.
            base.Save(Node);
            XmlUtils.SetXmlNodeAttribute(Node, "type", this.iqtype.ToString());
            switch (iqtype)
            {
                case IQPacketType.get:
                case IQPacketType.set:
                    if (query != null)
                    {
                        SimpleXmlSerializer serializer = new SimpleXmlSerializer();
                        XmlElement request = serializer.SerializeToNewChild(Node, query);
                        query.Save(request);
                    }
                    break;
                default:
                    break;
            }
        }

        public IQPacketType IQType
        {
            get { return iqtype; }
            set { iqtype = value; }
        }

        public IQQuery Query
        {
            get { return query; }
        }

        public override string NodeName
        {
            get { return "iq"; }
        }
    }
}
