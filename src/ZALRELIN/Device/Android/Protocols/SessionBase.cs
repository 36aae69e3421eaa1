/*
 * Base class for a protocol session. It holds the remote target (an IPEndPoint or a hostname), a
 * local bind port and a remote port, and raises session events. Init picks one addressing form,
 * and ReplaceBindPort later changes the bind port and notifies listeners. BeginSession,
 * DisConnected and ReplacePort are posted through SynchronizingObject when one is set. EndSession,
 * PacketLog and Error always run on the calling thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.ComponentModel;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Standard dispose pattern: the finalizer calls Dispose(false), and subclasses override
    /// Dispose(bool) to release their resources.
    /// </summary>
    internal class SessionBase: IDisposable
    {
        public const string SessionNodeName = "session";
        protected string  hostname;

        protected int     port,
                          remotePort;
        protected IPEndPoint ipEP;

        protected bool    inSession;
        /// <summary>
        /// Counter for GenID. It starts at 0, so the first ID generated is "PC1".
        /// </summary>
        protected int     lastpid;

        protected ISynchronizeInvoke synchronizingObject;

        public SessionBase()
        {
            
        }
    
        ~SessionBase()
        {
            Dispose(false);
        }
    
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

        }
    
        #region Binding and Replace BindPort
        /// <summary>
        /// Clears hostname so the endpoint alone names the target, and copies the endpoint's port
        /// as the bind port.
        /// </summary>
        public void Init(IPEndPoint remoteEP)
        {
            ipEP = remoteEP;
            hostname = null;
            port = remoteEP.Port;
        }
        /// <summary>
        /// The reverse of the endpoint form: ipEP is cleared, so the target is known only by
        /// hostname.
        /// </summary>
        public void Init(string newhost, int newport)
        {
            ipEP = null;
            hostname = newhost;
            port = newport;
        }
        /// <summary>
        /// Copies the target from another session by reference, so both sessions share the same
        /// IPEndPoint object. This is the only Init overload that sets remotePort; the others leave
        /// it unchanged.
        /// </summary>
        public void Init(SessionBase session, int newPort, int remotePort)
        {
            ipEP = session.ipEP;
            hostname = session.hostname;
            port = newPort;
            this.remotePort = remotePort;
        }

        /// <summary>
        /// The endpoint's Port is changed in place, so every session sharing that IPEndPoint sees
        /// the new port. Always returns true.
        /// </summary>
        public bool ReplaceBindPort(int newPort)
        {
            port = newPort;

            if (ipEP != null)
                ipEP.Port = newPort;

            OnReplacePort(newPort);

            return true;
        }
        #endregion

        #region Property
        /// <summary>
        /// Increments before formatting, so successive calls return "PC1", "PC2", and so on.
        /// </summary>
        public string GenID() { lastpid++; return string.Format("PC{0}", lastpid); }
        public bool InSession { get { return inSession; } }
        public ISynchronizeInvoke SynchronizingObject
        {
            set { this.synchronizingObject = value; }
            get { return synchronizingObject; }
        }

        public int Port { get { return port; } }
        public int RemotePort { get { return remotePort; } }


        #endregion

        #region BeginSession
        public event EventHandler BeginSession;
        protected virtual void OnBeginSession(EventArgs args)
        {
            EventHandler theEvent = BeginSession;
            if (theEvent != null)
            {
                // BeginInvoke queues the handler without waiting, so handlers may run after this
                // method returns.
                if (synchronizingObject != null)
                    synchronizingObject.BeginInvoke(theEvent, new object[] { this, args});
                else
                    theEvent(this, args);
            }
        }
        #endregion
        #region EndSession

        public event EventHandler EndSession;
        protected virtual void OnEndSession(EventArgs args)
        {
            // Raised directly, even when SynchronizingObject is set.
            EventHandler theEvent = EndSession;
            if (theEvent != null)
                theEvent(this, args);

        }
        #endregion

        #region PacketLog

        public event PacketLogHandler PacketLog;
        /// <summary>
        /// Internal wrapper so other classes in the assembly can write to the packet log.
        /// </summary>
        internal void InvokePackLog(string value, PacketDirection dir)
        {
            OnPacketLog(value, dir);
        }
        protected void OnPacketLog(string value, PacketDirection dir)
        {
            PacketLogHandler theEvent = PacketLog;
            if(theEvent != null)
                theEvent(value, dir);
        }
        #endregion

        #region DisConnected
        public event EventHandler DisConnected;
        protected virtual void OnDisconnect(EventArgs e)
        {
            EventHandler theEvent = DisConnected;
            if (theEvent != null)
            {
                if (synchronizingObject != null)
                    synchronizingObject.BeginInvoke(theEvent, new object[] { this, e });
                else
                    theEvent(this, e);
            }
        }

        #endregion

        #region Error

        public event ErrorEventHandler Error;
        protected virtual void OnError(ErrorEventArgs e)
        {
            Exception ex = e.GetException();
            if (ex != null)
            {
                // Logs the message before handlers run, so log subscribers see it even with no
                // Error subscriber.
                OnPacketLog(ex.Message, PacketDirection.Error);
            }
            ErrorEventHandler theEvent = Error;
            if (theEvent != null)
                theEvent(this, e);
        }
        #endregion

        #region ReplacePort

        public event ReplacePortHandler ReplacePort;

        protected virtual void OnReplacePort(int newPort)
        {
            ReplacePortHandler theEvent = ReplacePort;
            if (theEvent != null)
            {
                // Handlers receive this session and the new port.
                if (synchronizingObject != null)
                    synchronizingObject.BeginInvoke(theEvent, new object[] { this, newPort});
                else
                    theEvent(this, newPort);
            }
        }


        #endregion
    }
}
