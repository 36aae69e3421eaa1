/*
 * Wraps the outcome of an IQ request for callbacks. IQResponseEventArgs keeps the raw response
 * element and an IQResponsePacket parsed from it. That packet is parsed first with the base
 * IQResponse type, and again with a subclass when GetResponse<T> is called. The state is mapped to
 * an Exception, to paging flags and to sync completion arguments. ResponseErrorException carries
 * the response's error code and text.
 */
using System;
using System.Collections.Generic ;
using ZALRELIN.Serialization ;
using System.Xml ;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class IQResponseEventArgs : EventArgs
    {
        IQResponsePacket responseIq;
        XmlElement responsePacket;
        IQResponseType state;
        object userState;
        System.Collections.ICollection pageitems ;
        /// <summary>
        /// Used when there is no packet: ErrorCode stays 0, ErrorText stays empty, and both page
        /// flags report true.
        /// </summary>
        public IQResponseEventArgs(IQResponseType state, object userState)
        {
            this.state = state;
            this.userState = userState;
        }

        public IQResponseEventArgs(XmlElement packet, object userState)
        {
            this.responsePacket = packet;
            this.userState = userState;
            if (packet != null)
            {
                // Parsed with the base type only to read the state and error; GetResponse<T> later
                // replaces it.
                this.responseIq = new IQResponsePacket(packet, typeof(IQResponse));
                this.state = responseIq.IQType;
            }
            else
            {
                this.state = IQResponseType.error;
            }
        }

        public T GetResponse<T>() where T : IQResponse
        {
            // Replaces the stored packet, so ResponsePacket, ErrorCode, ErrorText and the page
            // flags then read from the T-typed parse.
            responseIq = new IQResponsePacket(responsePacket, typeof(T));
            return responseIq.Response as T;
        }

        public XmlElement ResponseXml
        {
            get { return responsePacket; }
        }

        public Exception Exception
        {
            get
            {
                // A response state yields null. Error with a parsed packet yields its code and
                // text, and timeout yields IQTimeoutException. Any other state, such as cancelled
                // or error without a packet, falls through to a code-0 ResponseErrorException.
                if (state != IQResponseType.response)
                {
                    switch(state)
                    {
                        case IQResponseType.error:
                            if (responseIq != null)
                            {
                                return new ResponseErrorException(responseIq.ErrorCode, responseIq.ErrorText);
                            }
                            break;
                        case IQResponseType.timeout:
                            return new IQTimeoutException();
                    } 
                    return new ResponseErrorException(0,"error");
                }
                return null;
            }
        }

        public int ErrorCode
        {
            get { return this.responseIq == null ? 0 : this.responseIq.ErrorCode; }
        }

        public string ErrorText {
            get { return this.responseIq == null ? string.Empty : this.responseIq.ErrorText; }
            // With no parsed packet, the new text is dropped.
            set { if ( this.responseIq != null ) this.responseIq.ErrorText = value;}
        }

        public SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState)
        {
            return this.ToSyncCompletedEventArgs(userState, null);
        }

        public SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState, object syncObject)
        {
            // States outside the four listed keep default(SyncResult). The error code and text
            // come from the parsed packet, or stay 0 and empty.
            SyncResult result = default(SyncResult);
            switch (this.State)
            {
                case IQResponseType.response:
                    result = SyncResult.completed;
                    break;
                case IQResponseType.cancelled:
                    result = SyncResult.cancelled;
                    break;
                case IQResponseType.timeout:
                    result = SyncResult.timeout;
                    break;
                case IQResponseType.error:
                    result = SyncResult.error;
                    break;
            }
            int errorCode = 0;
            string errorText = string.Empty;
            if (this.responseIq != null)
            {
                errorCode = this.responseIq.ErrorCode;
                errorText = this.responseIq.ErrorText;
            }
            return new SyncCompletedEventArgs(userState, syncObject, result, errorCode, errorText, null);
        }

        public SyncItemCompletedEventArgs ToSyncItemCompletedEventArgs(object userState, object syncObject, SyncItemAction action)
        {
            // Same state mapping as ToSyncCompletedEventArgs, with the item action passed on.
            SyncResult result = default(SyncResult);
            switch (this.State)
            {
                case IQResponseType.response:
                    result = SyncResult.completed;
                    break;
                case IQResponseType.cancelled:
                    result = SyncResult.cancelled;
                    break;
                case IQResponseType.timeout:
                    result = SyncResult.timeout;
                    break;
                case IQResponseType.error:
                    result = SyncResult.error;
                    break;
            }
            int errorCode = 0;
            string errorText = string.Empty;
            if (this.responseIq != null)
            {
                errorCode = this.responseIq.ErrorCode;
                errorText = this.responseIq.ErrorText;
            }
            return new SyncItemCompletedEventArgs(userState, syncObject, result, errorCode, errorText, action);
        }

        public object UserState
        {
            get { return this.userState; }
        }

        public bool IsFirstPage {
            get {
                // Without a parsed response, the result counts as both the first and the last
                // page, so an unpaged or failed reply is handled as one complete page.
                if (this.responseIq != null && this.responseIq.Response != null)
                    return this.responseIq.Response.IsFirstPage;
                return true;
            }
        }

        public bool IsLastPage {
            get {
                if (this.responseIq != null && this.responseIq.Response != null)
                    return this.responseIq.Response.IsLastPage;
                return true;
            }
        }

        /// <summary>
        /// 同步请求的结果
        /// </summary>
        public IQResponseType State
        {
            get { return this.state; }
            internal set { this.state = value; }
        }

        /// <summary>
        /// 获取响应原始数据包
        /// </summary>
        public IQResponsePacket ResponsePacket
        {
            get { return this.responseIq; }
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        internal System.Collections.ICollection PageItems
        {
            get { return pageitems; }
            set { pageitems = value; }
        }
    }

    /// <summary>
    /// Exception whose message is the error text and whose ErrorCode keeps the numeric code.
    /// </summary>
    public class ResponseErrorException : Exception
    {
        int errorCode;
        public ResponseErrorException( int errorCode, string errorText ) : base( errorText ) {
            this.errorCode = errorCode;
        }

        public int ErrorCode { get { return this.errorCode; } }
    }
}
