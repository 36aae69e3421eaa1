/*
 * Sets up and tears down the command and file-transfer channels to an Android device. A connect
 * call forwards the command port through adb for USB, or uses the given address directly for Wi-Fi
 * and AOA, then starts the Session and waits for it. NewFileSession then asks the device, over
 * that session, to bind a file port, forwards it for USB and hands out a FileTransferSession that
 * stays tracked until closed. Bound device ports, forwarded local ports and the connection mode
 * are fields shared by the bind, unbind and dispose paths, so USB forwards made here are removed
 * on dispose or finalization. IsMMSSession switches file sessions to a separate port pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Conversion;

namespace ZALRELIN.Device.Android.Protocols
{
    internal class SessionManager : IDisposable
    {
        private AndroidDevice device;
        private Session session;
        /// <summary>
        /// Created lazily by TransferCoord and disposed together with the manager.
        /// </summary>
        private TransferCoordinator sessionCoordinator;
        /// <summary>
        /// Local end of the command channel, 0 until a connect sets it; for USB, adb Forward
        /// receives it by ref and may assign it, and Dispose removes its forward only when it is
        /// non-zero.
        /// </summary>
        private int commandLocalPort;
        // about forwarding
        private int commandRemotePort;
        /// <summary>
        /// Local port last forwarded for the normal file channel; UnBindFilePort and Dispose remove
        /// its USB forward.
        /// </summary>
        private int fileLocalPort;
        public SessionManager(AndroidDevice device)
        {
            this.device = device;
            // Fixed device-side command port; file ports are derived from it, +1 for normal
            // sessions and +1000 for MMS.
            commandRemotePort = 7767;

            this.session = new Session();
            this.session.PacketLog += (AndroidLoger.PacketLog);
            this.session.BeginSession += new EventHandler(session_BeginSession);
            this.session.EndSession += new EventHandler(session_EndSession);
            this.session.DisConnected += new EventHandler(Session_DisConnected);
            this.session.ReplacePort += new ReplacePortHandler(session_ReplacePort);

            transSessions = new List<FileTransferSession>();
        }

        /// <summary>
        /// Finalizer path: Dispose(false) skips the managed session objects but still removes adb
        /// forwards, since those are held by the adb server outside this process.
        /// </summary>
        ~SessionManager()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // File sessions are disconnected before the command session they were bound
                // through is disposed.
                this.CloseTransferSessions();
                if (sessionCoordinator != null)
                {
                    this.sessionCoordinator.Dispose();
                }

                this.session.Dispose();
            }

            // Forward removal runs on both the disposing and the finalizer path; an exception
            // skips the remaining removals but is swallowed, with unexpected ones traced, so it
            // does not escape.
            if (connectMode == DeviceConnectionMode.USB)
            {
                try
                {
                    if (commandLocalPort != 0)
                    {
                        bool ok = AdbHelper.UnForward(this.device, this.commandLocalPort, usbDeviceSN);
                    }
                    if (fileLocalPort != 0)
                    {
                        AdbHelper.UnForward(this.device, this.fileLocalPort, usbDeviceSN);
                    }
                    if (mmsBindPort != 0)
                    {
                        bool ok = AdbHelper.UnForward(this.device, this.mmsfileLocalPort, usbDeviceSN);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (System.IO.IOException)
                {
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("UnForward error: " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Returns true at once when a connected session already exists; otherwise it records mode
        /// and serial, prepares the local port, starts the session and waits up to 20 s for it to
        /// begin. Any failure, including a failed adb forward, ends in DisConnect.
        /// </summary>
        private bool ConnectCommandChannel(string address, DeviceConnectionMode mode, string deviceSN)
        {
            bool ret = true;
            if (!Session.InSession || !session.IsConnected)
            {
                connectMode = mode;
                bool ok;
                if (connectMode == DeviceConnectionMode.USB)
                {
                    usbDeviceSN = deviceSN;
                    // commandLocalPort is passed by ref so Forward can set the local port it used;
                    // a failed forward skips starting the session.
                    ok = AdbHelper.Forward(this.device, ref commandLocalPort, commandRemotePort, usbDeviceSN);
                    ret = ok;
                }
                else
                // AOA, Wi-Fi
                {
                    // Without adb the device port is reached directly, so the local port defaults
                    // to the same 7767 unless one was already set.
                    if (commandLocalPort == 0)
                        commandLocalPort = 7767;
                    ok = true;
                }

                if (ok)
                {
                    // Init sets the endpoint that StartSession then connects to, so the order
                    // matters.
                    Session.Init(address, commandLocalPort);
                    Session.StartSession(connectMode, 0);

                    ret = session.WaitSessionStart(20000);
                }
            }
            if (!ret) // failed
                Session.DisConnect();

            return ret;
        }

        public void CancelConnect()
        {
            session.CancelConnect();
        }

        public bool ConnectWifiCommandChannel(string address)
        {

            return ConnectCommandChannel(address, DeviceConnectionMode.WiFi, null);
        }

        public bool ConnectUsbCommandChannel(string deviceSN)
        {
            // adb forward exposes the device port on the host loopback, so USB always connects to
            // 127.0.0.1.
            return ConnectCommandChannel("127.0.0.1", DeviceConnectionMode.USB, deviceSN);
        }

        /// <summary>
        /// Closes transfer sessions first, then kills a running session or just drops the
        /// connection when none is running.
        /// </summary>
        public void CloseCommandSession()
        {
            CloseTransferSessions();
            if (Session.InSession)
            {
                session.KillSession();
            }
            else
            {
                this.session.DisConnect();
            }
        }

        public void CloseTransferSessions()
        {
            // Iterates a snapshot so the loop is unaffected if the list changes while sessions
            // disconnect; the list is emptied afterwards either way.
            foreach (FileTransferSession ses in transSessions.ToArray())
            {
                ses.DisConnect();
            }
            transSessions.Clear();
        }

        /// <summary>
        /// Only stops tracking the session; it neither disconnects it nor releases port bindings.
        /// </summary>
        public void RemoveTransferSession(FileTransferSession ses)
        {
            bool result = transSessions.Remove(ses);
        }

        public Session Session
        {
            get { return session; }
        }

        public int CommandPort
        {
            get { return commandLocalPort; }
        }

        /// <summary>
        /// Each read creates, binds and registers a new session instead of returning a cached one.
        /// With both command ports at 7767, normal sessions request device and local port 7768 (+1)
        /// and MMS sessions 8767 (+1000).
        /// </summary>
        public FileTransferSession NewFileSession
        {
            get
            {
                FileTransferSession fileSession = new FileTransferSession();
                fileSession.PacketLog += (AndroidLoger.PacketLog);
                fileSession.ReplacePort += new ReplacePortHandler(session_ReplacePort);
                int remotePort;
                int localPort;
                if (IsMMSSession)
                {
                    remotePort = commandRemotePort + 1000;
                    localPort = commandLocalPort + 1000;
                    // ensure the bind available
                    MMSBindFilePort(session, localPort, remotePort);
                    // Init uses the ports stored by the bind call rather than the requested ones,
                    // because the device reply or the adb forward can change them.
                    fileSession.Init(session, mmsfileLocalPort, mmsBindPort);
                }
                else
                {
                    remotePort = commandRemotePort + 1;
                    localPort = commandLocalPort + 1;
                    // ensure the bind available
                    BindFilePort(session, localPort, remotePort);
                    fileSession.Init(session, fileLocalPort, bindPort);
                }

                // Tracked so CloseTransferSessions and Dispose can disconnect it.
                transSessions.Add(fileSession);

                return fileSession;
            }
        }

        private DeviceConnectionMode connectMode;
        private string usbDeviceSN;
        private int bindPort;
        private int requestedBindPort;
        private List<FileTransferSession> transSessions;

        #region MMS
        private int mmsBindPort;
        private int mmsfileLocalPort;
        /// <summary>
        /// Binds only when the requested device port differs from the current MMS binding.
        /// mmsBindPort is cleared first so OnBindFilePort can store the granted port; after a
        /// completed 30 s wait a missing port falls back to the request and, for USB, the local
        /// port is forwarded to it. Returns whether an MMS port is bound.
        /// </summary>
        public bool MMSBindFilePort(Session ownerSession, int newFileLocalPort, int newRemotePort)
        {
            if (this.mmsBindPort != newRemotePort)
            {
                // bind
                mmsBindPort = 0;
                IIQAsyncResult result = FileOperator.MMSBindFilePort(ownerSession, newRemotePort, device.SupportStreamMode, this.OnBindFilePort);
                if (result.WaitDone(30 * 1000))
                {
                    if (mmsBindPort == 0)
                        mmsBindPort = newRemotePort;
                    if (connectMode == DeviceConnectionMode.USB)
                    {
                        bool ok = AdbHelper.Forward(this.device, ref newFileLocalPort, mmsBindPort, usbDeviceSN);
                    }
                    mmsfileLocalPort = newFileLocalPort;
                }
            }
            return (mmsBindPort != 0);
        }
        #endregion

        /// <summary>
        /// Rebinds when nothing is bound or a different device port is asked for; the test uses
        /// requestedBindPort because the device may grant another port. Example: asking for 7768
        /// and getting 7800 stores bindPort 7800 and requestedBindPort 7768, so a later request for
        /// 7768 only refreshes the local forward. Returns whether a port is bound.
        /// </summary>
        public bool BindFilePort(Session ownerSession, int newFileLocalPort, int newRemotePort)
        {
            if (this.bindPort == 0 || this.requestedBindPort != newRemotePort)
            {
                if (bindPort != 0)
                {   // unbind
                    UnBindFilePort(ownerSession);
                }
                // bind
                bindPort = 0;
                // OnBindFilePort runs when the reply arrives and may overwrite bindPort with the
                // granted port; on a 30 s timeout nothing below runs.
                IIQAsyncResult result = FileOperator.BindFilePort(ownerSession, newRemotePort, device.SupportStreamMode, this.OnBindFilePort);

                if (result.WaitDone(30 * 1000))
                {
                    // A completed bind whose reply carried no port falls back to the requested
                    // port.
                    if (bindPort == 0)
                        bindPort = newRemotePort;
                    requestedBindPort = newRemotePort;
                    if (connectMode == DeviceConnectionMode.USB)
                    {
                        // The forward targets the granted bindPort; newFileLocalPort is by ref so
                        // Forward can set the local port actually used.
                        AdbHelper.Forward(this.device, ref newFileLocalPort, bindPort, usbDeviceSN);
                    }
                    fileLocalPort = newFileLocalPort;
                }
            }
            else
            {
                // Already bound to the requested port: only the USB forward and fileLocalPort are
                // refreshed.
                if (connectMode == DeviceConnectionMode.USB)
                {
                    bool ok = AdbHelper.Forward(this.device, ref newFileLocalPort, bindPort, usbDeviceSN);
                }
                fileLocalPort = newFileLocalPort;
            }

            return (bindPort != 0);
        }

        /// <summary>
        /// Shared by both bind paths; IsMMSSession at callback time decides which field receives
        /// the port. Error replies and a 0 port change nothing, so the caller's fallback applies.
        /// </summary>
        private void OnBindFilePort(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                var response = e.GetResponse<BindPortResponse>();
                int port = response.port;
                if (port != 0)
                {
                    if (IsMMSSession)
                    {
                        mmsBindPort = port;
                    }
                    else
                        bindPort = port;
                }
            }
        }

        /// <summary>
        /// Removes only the adb forward for the given local port, and only for non-MMS USB
        /// connections; the device binding is untouched and the result is always true.
        /// </summary>
        public bool UnBindlocalFilePort(int fileLocalBindPort)
        {
            bool result = true;
            if (!IsMMSSession)
            {
                if (connectMode == DeviceConnectionMode.USB)
                {
                    bool ok = AdbHelper.UnForward(this.device, fileLocalBindPort, usbDeviceSN);
                }
            }
            return result;
        }

        /// <summary>
        /// Tells the device to release the port only while the session is connected, waiting up to
        /// 20 s and cancelling on timeout, then drops the USB forward. bindPort is cleared in every
        /// case so the next BindFilePort rebinds; true means the unbind request was sent.
        /// </summary>
        public bool UnBindFilePort(Session ownerSession)
        {
            bool result = false;
            if (bindPort != 0)
            {
                if (ownerSession.IsConnected)
                {
                    //send unbind port to device;
                    IAsyncTask task = FileOperator.UnBindFilePort(ownerSession, bindPort, device.SupportStreamMode, null);
                    if (!task.WaitDone(20 * 1000))
                    {
                        task.Cancel();
                    }

                    if (connectMode == DeviceConnectionMode.USB)
                    {
                        bool ok = AdbHelper.UnForward(this.device, this.fileLocalPort, usbDeviceSN);
                    }
                    bindPort = 0;

                    result = true;
                }
            }
            bindPort = 0;
            return result;
        }

        /// <summary>
        /// Raised by command and file sessions with a new port; for USB that port is forwarded
        /// through adb, other modes need nothing.
        /// </summary>
        private void session_ReplacePort(object sender, int newPort)
        {
            if (connectMode == DeviceConnectionMode.USB)
            {
                bool ok = AdbHelper.Forward(this.device, newPort, usbDeviceSN);
            }
        }

        private void session_BeginSession(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("command channel connected!");
        }

        private void session_EndSession(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("command channel disconnected!");
        }

        /// <summary>
        /// Releases the file-port binding when the command session drops; if the session no longer
        /// reports connected, UnBindFilePort just clears bindPort.
        /// </summary>
        private void Session_DisConnected(object sender, EventArgs e)
        {
            bool ok = this.UnBindFilePort(this.session);
        }

        /// <summary>
        /// Created on first access and reused until Dispose.
        /// </summary>
        public TransferCoordinator TransferCoord
        {
            get
            {
                if (sessionCoordinator == null)
                {
                    sessionCoordinator = new TransferCoordinator(this.device);
                }
                return sessionCoordinator;
            }
        }
        public DeviceConnectionMode DeviceConnectMode
        {
            get
            {
                return connectMode;
            }
        }
        /// <summary>
        /// Selects the MMS port pair in NewFileSession and the field OnBindFilePort writes, so set
        /// it before reading NewFileSession.
        /// </summary>
        public bool IsMMSSession { get; set; }
    }
}
