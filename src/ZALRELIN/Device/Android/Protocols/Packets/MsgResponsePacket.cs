/*
 * Parses incoming msg elements and wraps them for callers. MsgResponsePacket reads the id and the
 * type attribute. Depending on that type, it reads either a body deserialized into a caller-chosen
 * MsgBody type or an error code and text. MsgResponseEventArgs holds the raw element and a packet
 * parsed with the base MsgBody type. It turns the state into an Exception, or into
 * SyncCompletedEventArgs for completion callbacks.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;
    using System.Xml;
    using ZALRELIN.Serialization;
    using System.Xml.Serialization ;

    public class MsgResponsePacket : Packet
    {
        MsgResponseType msgType;
        MsgBody body;

        Type bodyType;
        int errorCode;
        string errorText;

        /// <summary>
        /// Sets only the type; since nothing is loaded, the id, body and error stay unset.
        /// </summary>
        public MsgResponsePacket(MsgResponseType msgType)
        {
            this.msgType = msgType;
        }

        public MsgResponsePacket(XmlElement Node, Type bodyType)
        {
            this.bodyType = bodyType;
            this.Load(Node);
        }

        protected override void Load(XmlElement Node)
        {
            base.Load(Node);
            string type = Node.GetAttribute("type");

            // A missing type attribute, or one that does not name a MsgResponseType when compared
            // ignoring case, is treated as error.
            if (!string.IsNullOrEmpty(type))
            {
                try
                {
                    this.msgType = (MsgResponseType)Enum.Parse(typeof(MsgResponseType), type, true);
                }
                catch (Exception) { this.msgType = MsgResponseType.error;}
            }
            else
            {
                this.msgType = MsgResponseType.error;
            }

            switch (this.msgType)
            {
                // Only notify and error read child nodes; other types load just the id and the
                // type.
                case MsgResponseType.notify:
                    XmlElement bodyNode = XmlUtils.FindChildNode(Node,"body") as XmlElement;
                    if (bodyNode != null)
                    {
                        SimpleXmlSerializer ser = new SimpleXmlSerializer();
						// bodyType decides which fields are filled, and the as cast leaves body
						// null if the result is not a MsgBody.
						this.body = ser.Deserialize(bodyNode,bodyType) as MsgBody;
                    }
                    break;
                case MsgResponseType.error:
                    XmlElement errorNode = XmlUtils.FindChildNode(Node, "error") as XmlElement;
                    if (errorNode != null)
                    {
                        // The code attribute is converted with a fallback of 0.
                        this.errorCode = XmlUtils.StrToIntDef(XmlUtils.GetXmlNodeAttribute(errorNode, "code"),0);
                        this.errorText = errorNode.InnerText;
                    }
                    break;
            }

        }

        public MsgResponseType MsgType
        {
            get { return this.msgType; }
        }

        public MsgBody Body
        {
            get { return this.body; }
        }

        public int ErrorCode { get { return this.errorCode; } }

        public string ErrorText { get { return this.errorText; } }

        public override string NodeName
        {
            get
            {
                return "msg";
            }
        }
    }

    public class MsgResponseEventArgs : EventArgs
    {
        MsgResponsePacket responseIq;
        XmlElement responsePacket;
        MsgResponseType state;
        object userState;

        public MsgResponseEventArgs(MsgResponseType state, object userState)
        {
            this.state = state;
            this.userState = userState;
        }

        /// <summary>
        /// The packet is parsed once with the base MsgBody type to learn its state. A null packet
        /// gives state error with no parsed packet.
        /// </summary>
        public MsgResponseEventArgs(XmlElement packet, object userState)
        {
            this.responsePacket = packet;
            this.userState = userState;
            if (packet != null)
            {
                this.responseIq = new MsgResponsePacket(packet, typeof(MsgBody));
                this.state = responseIq.MsgType;
            }
            else
            {
                this.state = MsgResponseType.error;
            }
        }

        /// <summary>
        /// Parses the stored element again with T so the subclass's fields are filled; each call
        /// builds a new packet and leaves ResponsePacket unchanged.
        /// </summary>
        public T GetBody<T>() where T : MsgBody
        {
            MsgResponsePacket pkt = new MsgResponsePacket(this.responsePacket, typeof(T));
            return pkt.Body as T;
        }

        public Exception Exception
        {
            get
            {
                // For notify the result is null. Error with a parsed packet yields its code and
                // text, and timeout yields IQTimeoutException. Any other state, including
                // cancelled and error without a packet, yields a code-0 ResponseErrorException.
                if ( this.state != MsgResponseType.notify )
                {
                    switch(state)
                    {
                        case MsgResponseType.error:
                            if (responseIq != null)
                            {
                                return new ResponseErrorException(responseIq.ErrorCode, responseIq.ErrorText);
                            }
                            break;
                        case MsgResponseType.timeout:
                            return new IQTimeoutException();
                    } 
                    return new ResponseErrorException(0,"error");
                }
                return null;
            }
        }


        public SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState)
        {
            // States not listed keep default(SyncResult). The userState argument, not the stored
            // one, goes into the result, and no sync object is set.
            SyncResult result = default(SyncResult);
            switch (this.State)
            {
                case MsgResponseType.notify:
                    result = SyncResult.completed;
                    break;
                case MsgResponseType.cancelled:
                    result = SyncResult.cancelled;
                    break;
                case MsgResponseType.timeout:
                    result = SyncResult.timeout;
                    break;
                case MsgResponseType.error:
                    result = SyncResult.error;
                    break;
            }
            // Without a parsed packet, the code is 0 and the text is empty.
            int errorCode = 0;
            string errorText = string.Empty;
            if (this.responseIq != null)
            {
                errorCode = this.responseIq.ErrorCode;
                errorText = this.responseIq.ErrorText;
            }
            return new SyncCompletedEventArgs(userState, null, result, errorCode, errorText, null);

        }

        public object UserState
        {
            get { return this.userState; }
        }

        /// <summary>
        /// 同步请求的结果
        /// </summary>
        public MsgResponseType State
        {
            get { return this.state; }
        }

        /// <summary>
        /// 获取响应原始数据包
        /// </summary>
        public MsgResponsePacket ResponsePacket
        {
            get { return this.responseIq; }
        }
    }
}
