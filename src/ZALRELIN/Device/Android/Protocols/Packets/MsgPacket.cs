/*
 * Outgoing msg packet holding a type and an optional body.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
	using System.Xml;
	using ZALRELIN.Serialization;
	using System.Xml.Serialization;

	public class MsgPacket : Packet
	{
		MsgPacketType msgType;
		MsgBody body;
		public MsgPacket(MsgPacketType msgType, MsgBody body)
		{
			this.msgType = msgType;
			this.body = body;
		}

		/// <summary>
		/// Writes the id first through Packet.Save, then the type as the enum name, then the body
		/// as a new child element when one is set.
		/// </summary>
		public override void Save(XmlElement Node)
		{
			base.Save(Node);
			Node.SetAttribute("type", msgType.ToString());
			if (this.body != null)
			{
				SimpleXmlSerializer ser = new SimpleXmlSerializer();
				XmlElement child = ser.SerializeToNewChild(Node, this.body);
			}
		}

		public MsgPacketType MsgType
		{
			get { return this.msgType; }
			set { this.msgType = value; }
		}

		public MsgBody Body
		{
			get { return this.body; }
		}

		public override string NodeName
		{
			get
			{
				return "msg";
			}
		}
	}
}
