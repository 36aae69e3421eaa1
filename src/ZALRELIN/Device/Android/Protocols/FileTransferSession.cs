using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// The file channel: a plain TCP connection to the port after the command port (the MMS port for
    /// MMS parts), on which AndroidFileStream exchanges its DataHeader requests and the file bytes.
    /// </summary>
    internal class FileTransferSession : SessionBase
    {
        private TcpClient tcpClient;

        /// <summary>
        /// Connects to the bound port on the command session's host.
        /// </summary>
        public bool Connect()
        {
            if (IsConnected)
            {
                return true;
            }
            TcpClient client = new TcpClient();
            try
            {
                // Init copied the command session's end point, so only its address is used here.
                if (ipEP != null)
                {
                    client.Connect(new IPEndPoint(ipEP.Address, port));
                }
                else if (!string.IsNullOrEmpty(hostname) && port != 0)
                {
                    client.Connect(hostname, port);
                }
            }
            catch (Exception ex)
            {
                OnError(new ErrorEventArgs(ex));
            }
            if (!client.Connected)
            {
                client.Close();
                return false;
            }
            tcpClient = client;
            inSession = true;
            OnPacketLog(string.Format("file channel connected on port {0}", port), PacketDirection.Info);
            OnBeginSession(EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Connects in at most max tries, interval milliseconds apart.
        /// </summary>
        public bool TryConnect(int max, int interval)
        {
            for (int i = 0; i < max; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(interval);
                }
                if (Connect())
                {
                    return true;
                }
            }
            return false;
        }

        public void DisConnect()
        {
            TcpClient client = tcpClient;
            tcpClient = null;
            if (client != null)
            {
                client.Close();
                inSession = false;
                OnEndSession(EventArgs.Empty);
                OnDisconnect(EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisConnect();
            }
            base.Dispose(disposing);
        }

        public bool IsConnected
        {
            get { return tcpClient != null && tcpClient.Connected; }
        }

        public TcpClient TcpClient
        {
            get { return tcpClient; }
        }

        public Stream Stream
        {
            get { return tcpClient == null ? null : tcpClient.GetStream(); }
        }
    }
}
