/*
 * Keeps one TCP connection to a peer and exchanges XML over it: a session element is opened,
 * packets are passed as child elements, and the session is closed by the matching end tag. Three
 * threads share the socket and the session state. The read thread parses incoming XML into one
 * element per packet and puts each on a receive queue. The dispatch thread drains that queue and
 * routes each packet to the handler registered for its id, then to PacketDispatcher and the
 * ReceivePacket event. The send thread drains a send queue and writes a heartbeat comment when the
 * session is idle. Outgoing IQ and MSG items register themselves by id as they are written, so
 * later replies complete them, and every handler still pending at disconnect is completed with a
 * null node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols{
    #region Session

    /// <summary>
    /// Connect must succeed before anything can be queued. Because Send, SendLine and SendPacket
    /// all check IsConnected first, StartSession is the usual entry point: it connects and then
    /// writes the opening tag.
    /// </summary>
    internal class Session : SessionBase,IDisposable{
        /// <summary>
        /// Attribute name on the peer's session element that tells this side to reconnect on a
        /// different port, handled in SessionReceiveLoop.
        /// </summary>
        private const string PortNodeName = "port";
        /// <summary>
        /// Milliseconds the send thread waits for a send request before it writes a heartbeat while
        /// in session; the default 30000 is 30 seconds.
        /// </summary>
        private int heartBeatInterval = 30000;

        //核心元素
        private TcpClient tcpClient;
        /// <summary>
        /// Applied to every new TcpClient in Connect, and to the current client through the
        /// SendTimeout property.
        /// </summary>
        private int sendTimeout;
        private Thread readThread;
        private Thread sendThread;
        private Thread dispatchThread;
        /// <summary>
        /// Set by Send and DisConnect to wake the send thread out of its heartbeat wait.
        /// </summary>
        private AutoResetEvent sendRequestEvent;
        /// <summary>
        /// Set after each item is written and during DisConnect; WaitSendDone polls it and then
        /// checks the item's Sended flag.
        /// </summary>
        private AutoResetEvent sendCompletedEvent;
        /// <summary>
        /// Connect sets it, the read and dispatch threads set it when session or id'd packets
        /// arrive, and the send thread sets it again right after its own wait. It is left signalled
        /// in the normal case, so the send thread's 20-second wait only limits how long a missing
        /// signal can hold up a write.
        /// </summary>
        private AutoResetEvent receiveEvent;
        /// <summary>
        /// Wakes the dispatch thread after OnReceivePacket enqueues an element, and during
        /// teardown.
        /// </summary>
        private AutoResetEvent dispatchEvent;
        /// <summary>
        /// Released by OnBeginSession, by CancelConnect and by a DisConnect that raises events;
        /// WaitSessionStart blocks on it.
        /// </summary>
        private AutoResetEvent startSessionEvent;

        /// <summary>
        /// Written by callers through Send and drained only by the send thread.
        /// </summary>
        private SendQueue sendQueue;
        /// <summary>
        /// Filled by the read thread in OnReceivePacket and drained only by the dispatch thread.
        /// </summary>
        private ReceiveQueue receiveQueue;
        /// <summary>
        /// Pending replies keyed by packet id; every access in this class locks its SyncRoot.
        /// </summary>
        private PacketResponseHandlers iqhandlers;
        private PacketDispatcher packetDispatcher;

        //属性
        private bool isConnected;
        /// <summary>
        /// Environment.TickCount taken at every node the session-level reader reads; IsReceiving
        /// compares it with the current tick.
        /// </summary>
        private int lastReceiveTick;
        //事件
        public event ReceiveNodeHandler ReceivePacket;
        public event EventHandler HeartCheck;

        /// <summary>
        /// All events start unsignalled. No socket or thread exists until Connect.
        /// </summary>
        public Session(){
            this.iqhandlers = new PacketResponseHandlers();
            this.packetDispatcher = new PacketDispatcher();
            this.sendQueue = new SendQueue();
            this.receiveQueue = new ReceiveQueue();
            this.sendRequestEvent = new AutoResetEvent(false);
            this.sendCompletedEvent = new AutoResetEvent(false);
            this.startSessionEvent = new AutoResetEvent(false);
            this.receiveEvent = new AutoResetEvent(false);
            this.dispatchEvent = new AutoResetEvent(false);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing){
            // The queues are cleared before DisConnect, so items that are still queued are dropped
            // rather than written during teardown.
            if (disposing){

                sendQueue.Clear();
                receiveQueue.Clear();
                DisConnect();
            }
            base.Dispose(disposing);
        }
        //------------------------------------------------------
        #region 开始/停止会话交互
        //------------------------------------------------------

        public bool StartSession(DeviceConnectionMode connectMode,int cmdPort){
            // The opening tag is written without a closing slash because the session element stays
            // open for the whole conversation; KillSession writes its end tag. For example,
            // cmdPort 5000 yields port="5000" in the tag.
            string appName = ZALRELIN.Common.MyApp.ProductName;
            string sessionNode = string.Format("<{0} connectmode=\"{1}\" port=\"{2}\" product=\"{3}\">",
                SessionNodeName, connectMode.ToString(), cmdPort,appName);
            // Waits until the tag has been written. The result is true only if the peer's own
            // session element has already been read by then; otherwise callers can follow up with
            // WaitSessionStart.
            return StartSessionInternal(sessionNode, true);
        }
        /// <summary>
        /// Bare opening tag with no attributes, used to restart the session after the peer asks for
        /// a new port.
        /// </summary>
        private bool StartSession(bool waitDone){
            string sessionNode = string.Format("<{0}>", SessionNodeName);
            return StartSessionInternal(sessionNode, waitDone);
        }

        /// <summary>
        /// Releases WaitSessionStart early. inSession stays false, so that wait returns false.
        /// </summary>
        public void CancelConnect(){
            if (startSessionEvent != null)
                startSessionEvent.Set();
        }

        /// <summary>
        /// When a session is already running this returns true and sends nothing. Otherwise it
        /// clears inSession and drops registered handlers without notifying them, connects, and
        /// writes sessionCmd. Any exception is swallowed and the current inSession is returned, so
        /// failure shows up only as false.
        /// </summary>
        private bool StartSessionInternal(string sessionCmd,bool waitDone){
            if (this.IsConnected){
                if (inSession)
                    return true;
            }
            try{
                this.inSession = false;
                this.iqhandlers.Clear();
                if (Connect()){
                    // Reset before the tag is written so that a signal left over from an earlier
                    // session cannot satisfy WaitSessionStart.
                    this.startSessionEvent.Reset();
                    if (!SendLine(sessionCmd, waitDone))
                        return false;
                    this.lastpid = 0;
                }
            }
            catch{
                return inSession;
            }
            return this.inSession;
        }
        /// <summary>
        /// 中止当前会话
        /// </summary>
        public void KillSession(){
            // The unforced form only closes a session that is actually running.
            KillSession(false);
        }
        /// <summary>
        /// 中止当前会话
        /// </summary>
        /// <param name="force"></param>
        private void KillSession(bool force){
            if (this.IsConnected){
                bool wasInSession = this.inSession;
                if (wasInSession || force){
                    inSession = false;
                    sendQueue.Clear();
                    // Waits until the end tag has been written, or until the connection drops.
                    bool done = SendLine(String.Format("</{0}>", SessionNodeName), true);
                    // The 100 ms pause happens only on a normal, unforced close of a session that
                    // was active.
                    if (wasInSession && !force)
                        Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// 等待会话启动
        /// </summary>
        /// <param name="msec"></param>
        /// <returns></returns>
        public bool WaitSessionStart(int msec){
            if (this.IsConnected && !inSession){
                if (this.startSessionEvent != null)
                    this.startSessionEvent.WaitOne(msec, false);
            }
            return inSession;
        }
        protected override void OnBeginSession(EventArgs args){
            // Waiters are released before the base event runs; inSession was already set by the
            // caller, so they see true.
            bool done = this.startSessionEvent.Set();
            base.OnBeginSession(args);
        }

        /// <summary>
        /// Tears the connection down in a fixed order. It clears the session and the send queue,
        /// releases waiters, and nulls tcpClient so every thread's IsConnected check fails. It
        /// closes the socket, wakes and joins the send thread, and then handles the read and
        /// dispatch threads. With sendEvent false, which the port-rebind path uses from the read
        /// thread, the read thread is not joined, the dispatch thread and its reference are left
        /// alone, and no Disconnect event is raised.
        /// </summary>
        private void DisConnect(bool sendEvent, EventArgs e){
            // isConnected keeps the result of the last Connect, so a socket that has already
            // dropped, making IsConnected false, is still cleaned up here.
            if (IsConnected || this.isConnected){

                this.inSession = false;
                this.sendQueue.Clear();
                if (sendEvent && this.startSessionEvent != null){
                    bool done = this.startSessionEvent.Set();
                }
                // Frees the send thread if it is inside its 20-second wait, so it can reach its
                // IsConnected check and exit.
                bool sendOK = this.receiveEvent.Set();
                TcpClient client = this.tcpClient;
                // Cleared at once, so IsConnected is false for the threads joined below: on Mono a
                // closed socket still reports Connected, and they would wait for ever.
                this.tcpClient = null;
                if (client != null){
                    try{
                        if (client.Connected){
                            // Shuts the socket with up to one second of linger for pending data;
                            // the TcpClient itself is closed only after the threads have been
                            // joined.
                            client.Client.Close(1000);
                        }
                    }
                    catch (Exception ex){
                        Trace.WriteLine(ex.Message);
                    }
                }
                // Wakes any WaitSendDone loop so it rechecks IsConnected straight away.
                bool wasOk = this.sendCompletedEvent.Set();
                Thread thread = this.sendThread;
                if (thread != null){

                    this.sendThread = null;
                    // The send thread may be waiting for up to HeartBeatInterval; this wakes it so
                    // the join below returns promptly.
                    sendRequestEvent.Set();
                    if (thread.IsAlive){
                        if (thread.IsAlive){
                            // Skips the join when DisConnect runs on the send thread itself, as it
                            // does from SendThreadProc's error paths, since a thread cannot join
                            // itself.
                            if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId){
                                thread.Join();
                            }
                        }
                    }
                }
                thread = this.readThread;
                if (thread != null){

                    readThread = null;
                    // The read thread is joined only for a full disconnect; on a rebind DisConnect
                    // is running on that thread.
                    if (sendEvent){
                        if (thread.IsAlive){
                            if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId){
                                thread.Join();
                            }
                        }
                    }
                }
                thread = this.dispatchThread;
                if (thread != null){
                    if (sendEvent){
                        dispatchThread = null;
                        // Items left in the queue are dropped so the dispatch thread stops at its
                        // next IsConnected check instead of processing them.
                        receiveQueue.Clear();
                        sendOK = this.dispatchEvent.Set();
                        if (thread.IsAlive){
                            if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId){
                                thread.Join();
                            }
                        }
                    }
                }
                // Closed only after the threads have stopped using its stream.
                if (client != null){
                    client.Close();
                    client = null;
                }
                // isConnected is cleared here, so OnDisconnect fires at most once per successful
                // Connect.
                if (this.isConnected){
                    isConnected = false;
                    if (sendEvent)
                        OnDisconnect(e);
                }
            }
        }
        /// <summary>
        /// 断开会话连接
        /// </summary>
        public void DisConnect(){
            // Full teardown: waiters are released, all threads are joined, and OnDisconnect is
            // raised.
            DisConnect(true, EventArgs.Empty);
        }
        /// <summary>
        /// 连接会话的tcp,并创建会话的收发线程
        /// </summary>
        /// <returns></returns>
        public bool Connect(){
            //建立会话的tcp连接
            if (tcpClient == null || tcpClient.Connected == false){
                TcpClient client = new TcpClient();
                client.SendTimeout = sendTimeout;
                try{
                    if (this.ipEP != null){
                        client.Connect(ipEP);
                    }
                    else if (!string.IsNullOrEmpty(hostname) && port != 0){
                        client.Connect(hostname, port);
                    }
                }
                catch (Exception ex){
                    // A failed connect is reported through OnError; DisConnect then clears
                    // whatever state remains from an earlier connection.
                    this.OnError(new ErrorEventArgs(ex));
                    DisConnect();
                }
                if (client.Connected){
                    // tcpClient is assigned before any thread starts, because each thread reads it
                    // and checks IsConnected on entry.
                    tcpClient = client;
                    // The dispatch and read threads are created only when their fields are null.
                    // After a rebind the dispatch thread reference is kept, so the existing thread
                    // is reused, while a new read thread is started for the new stream.
                    if (this.dispatchThread == null){
                        this.dispatchThread = new Thread(DispatchThreadProc);
                        this.dispatchThread.IsBackground = true;
                        this.dispatchThread.Start();
                        // Clears a wake-up that may be left from the previous connection.
                        this.dispatchEvent.Reset();
                    }
                    if (this.readThread == null){
                        this.readThread = new Thread(ReadThreadProc);
                        this.readThread.IsBackground = true;
                        this.readThread.Start();
                    }
                    // Left signalled so the send thread writes the first queued item without
                    // waiting.
                    this.receiveEvent.Set();
                    // Stale request and completion signals are cleared before the new send thread
                    // starts; DisConnect always nulls the previous send thread, so a new one is
                    // needed here.
                    this.sendRequestEvent.Reset();
                    this.sendCompletedEvent.Reset();
                    this.sendThread = new Thread(SendThreadProc);
                    this.sendThread.IsBackground = true;
                    this.sendThread.Start();
                }
                else{
                    client.Close();
                }
            }
            // Cached so that DisConnect can still detect a connection whose socket has since
            // reported not connected.
            this.isConnected = this.IsConnected;
            return isConnected;
        }
        protected override void OnDisconnect(EventArgs e){

            // Pending requests are completed with a null node, which the IQ and MSG items turn
            // into an error result, before Disconnect listeners are notified.
            this.NotifyPacketResponseHandlersDisConnect();
            base.OnDisconnect(e);
        }
        /// <summary>
        /// Runs under the dictionary lock. Each handler's OnResponse is called directly with null,
        /// not through its queue, and then the table is emptied.
        /// </summary>
        private void NotifyPacketResponseHandlersDisConnect(){
            lock (this.iqhandlers.SyncRoot){
                foreach (KeyValuePair<string, PacketAndHandler> pair in this.iqhandlers){
                    bool done = pair.Value.OnResponse(this, null);
                }
                this.iqhandlers.Clear();
            }
        }
        #endregion

        #region 注册数据响应回调 
        /// <summary>
        /// The id must not already be registered: Dictionary.Add throws ArgumentException on a
        /// duplicate key.
        /// </summary>
        internal void RegisterPacketResponseHandler(string id, IPacketResponseHandler helper){
            lock (this.iqhandlers.SyncRoot){
                this.iqhandlers.Add(id, new PacketAndHandler(this,id, helper));
            }
        }

        /// <summary>
        /// The entry is disposed after removal, which releases its worker's wait and disposes the
        /// wrapped handler.
        /// </summary>
        internal void RemovePacketResponseHandler(string id){
            lock (this.iqhandlers.SyncRoot){
                if (this.iqhandlers.ContainsKey(id)){
                    PacketAndHandler handler = this.iqhandlers[id];
                    bool removed = iqhandlers.Remove(id);
                    handler.Dispose();
                }
            }
        }
        /// <summary>
        /// Uses TryEnter so it never blocks. It returns false both when the lock is held by another
        /// thread and when the id is not present, and true only when an entry was found, removed
        /// and disposed.
        /// </summary>
        internal bool TryRemovePacketResponseHandler(string id){
            bool removed = false;
            if (Monitor.TryEnter(this.iqhandlers.SyncRoot)){
                try{
                    if (this.iqhandlers.ContainsKey(id)){
                        PacketAndHandler handler = this.iqhandlers[id];
                        removed = iqhandlers.Remove(id);
                        handler.Dispose();
                        removed = true;
                    }
                }
                finally{
                    Monitor.Exit(this.iqhandlers.SyncRoot);
                }
            }
            return removed;
        }

        /// <summary>
        /// Looks up the handler for id and, while holding the lock, removes every cancelled
        /// handler. It works from a copied array so the dictionary is not changed during
        /// enumeration. Cancelled entries are dropped without Dispose. The handler found for id is
        /// processed outside the lock, even if it is among those just removed, and an unknown id is
        /// ignored.
        /// </summary>
        private void CallPacketResponseHandler(string id, XmlElement Node){
            PacketAndHandler packetResponseHandler = null;
            lock (this.iqhandlers.SyncRoot){
                bool bRet = this.iqhandlers.TryGetValue(id, out packetResponseHandler);
                PacketAndHandler[] iqs2 = new PacketAndHandler[iqhandlers.Count];
                iqhandlers.Values.CopyTo(iqs2, 0);
                for(int i=0;i< iqs2.Length;i++){
                    PacketAndHandler iq = iqs2[i];
                    if (iq.IsCancelled){
                        iqhandlers.Remove(iq.Id);
                    }
                }
            }
            if (packetResponseHandler != null)
                packetResponseHandler.Process(Node);
        }
        #endregion

        #region 持续监听Session线程

        /// <summary>
        /// Copies every attribute of the element the reader is on onto Node. This leaves the reader
        /// on an attribute; the caller's next Read moves on to the following node.
        /// </summary>
        private void ReadAttributes(XmlNode Node,XmlTextReader reader){
            while(reader.MoveToNextAttribute()){
                XmlAttribute attribute = Node.OwnerDocument.CreateAttribute(reader.Name);
                attribute.Value = reader.Value;
                Node.Attributes.Append(attribute);
            }
        }
        /// <summary>
        /// Entered with the reader on a packet's start element inside the session, and builds that
        /// packet into a fresh XmlDocument. level counts open elements. For example, with &lt;iq
        /// id="1"&gt;&lt;q/&gt;&lt;/iq&gt;, iq raises level to 1, the empty q is appended to iq,
        /// and the end of iq brings level back to 0, so iq is delivered.
        /// </summary>
        private void ReadPacket(XmlTextReader reader){
            XmlDocument xmlDoc = new XmlDocument();
            // No external resources are fetched while building the packet document.
            xmlDoc.XmlResolver = null;
            XmlNode parent = xmlDoc;
            int level = 0;
            try{
                while (this.IsConnected){
                    switch (reader.NodeType){
                        case XmlNodeType.Element:{
                            bool isEmptyElement = reader.IsEmptyElement;
                            XmlElement element = xmlDoc.CreateElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            XmlNode newNode = parent.AppendChild(element);
                            if (reader.AttributeCount > 0){
                                ReadAttributes(element, reader);
                            }
                            if (isEmptyElement){
                                // An empty element at the packet's top level is a complete packet
                                // and is delivered straight away.
                                if (level == 0){
                                    OnReceivePacket(element);
                                    return;
                                }
                            }
                            else{
                                parent = element;
                                level++;
                            }
                        }
                            break;
                        case XmlNodeType.EndElement:
                            // After the decrement parent is still the element being closed, so at
                            // level 0 it is the packet root.
                            level--;
                            if (level == 0){
                                OnReceivePacket((XmlElement)parent);
                                return;
                            }
                            // A nested element has ended; appending continues on its parent.
                            parent = parent.ParentNode;
                            break;
                        case XmlNodeType.Text:
                            // NUL characters in text content are replaced with spaces before the
                            // text node is created.
                            string value = reader.Value.Replace('\0', ' ');
                            XmlText text = xmlDoc.CreateTextNode(value);
                            XmlNode newNode1 = parent.AppendChild(text);
                            break;
                        case XmlNodeType.CDATA:
                            XmlCDataSection csec = xmlDoc.CreateCDataSection(reader.Value);
                            XmlNode newNode2 = parent.AppendChild(csec);
                            break;
                        case XmlNodeType.Comment:
                            XmlComment cmt = xmlDoc.CreateComment(reader.Value);
                            XmlNode newNode3 = parent.AppendChild(cmt);
                            break;
                        case XmlNodeType.Whitespace:
                            XmlWhitespace w = xmlDoc.CreateWhitespace(reader.Value);
                            XmlNode newNode4 = parent.AppendChild(w);
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            XmlSignificantWhitespace sw = xmlDoc.CreateSignificantWhitespace(reader.Value);
                            XmlNode newNode5 = parent.AppendChild(sw);
                            break;
                    }
                    // If the connection drops or the stream ends in the middle of a packet, the
                    // partial packet is abandoned without being delivered.
                    if (IsConnected && reader.Read())
                        continue;
                    break;
                }
            }
            catch (Exception){
                // The partial document is traced for diagnosis, and the exception is rethrown to
                // SessionReceiveLoop, which disconnects.
                Trace.Write(xmlDoc.OuterXml);
                throw;
            }
        }

        /// <summary>
        /// Reads the whole stream as one document. The first element must be the session element;
        /// anything else disconnects. Once it has arrived, level stays at 1 and every later start
        /// element is a packet handed to ReadPacket, which consumes that packet's end tag. The only
        /// end element seen here is therefore the session's own, which ends the session.
        /// </summary>
        private void SessionReceiveLoop(XmlTextReader reader){
            //是否会话包
            int level = 0;
            int bindPort = 0;
            try{
                while (this.IsConnected && reader.Read()){
                    // Updated for every node, including whitespace and comments such as
                    // heartbeats, so IsReceiving reflects any traffic at all.
                    this.lastReceiveTick = Environment.TickCount;
                    switch (reader.NodeType){
                        case XmlNodeType.Element:
                            if (level > 0){
                                this.ReadPacket(reader);
                            }
                            else{
                                if (this.receiveEvent != null) {
                                    //触发UpdateReceiveTime,更新收包时间
                                    bool w = this.receiveEvent.Set();
                                }
                                level++;
                                //接受 <session xxx="xx">开始会话
                                if (string.Compare(reader.Name, SessionNodeName) == 0){
                                    // A session element whose port attribute parses as an integer
                                    // asks this side to move to that port; an unparsable value is
                                    // skipped and the element is accepted as a normal session
                                    // start.
                                    if (reader.AttributeCount > 0){
                                        while (reader.MoveToNextAttribute()){
                                            if(string.Compare(reader.Name,PortNodeName) == 0){
                                                if(int.TryParse(reader.Value,out bindPort)){
                                                    //中止当前会话
                                                    this.OnPacketLog(string.Format("<{0} port=\"{1}\">",
                                                        SessionNodeName,
                                                        bindPort), PacketDirection.Recv);
                                                    // Switches ports from this read thread. The old
                                                    // session is closed by force, the socket is torn
                                                    // down without events, the pending start signal is
                                                    // cleared, and, if ReplaceBindPort succeeds, a new
                                                    // connection and read thread are started. The return
                                                    // then ends this thread.
                                                    this.KillSession(true);
                                                    this.DisConnect(false, EventArgs.Empty);
                                                    bool done = this.startSessionEvent.Reset();
                                                    bool upSucc = this.ReplaceBindPort(bindPort);
                                                    if(upSucc)
                                                        this.StartSession(true);
                                                    return;
                                                }
                                            }
                                        }
                                        if (bindPort != 0)
                                            break;
                                    }
                                    this.OnPacketLog(string.Format("<{0}>", reader.Name), PacketDirection.Recv);
                                    // inSession is set before OnBeginSession releases
                                    // WaitSessionStart, so released waiters see true.
                                    this.inSession = true;
                                    this.OnBeginSession(EventArgs.Empty);
                                }
                                else{
                                    // The first element was not a session element, so the
                                    // connection is dropped.
                                    this.DisConnect();
                                    return;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (this.receiveEvent != null) {
                                //触发UpdateReceiveTime,更新收包时间
                                bool w = this.receiveEvent.Set();
                            }
                            // The peer closed the session element. This side disconnects with
                            // events and then raises OnEndSession.
                            level--;
                            this.OnPacketLog(string.Format("</{0}>", reader.Name), PacketDirection.Recv);
                            //结束收发会话
                            this.inSession = false;
                            this.DisConnect();
                            this.OnEndSession(EventArgs.Empty);
                            return;
                    }
                }
            }
            catch (Exception ex){
                // Parse errors, or a socket closed under the reader, end up here and are turned
                // into an error event plus a full disconnect carrying the same arguments.
                ErrorEventArgs e1 = new ErrorEventArgs(ex);
                this.OnError(e1);
                DisConnect(true, e1);
            }
        }
        private void ReadThreadProc(){
            try{
                NetworkStream networkStream = this.tcpClient.GetStream();
                // One reader serves the connection's whole lifetime; SessionReceiveLoop returns
                // only when the session ends, the port changes, or the connection drops.
                XmlTextReader reader =new  XmlTextReader(networkStream);
                reader.XmlResolver = null;
                SessionReceiveLoop(reader);
                reader.Close();
            }
            catch (Exception ex){
                ErrorEventArgs e = new ErrorEventArgs(ex);
                OnError(e);
                DisConnect(true, e);
            }
        }
        #endregion

        #region 监听其他数据发送的会话线程
        /// <summary>
        /// 会话发包监听线程
        /// </summary>
        private void SendThreadProc(){
            if (this.tcpClient != null) {
                try{
                    NetworkStream networkStream = this.tcpClient.GetStream();
                    StreamWriter sendWriter = new StreamWriter(networkStream, Encoding.UTF8);
                    while (this.IsConnected) {
                        // Whether the wait timed out is not used; the queue count decides between
                        // sending items and sending a heartbeat.
                        bool wait = this.sendRequestEvent.WaitOne(this.heartBeatInterval, false);
                        if (!this.IsConnected) {
                            break;
                        }
                        if (this.sendQueue.Count > 0) {
                            while (this.sendQueue.Count > 0) {
                                SendItem item = this.sendQueue.Dequeue();
                                try {
                                    // Waits at most 20 seconds for the receive signal and then
                                    // sets it again, so the next item does not wait.
                                    bool receiveDone = this.receiveEvent.WaitOne(20000, false);
                                    //准备读取下次数据监测
                                    bool x = receiveEvent.Set();
                                    // Items are written one at a time, in enqueue order, on this
                                    // thread only.
                                    item.Send(this, sendWriter);
                                    sendWriter.Flush();
                                    // Lets WaitSendDone callers recheck their item's Sended flag.
                                    bool wasOk = this.sendCompletedEvent.Set();
                                    if (!this.IsConnected){
                                        break;
                                    }
                                }
                                catch (Exception ex) {
                                    // A write failure disconnects with events; DisConnect skips
                                    // joining this thread, and the thread then closes its writer
                                    // and exits.
                                    OnError(new ErrorEventArgs(ex));
                                    DisConnect();
                                    sendWriter.Close();
                                    return;
                                }
                            }
                        }
                        else if (inSession) {
                            //发送保活包(会话中持续发送)
                            if (!this.CheckSessionAlive(sendWriter)){
                                break;
                            }
                        }
                    }
                    //关闭信息流
                    sendWriter.Close();
                }
                catch (Exception ex) {
                    ErrorEventArgs e = new ErrorEventArgs(ex);
                    OnError(e);
                    DisConnect(true, e);
                }
            }
        }
        /// <summary>
        /// 发送保活包
        /// </summary>
        private bool CheckSessionAlive(StreamWriter sendWriter){
            bool isAlive = false;
            try{
                string xmlOut = "<!--heartbeat-->";
                sendWriter.Write(xmlOut);
                sendWriter.Flush();
                Trace.WriteLine(xmlOut);
                OnHeartCheck(EventArgs.Empty);
                isAlive = true;
            }
            catch (Exception ex){
                ErrorEventArgs e = new ErrorEventArgs(ex);
                OnError(e);
                DisConnect(true, e);
            }
            return isAlive;
        }
        protected void OnHeartCheck(EventArgs e){
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot cause a null invocation.
            EventHandler eh = this.HeartCheck;
            if (eh != null)
                eh(this, e);
        }
        
        /// <summary>
        /// Polls in 100 ms steps. The auto-reset completion event is shared by all waiters, so one
        /// caller can consume a signal meant for another, and the short timeout bounds that delay.
        /// Returns false if the connection drops before the item is written.
        /// </summary>
        public bool WaitSendDone(SendItem item){
            if (this.IsConnected){
                while (this.IsConnected && !item.Sended){
                    this.sendCompletedEvent.WaitOne(100, false);
                    if (item.Sended){
                        return true;
                    }
                }
            }
            return item.Sended;
        }
        #endregion
        //------------------------------------------------------
        #region 发送文本行
        //------------------------------------------------------
        protected bool SendLine(string value,bool waitDone){
            if (this.IsConnected){
                SendTextItem item = new SendTextItem(value);
                bool ret = Send(item);
                if (waitDone){
                    if (ret){
                        ret = WaitSendDone(item);
                    }
                }
                return ret;
            }
            return false;
        }
        #endregion

        #region 发送数据包 
        /// <summary>
        /// 发送数据项(加入发包队列)
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Send(SendItem item){
            // true means only that the item was queued; the write happens later on the send
            // thread.
            if (this.IsConnected){
                this.sendQueue.Enqueue(item);
                bool gone = this.sendRequestEvent.Set();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Takes effect only while the item is still queued; an item already dequeued is not
        /// affected.
        /// </summary>
        public bool RemoveSendItem(SendItem item) {
            return this.sendQueue.Remove(item);
        }
        //----------------------------------------------
        #region 1.发送普通数据包
        //----------------------------------------------
        public bool SendPacket(Packet packet){
            if (this.IsConnected){
                SendPacketItem item = new SendPacketItem(packet);
                return Send(item);
            }
            return false;
        }
        #endregion

        #region 2.发送IQ数据包
        //----------------------------------------------
        //回调 handler responsed事件
        //异步 callback Compelete事件
        //----------------------------------------------
        public IIQAsyncResult SendIQPacket(IQPacketType iqType, string queryns, IQResponseEventHandler callback, object userState) {
            // All SendIQPacket overloads return the item itself as the async handle. When it
            // cannot be queued, it is completed at once with an error state through a null
            // response.
            return SendIQPacket(iqType, new IQQuery(queryns), callback, userState);
        }
        public IIQAsyncResult SendIQPacket(IQPacketType iqType, IQQuery query, IQResponseEventHandler callback, object userState) {
            IQPacket packet = new IQPacket(iqType, query);
            return SendIQPacket(packet, callback, userState);
        }
        /// <summary>
        /// Only a completion callback is attached; no per-response callback is set.
        /// </summary>
        public IIQAsyncResult SendIQPacket(IQPacketType iqType, IQQuery query, SyncCompletedHandler callback, object userState) {
            IQPacket packet = new IQPacket(iqType, query);
            return SendIQPacket(packet, callback, userState);
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler callback, object userState) {
            SendIQPacketItem item = new SendIQPacketItem(packet, callback, userState);
            bool ret = Send(item);
            if (!ret)
                item.OnResponse(this, null);
            return item;
        }
        //组合一个callback(循环获取联系人)
        public IIQAsyncResult SendIQPacket(IQPacketType iqType, IQQuery query, IQResponseEventHandler callback,
            SyncCompletedHandler completed, object userState) {
                return SendIQPacket(new IQPacket(iqType, query), callback, completed, userState);
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler callback, 
            SyncCompletedHandler completed, object userState) {
                SendIQPacketItem item = new SendIQPacketItem(packet, callback, completed, userState);
                bool ret = Send(item);
                if (!ret)
                    item.OnResponse(this, null);
                return item;
        }
        /// <summary>
        /// Adds a page callback that receives the page index, count, size and total for each page
        /// of a paged reply.
        /// </summary>
        public IIQAsyncResult SendIQPacket(IQPacket packet, IQResponseEventHandler callback, SyncPageReadHandler
            pageCompleted, SyncCompletedHandler completed, object userState) {
                SendIQPacketItem item = new SendIQPacketItem(packet, callback, pageCompleted, completed, userState);
                bool ret = Send(item);
                if (!ret)
                    item.OnResponse(this, null);
                return item;
        }

        public IIQAsyncResult SendIQPacket(IQPacket packet, SyncCompletedHandler callback, object userState) {
            SendIQPacketItem item = new SendIQPacketItem(packet, callback, userState);
            bool ret = Send(item);
            if (!ret)
                item.OnResponse(this, null);
            return item;
        }
        #endregion

        #region 3.发送MSG数据包
        //----------------------------------------------
        //回调 handler responsed事件
        //异步 callback Compelete事件
        //----------------------------------------------
        public IMsgAsyncResult SendMsgPacket(MsgPacket packet, MsgResponseEventHandler callback, object userState){
            // If queuing fails, a null response completes the item immediately with
            // MsgResponseType.error.
            SendMsgPacketItem item = new SendMsgPacketItem(packet, callback, userState);
            bool ret = Send(item);
            if (!ret)
                item.OnResponse(this, null);
            return item;
        }
        public IMsgAsyncResult SendMsgPacket(MsgPacket packet, SyncCompletedHandler callback, object userState) {
            SendMsgPacketItem item = new SendMsgPacketItem(packet, callback, userState);
            bool ret = Send(item);
            if (!ret)
                item.OnResponse(this, null);
            return item;
        }
        #endregion
        #endregion

        //------------------------------------------------------
        #region 3.接受包信息
        //------------------------------------------------------
        //触发接包事件ReceiveNodeHandler
        protected virtual void OnReceivePacket(XmlElement Node) {
            if (Configuration.ZalrelinConfig.AppConfig.Logger.SessionLog)
                OnPacketLog(Node.OuterXml, PacketDirection.Recv);
            else{
                //精简接包日志
                StringBuilder sb = new StringBuilder();
                string name = Node.Name;
                sb.AppendFormat("<{0} type=\"{1}\" id=\"{2}\" >",
                    name,Node.GetAttribute("type"),Node.GetAttribute("id"));
                XmlElement childNode = Node.FirstChild as XmlElement;
                if (childNode != null) {
                    sb.AppendFormat("<{0} ns=\"{1}\"/>",childNode.Name,childNode.GetAttribute("ns"));
                }
                sb.AppendFormat("</{0}>",name);
                OnPacketLog(sb.ToString(), PacketDirection.Recv);
            }
            receiveQueue.Enqueue(Node);
            bool x = dispatchEvent.Set();
        }

        //会话监测线程
        private void DispatchThreadProc(){
            // Each wake-up drains the whole queue. The outer loop ends once the connection is
            // gone, or after DisConnect wakes it.
            while (IsConnected && this.dispatchEvent.WaitOne()){
                //持续读取 接收队列的数据
                while (this.IsConnected && receiveQueue.Count > 0){
                    try{
                        XmlElement node = receiveQueue.Dequeue();
                        string id = node.GetAttribute("id");
                        // Only packets with an id are matched to a registered reply handler; all
                        // packets, with or without an id, still go on to the dispatcher and the
                        // event.
                        if (!string.IsNullOrEmpty(id)) {
                            //触发响应ID回调
                            CallPacketResponseHandler(id, node);
                            //触发接收更新线程
                            if (receiveEvent != null) {
                                //触发UpdateReceiveTime,更新收包时间
                                bool x = receiveEvent.Set();
                            }
                        }
                        //触发事件处理线程
                        packetDispatcher.Dispatch(node);
                        //调用GlobalNode事件处理节点
                        ReceiveNodeHandler handler = this.ReceivePacket;
                        if (handler != null){
                            // With a synchronizing object the event is posted asynchronously with
                            // BeginInvoke; otherwise it runs on this dispatch thread.
                            if(this.synchronizingObject != null)
                                this.synchronizingObject.BeginInvoke(handler,new object[]{this,node});
                            else
                                handler(this,node);
                        }
                    }
                    catch(Exception ex){
                        // A failing packet or handler is traced and skipped so the dispatch thread
                        // keeps running.
                        Trace.WriteLine("Dispatch Packet Error: " + ex.Message);
                    }
                }
            }
        }
        #endregion
        //------------------------------------------------------
        #region 属性
        //------------------------------------------------------
        public bool IsReceiving {
            get {
                // True when a node arrived within the last 5000 ms. For example, lastReceiveTick
                // 1000 and now 4000 gives 3000, which is true. The int subtraction also gives the
                // right gap when TickCount wraps.
                int tick = Environment.TickCount;
                return tick - lastReceiveTick < 5000;
            }
        }
        public bool IsConnected {
            // TcpClient.Connected reflects the state as of the last socket operation and does not
            // probe the peer, so a dropped peer can still read as connected until a read or write
            // fails.
            get { return tcpClient != null && tcpClient.Connected; }
        }
        public int SendTimeout {
            get { return sendTimeout; }
            set {
                // Applies to the current client at once and to clients created by later Connect
                // calls.
                sendTimeout = value;
                if (tcpClient != null)
                    tcpClient.SendTimeout = value;
            }
        }
        public int HeartBeatInterval {
            get { return heartBeatInterval; }
            // The send thread reads this at each wait, so a change applies from its next heartbeat
            // wait.
            set { heartBeatInterval = value; }
        }
        public PacketDispatcher PacketDispatcher {
            get { return packetDispatcher; }
        }
        #endregion
        //------------------------------------------------------
        #region 类
        //------------------------------------------------------
        //内容数据包
        private class PacketAndHandler{
            private Session session;
            private string id;
            private IPacketResponseHandler handler;
            private Queue nodes;
            private AutoResetEvent waitEvent;

            public PacketAndHandler(Session session, string id, IPacketResponseHandler handler){
                this.session = session;
                this.id = id;
                this.handler = handler;
                // Synchronized because the dispatch thread enqueues while the worker dequeues.
                this.nodes = Queue.Synchronized(new Queue());
            }
            /// <summary>
            /// Releases and closes the worker's wait event, then disposes the wrapped handler.
            /// </summary>
            public void Dispose(){
                CloseWaitEvent();
                this.handler.Dispose();
            }
            /// <summary>
            /// Under lock(this), the event is set so a waiting worker wakes, then it is closed and
            /// nulled, so the next Process call starts a new worker.
            /// </summary>
            private void CloseWaitEvent(){
                lock (this) {
                    EventWaitHandle wt = waitEvent;
                    if (wt != null) {
                        wt.Set();
                        wt.Close();
                        waitEvent = null;
                    }
                }
            }

            /// <summary>
            /// A non-null waitEvent means a worker already exists, so it is only woken. Otherwise a
            /// new event and worker are created. For example, page 1 starts a worker, and page 2
            /// arriving while that worker waits simply wakes it.
            /// </summary>
            public void Process(XmlElement node){
                this.nodes.Enqueue(node);
                lock (this) {
                    EventWaitHandle wt = waitEvent;
                    if (wt != null) {
                        //离开之前数据包的睡眠 此时Nodes是排过序的
                        wt.Set();
                    }
                    else {
                        waitEvent = new AutoResetEvent(false);
                        ThreadPool.QueueUserWorkItem(PacketResponseHandler);
                    }
                }
            }
            /// <summary>
            /// Feeds queued nodes to the handler. When the handler returns true (done), the entry
            /// is removed from the session table and disposed. When it returns false and the queue
            /// is empty, the worker waits up to 180000 ms, three minutes, for another node, and it
            /// exits if none has arrived. The finally block always clears the event, so a later
            /// Process starts a fresh worker.
            /// </summary>
            private void PacketResponseHandler(object userState){
                //数据包的类型切分处理
                EventWaitHandle wt = waitEvent;
                try{
                    while (this.nodes.Count > 0){
                        XmlElement node = (XmlElement)this.nodes.Dequeue();
                        if (this.handler.OnResponse(this, node)){
                            lock (this.session.iqhandlers.SyncRoot){
                                bool w = this.session.iqhandlers.Remove(this.id);
                            }
                            Dispose();
                            break;
                        }
                        else{
                            //Session也会断开Event
                            if (nodes.Count == 0)
                                wt.WaitOne(180000, false);
                        }
                    }
                }
                catch (Exception ex){
                    Trace.WriteLine(ex.Message);
                }
                finally{
                    CloseWaitEvent();
                }
            }

            #region IPacketResponseHandler Members
            /// <summary>
            /// Calls the handler directly, bypassing the queue and the worker; the disconnect path
            /// uses this with a null node.
            /// </summary>
            public bool OnResponse(object sender, XmlElement Node){
                return handler.OnResponse(this, Node);
            }
            #endregion

            #region Properties
            /// <summary>
            /// Read by CallPacketResponseHandler to sweep cancelled entries out of the table.
            /// </summary>
            public bool IsCancelled {
                get { return handler.IsCancelled; }
            }
            public string Id {
                get { return id; }
            }
            #endregion
        }

        //内容响应处理单元
        private class PacketResponseHandlers : Dictionary<string, PacketAndHandler>{
            public PacketResponseHandlers(){
            }
            public object SyncRoot {
                get { return ((ICollection)this).SyncRoot;}
            }
        }
        /// <summary>
        /// Every member locks root, which is the SyncRoot of the first inner queue. root is never
        /// reassigned, so locking stays on the same object even after Remove replaces innerQueue.
        /// </summary>
        public class ReceiveQueue : ICollection, IEnumerable{
            private Queue innerQueue;
            private Object root;

            public ReceiveQueue() {
                this.innerQueue = new Queue();
                this.root = this.innerQueue.SyncRoot;
            }

            public void Clear()  {
                lock (root){
                    this.innerQueue.Clear();
                }
            }
            public Object Clone()  {
                lock (root){
                    return this.innerQueue.Clone();
                }
            }

            /// <summary>
            /// Rebuilds the queue without each entry that is reference-equal to obj, keeping the
            /// order of the others. Returns true if at least one entry was removed.
            /// </summary>
            public bool Remove(XmlElement obj) {
                bool ret = false;
                lock (root){
                    Queue queue = new Queue();
                    while (innerQueue.Count > 0){
                        Object t = innerQueue.Dequeue();
                        if (t != obj)
                            queue.Enqueue(t);
                        else {
                            ret = true;
                        }
                    }
                    innerQueue = queue;
                }
                return ret;
            }

            public bool Contains(XmlElement obj)  {
                lock (root){
                    return this.innerQueue.Contains(obj);
                }
            }

            /// <summary>
            /// Throws InvalidOperationException when the queue is empty, which is why the dispatch
            /// thread checks Count first.
            /// </summary>
            public XmlElement Dequeue()  {
                lock (root){
                    return (XmlElement)this.innerQueue.Dequeue();
                }
            }

            public void Enqueue(XmlElement obj)  {
                lock (root){
                    this.innerQueue.Enqueue(obj);
                }
            }

            public XmlElement Peek()  {
                lock (root){
                    return (XmlElement)this.innerQueue.Peek();
                }
            }

            public void CopyTo(Array array,int index) {
                lock (root){
                    this.innerQueue.CopyTo(array, index);
                }
            }
            /// <summary>
            /// The lock covers only creating the enumerator, not the iteration that follows.
            /// </summary>
            public IEnumerator GetEnumerator() {
                lock (root){
                    return this.innerQueue.GetEnumerator();
                }
            }

            #region Properties
            public int Count { 
                get{
                    lock (root){
                        return innerQueue.Count;
                    }
                }
            }
            public bool IsSynchronized { 
                get{
                    return true;
                }
            }
            public object SyncRoot { 
                get{
                    return this.root;
                }
            }
            #endregion
        }
        
        //发送队列
        public class SendQueue : ICollection, IEnumerable  {
            private Queue innerQueue;
            private Object root;

            public SendQueue() {
                this.innerQueue = new Queue();
                this.root = this.innerQueue.SyncRoot;
            }
            public void Clear()  {
                lock (root) {
                    this.innerQueue.Clear();
                }
            }
            public Object Clone()  {
                lock (root) {
                    return this.innerQueue.Clone();
                }
            }

            /// <summary>
            /// Used by RemoveSendItem and by cancellation; it rebuilds the queue without the item,
            /// compared by reference.
            /// </summary>
            public bool Remove(SendItem obj) {
                bool ret = false;
                lock (root) {
                    Queue queue = new Queue();
                    while (innerQueue.Count > 0) {
                        Object t = innerQueue.Dequeue();
                        if (t != obj) 
                            queue.Enqueue(t);
                        else {
                            ret = true;
                        }
                    }
                    innerQueue = queue;
                }
                return ret;
            }

            public bool Contains(SendItem obj)  {
                lock (root) {
                    return this.innerQueue.Contains(obj);
                }
            }
            /// <summary>
            /// Throws on an empty queue; the send thread checks Count before each call.
            /// </summary>
            public SendItem Dequeue()  {
                lock (root) {
                    return (SendItem)this.innerQueue.Dequeue();
                }
            }
            public void Enqueue(SendItem obj)  {
                lock (root) {
                    this.innerQueue.Enqueue(obj);
                }
            }
            public SendItem Peek()  {
                lock (root) {
                    return (SendItem)this.innerQueue.Peek();
                }
            }
            public void CopyTo(Array array,int index) {
                lock (root) {
                    this.innerQueue.CopyTo(array, index);
                }
            }

            public IEnumerator GetEnumerator() {
                lock (root) {
                    return this.innerQueue.GetEnumerator();
                }
            }
            #region Properties
            public int Count { 
                get{
                    lock (root) {
                        return innerQueue.Count;
                    }
                }
            }
            public bool IsSynchronized { 
                get{
                    return true;
                }
            }
            public object SyncRoot { 
                get{
                    return this.root;
                }
            }
            #endregion
        }
        #region 发送数据类

        //发送数据包 SendItem
        public abstract class SendItem : BaseAsyncTask{
            private bool sended;
            protected internal abstract void Send(Session session,StreamWriter writer);

            protected SendItem(){
            }

            protected void OnSended(){
                this.sended = true;
            }

            public bool Sended {
                get { return sended; }
            }
        }
        //发送文本行
        public class SendTextItem : SendItem {
            private string text;
            public SendTextItem(string text){
                this.text = text;
            }

            /// <summary>
            /// Sended is set before logging, so a waiting SendLine can return as soon as the flush
            /// completes.
            /// </summary>
            protected internal override void Send(Session session, StreamWriter writer){
                writer.WriteLine(text);
                writer.Flush();
                OnSended();
                session.OnPacketLog(text,PacketDirection.Send);
            }
        }
        //发送数据包
        public class SendPacketItem : SendItem {
            protected Packet packet;
            public SendPacketItem(Packet packet) {
                this.packet = packet;
            }
            /// <summary>
            /// Fills in an id only when the packet has none. The packet is saved under a new root
            /// element named by NodeName and written without a trailing newline.
            /// </summary>
            protected internal override void Send(Session session, StreamWriter writer) {
                if(string.IsNullOrEmpty(packet.Id))
                   packet.Id = session.GenID();
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode node = xmlDoc.AppendChild(xmlDoc.CreateElement(packet.NodeName));
                packet.Save(xmlDoc.DocumentElement);
                string xmlOut = xmlDoc.OuterXml;
                writer.Write(xmlOut);
                writer.Flush();
                // Full XML is logged only when session logging is enabled; otherwise only the
                // root's type and id and the first child's ns are logged.
                if(Configuration.ZalrelinConfig.AppConfig.Logger.SessionLog)
                    session.OnPacketLog(xmlOut, PacketDirection.Send);
                else {
                    //精简日志
                    XmlElement ele = xmlDoc.DocumentElement;
                    StringBuilder sb =new StringBuilder();
                    string name = ele.Name;
                    sb.AppendFormat("<{0} type=\"{1}\" id=\"{2}\" >",
                        name, ele.GetAttribute("type"), ele.GetAttribute("id"));
                    XmlElement childNode = ele.FirstChild as XmlElement;
                    if (childNode != null) {
                        sb.AppendFormat("<{0} ns=\"{1}\"/>", childNode.Name, childNode.GetAttribute("ns"));
                    }
                    sb.AppendFormat("</{0}>", name);
                    session.OnPacketLog(sb.ToString(), PacketDirection.Send);
                }
                OnSended();
            }
        }
        //发送数据包
        #region IQ同步 异步操作

        //使用IQ/MSG封装了数据承载包(控制收发包时间)
        public class SendIQPacketItem : SendPacketItem, IIQAsyncResult,IPacketResponseHandler,IDisposable {
            internal Session session;
            private string id;
            private IQResponseEventHandler handler;
            private SyncPageReadHandler pagehandler;
            private IQResponseEventArgs args;

            public SendIQPacketItem(IQPacket packet, IQResponseEventHandler callback,
                SyncPageReadHandler pagehandler, SyncCompletedHandler synchandler, object userState): 
                base(packet){
                    this.handler = callback;
                    this.pagehandler = pagehandler;
                    // Completed is subscribed here, before the item is queued, so a completion
                    // raised during a failed Send is not missed.
                    base.Completed += synchandler;
                    this.userState = userState;
            }
            public SendIQPacketItem(IQPacket packet, IQResponseEventHandler callback, 
                SyncCompletedHandler synchandler, object userState): this(packet, 
                    callback, (SyncPageReadHandler)null, synchandler, userState){
            }
            public SendIQPacketItem(IQPacket packet, SyncCompletedHandler synchandler, object userState) : base(packet){
                base.Completed += synchandler;
                this.userState = userState;
            }
            public SendIQPacketItem(Packet packet, IQResponseEventHandler callback, object userState): base(packet){
                this.handler = callback;
                this.userState = userState;
            }

            protected internal override void Send(Session session, StreamWriter writer){
                // A request cancelled while still queued is not written.
                if (IsCancelled)
                    return;
                // The session is kept so that Cancel can remove the item from the queue and from
                // the reply table.
                this.session = session;
                base.OnProgress(5);
                // The id field starts empty, so on first send a new id is always generated and it
                // replaces any id already on the packet.
                if (string.IsNullOrEmpty(id)){
                    id = session.GenID();
                    packet.Id = id;
                }
                // Registered before the packet is written, so a reply that arrives immediately
                // already finds its handler.
                session.RegisterPacketResponseHandler(id, this);
                base.Send(session, writer);
                base.OnProgress(10);
            }

            /// <summary>
            /// Takes effect only once, before completion. The item is removed from the send queue
            /// and the reply table without blocking, the cancelled state is reported to the
            /// callbacks, the item is completed, and it is detached from the session.
            /// </summary>
            public override void Cancel() {
                if (!IsCancelled && !IsCompleted){
                    base.Cancel();
                    Session current = this.session;
                    if (current != null && id != null){
                        current.RemoveSendItem(this);
                        current.TryRemovePacketResponseHandler(id);
                    }
                    OnResponse(new IQResponseEventArgs(IQResponseType.cancelled, userState));
                    Complete();
                    this.session = null;
                }
            }
            private void OnResponse(IQResponseEventArgs e){
                // Progress is forced to 100 only for a real response; error and cancelled results
                // leave it where it was.
                if (base.LastPercent < 100){
                    if (e.State == IQResponseType.response){
                        base.OnProgress(100);
                    }
                }
                IQResponseEventHandler iQResponseEventHandler = this.handler;
                if(iQResponseEventHandler != null){
                    iQResponseEventHandler(this, e);
                }
                BaseOnCompleted(e.ToSyncCompletedEventArgs(UserState));
            }
            /// <summary>
            /// Left empty; this class raises completion itself through BaseOnCompleted, which calls
            /// the base implementation directly.
            /// </summary>
            protected override void OnCompleted(SyncCompletedEventArgs e){
            }
            protected void BaseOnCompleted(SyncCompletedEventArgs e){
                base.OnCompleted(e);
            }
            private void OnPageResponse(IQResponseEventArgs e, IQResponse response){
                // Maps page progress onto 10 to 100 with integer arithmetic: 50 percent gives 10 +
                // 45 = 55, and 100 percent gives 100.
                base.OnProgress(10 + ((response.ProgressPercentage * 90) / 100));
                IQResponseEventHandler iQResponseEventHandler = this.handler;
                if(this.handler != null){
                    iQResponseEventHandler(this, e);
                }
                SyncPageReadHandler syncPageReadHandler = this.pagehandler;
                if (syncPageReadHandler != null){
                    syncPageReadHandler(this, new SyncPageReadEventArgs(response.PageIndex,response.PageCount,
                        response.PageSize, response.Total,this.args.PageItems));
                }
                // On the last page the completion event is raised here; OnResponse(sender, node)
                // then calls Complete.
                if (response.IsLastPage){
                    BaseOnCompleted(e.ToSyncCompletedEventArgs(UserState));
                }
            }
            /// <summary>
            /// The return value tells PacketAndHandler whether to drop the registration. False is
            /// returned only for a non-last page, which keeps the id registered for the following
            /// pages. A null node, used on disconnect and on queue failure, becomes an error
            /// result. Exceptions in callbacks are traced, and the item is still completed.
            /// </summary>
            public bool OnResponse(object sender, XmlElement Node) {
                try{
                    if(Node != null){
                        this.args = new IQResponseEventArgs(Node, userState);
                        this.IsSuccess = this.args.State == IQResponseType.response;
                        if (!this.IsSuccess){
                            this.ErrorCode = this.args.ErrorCode;
                            this.ErrorText = this.args.ErrorText;
                        }
                        IQResponse response = this.args.ResponsePacket.Response;
                        if (response != null && response.IsPaging){
                            OnPageResponse(this.args, response);
                            if (!response.IsLastPage){
                                return false;
                            }
                        }
                        else{
                            OnResponse(this.args);
                        }
                    }
                    else{
                        this.args = new IQResponseEventArgs(IQResponseType.error, userState);
                        this.IsSuccess = (this.args.State == IQResponseType.response);
                        OnResponse(this.args);
                    }
                }
                catch (Exception ex){
                    Trace.WriteLine(ex.Message);
                }
                Complete();
                return true;
            }
            //IIQAsyncResult接口
            #region IIQAsyncResult 接口

            public string Id {
                get { return this.id; }
            }
            /// <summary>
            /// IIQAsyncResult 接口
            /// </summary>
            public IQResponseEventArgs Response {
                // Never returns null: if no reply was recorded, an error result is created and
                // kept.
                get { 
                    //防止前台动态调用
                    if(this.args == null)
                        this.args =new IQResponseEventArgs(IQResponseType.error, userState); 
                    return args;
                }
            }
            /// <summary>
            /// IQAsyncResult 接口
            /// </summary>
            public IQResponseType ResponseState{
                get {
                    // Reads as error until a reply has been recorded.
                    if (this.args == null)
                        return IQResponseType.error;
                    return this.args.State; 
                }
            }
            /// <summary>
            /// IQAsyncResult 接口
            /// </summary>
            public int ProgressPercentage {
                get {return base.LastPercent; }
            }
            /// <summary>
            /// IQAsyncResult 接口
            /// </summary>
            public IQPacket IQPacket {
                get { return (IQPacket)this.packet;}
            }

            /// <summary>
            /// Used by the session's sweep of cancelled handlers.
            /// </summary>
            bool IPacketResponseHandler.IsCancelled {
                get { return base.IsCancelled; }
            }
            #endregion
        }
        #endregion

        #region MSG 同步  异步操作
        //使用MSG封装了数据承载包(控制收发包时间)
        public class SendMsgPacketItem : SendPacketItem, IMsgAsyncResult,IPacketResponseHandler {
            internal Session session;
            private string id;
            private MsgResponseEventHandler handler;
            private MsgResponseEventArgs args;

            public SendMsgPacketItem(MsgPacket packet, SyncCompletedHandler
                synchandler, object userState) : base(packet){
                base.Completed += synchandler;
                this.userState = userState;
            }
            public SendMsgPacketItem(MsgPacket packet, MsgResponseEventHandler callback, object userState): base(packet){
                this.handler = callback;
                this.userState = userState;
            }

            protected internal override void Send(Session session, StreamWriter writer) {
                this.session = session;
                base.OnProgress(25);
                // As with IQ items, a new id is generated on first send and written into the
                // packet.
                if (string.IsNullOrEmpty(id)) {
                    id = session.GenID();
                    packet.Id = id;
                }
                session.RegisterPacketResponseHandler(id, this);
                base.Send(session, writer);
                base.OnProgress(50);
            }

            /// <summary>
            /// 取消当前回话，返回错误属性信息
            /// </summary>
            public override void Cancel() {
                // The check is only on IsCompleted. The item is removed from the queue and the
                // reply table, a cancelled result is reported, and the item is completed.
                if (!IsCompleted) {
                    base.Cancel();
                    Session current = this.session;
                    if (current != null && id != null) {
                        current.RemoveSendItem(this);
                        current.TryRemovePacketResponseHandler(id);
                    }
                    OnResponse(new MsgResponseEventArgs(MsgResponseType.cancelled, userState));
                    Complete();
                    this.session = null;
                }
            }
            private void OnResponse(MsgResponseEventArgs e) {
                // The callback receives the session as sender, not this item.
                MsgResponseEventHandler handler = this.handler;
                if (handler != null) {
                    handler(session, e);
                }
            }
            /// <summary>
            /// 回话返回数据
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="Node"></param>
            /// <returns></returns>
            public bool OnResponse(object sender, XmlElement Node){
                // Any reply completes the item; there is no paging here, so it always returns true
                // and the registration is dropped. A null node becomes an error result.
                try {
                    base.OnProgress(75);
                    if (Node != null) {
                        args = new MsgResponseEventArgs(Node, userState);
                    }
                    else {
                        args = new MsgResponseEventArgs(MsgResponseType.error, userState);
                    }
                    //略过正常返回值先
                    IsSuccess = (args.State == MsgResponseType.notify);
                    base.OnProgress(100);
                    OnResponse(args);
                }
                catch (Exception ex){
                    Trace.WriteLine(ex.Message);
                }
                Complete();
                return true;
            }

            #region IMsgAsyncResult Members
            public string Id {
                get { return this.id; }
            }
            public MsgResponseEventArgs Response {
                get {
                    // Never returns null: an error result is created and kept if no reply was
                    // recorded.
                    if (this.args == null) {
                        this.args = new MsgResponseEventArgs(MsgResponseType.error, UserState);
                    }
                    return args;
                }
            }
            public MsgResponseType ResponseState {
                get {
                    if (this.args == null) {
                        return MsgResponseType.error;
                    }
                    return this.args.State;
                }
            }
              public MsgPacket MsgPacket {
                get { return (MsgPacket)this.packet; }
            }
           #endregion

            /// <summary>
            /// Used by the session's sweep of cancelled handlers.
            /// </summary>
            bool IPacketResponseHandler.IsCancelled {
                get { return base.IsCancelled; }
            }
        }
        #endregion
        #endregion
        #endregion
    }

    #endregion
}
