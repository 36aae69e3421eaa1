/*
 * Parses a device's iq reply element into either a typed response object or an error code and
 * text. The constructor stores the expected response type before calling Load, because Load
 * deserializes the "response" child into that type. The "type" attribute picks the branch. An
 * error whose text after "Exception:" is "set nothing" is turned into a response, deserialized
 * from the error element itself.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;
    using System.Xml.Serialization;
    using System.Xml;
    using ZALRELIN.Common;
    using ZALRELIN.Serialization;


    /// <summary>
    /// 设备返回端命令回应
    /// </summary>
    [XmlRoot("iq")]
    public class IQResponsePacket : Packet
    {
        const string ParamAttrName = "param";
        const string ErrorTextSetNothing = "set nothing";

        IQResponseType iqtype;
        IQResponse response;
        Type responseType;
        int errorCode;
        string errorText;
       
        internal IQResponsePacket(XmlElement Node, Type responseType)
        {
            // This must be assigned before Load runs, since both deserialization calls in Load
            // read it.
            this.responseType = responseType;
            Load(Node);
        }

        protected override void Load(XmlElement Node)
        {
            base.Load(Node);
            // The parse below ignores case, so "Response" and "RESPONSE" both select the response
            // branch.
            string typeText = Node.GetAttribute("type");
            if (!string.IsNullOrEmpty(typeText))
            {
                try
                {
                    // An unknown or missing type is treated as an error response.
                    iqtype = (IQResponseType)Enum.Parse(typeof(IQResponseType), typeText, true);
                }
                catch (Exception)
                {
                    iqtype = IQResponseType.error;
                }
            }
            else
            {
                iqtype = IQResponseType.error;
            }
            switch (iqtype)
            {
                case IQResponseType.response:
                    // If the "response" child is absent, Response stays null even though IQType
                    // reports a response.
                    XmlElement resultNode =(XmlElement) XmlUtils.FindChildNode(Node, "response");
                    if (resultNode != null)
                    {
                        SimpleXmlSerializer serializer = new SimpleXmlSerializer();
                        response = (IQResponse)serializer.Deserialize(resultNode,responseType);
                    }
                    break;
                case IQResponseType.error:
                    XmlElement errorNode = (XmlElement)XmlUtils.FindChildNode(Node, "error");
                    if (errorNode != null)
                    {
                        errorCode = XmlUtils.StrToIntDef(XmlUtils.GetXmlNodeAttribute(errorNode, "code"), 0);
                        errorText = errorNode.InnerText;
                        // Keeps only the text after "Exception:" and only when that marker is not
                        // at the very start; otherwise the full text is kept.
                        int pos = errorText.IndexOf("Exception:", StringComparison.InvariantCultureIgnoreCase);
                        if (pos > 0)
                        {
                            // Example: "java.io.IOException: set nothing" finds the marker at a
                            // position greater than 0, so errorText becomes "set nothing".
                            errorText = errorText.Substring(pos + "Exception:".Length).Trim();
                            //因硬件还有BUG,这里对set nothing特殊处理
                            if (string.Compare(errorText, ErrorTextSetNothing, true) == 0)
                            {
                                // ErrorCode and ErrorText keep the values just parsed, even though
                                // the packet now reports success.
                                iqtype = IQResponseType.response;
                                SimpleXmlSerializer serializer = new SimpleXmlSerializer();
                                response = (IQResponse)serializer.Deserialize(errorNode,responseType);
                            }
                        }
                    }
                    break;
            }
        }

        public IQResponseType IQType
        {
            get { return iqtype; }
            set { iqtype = value; }
        }

        public IQResponse Response
        {
            get { return response; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value; }
        }

        public override string NodeName
        {
            get { return "iq"; }
        }
    }
}
