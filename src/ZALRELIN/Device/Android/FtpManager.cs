/*
 * Controls the device's FTP service through IQ packets on the session. A get query reads whether
 * the service is enabled, a set query with command and data ports starts it, and a stop query ends
 * it. When a start succeeds over USB, both ports are forwarded through AdbHelper with
 * DeviceInfo.PSN.
 */
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class FtpManager : IFtpManager
    {
        private AndroidDevice device;

        public FtpManager(AndroidDevice device)
        {
            this.device = device;
        }

        #region IFtpManager 成员

        public bool IsStarted
        {
            // The getter blocks on WaitDone(5000) before reading the flag that the handler sets.
            // If no successful response has been handled by then, it returns false. Any nonzero
            // enabled value counts as started.
            get 
            {
                bool enabled = false;
                var waitor = device.Session.SendIQPacket(
                    new IQPacket(IQPacketType.get, new IQQuery("ftp")),
                    new IQResponseEventHandler((s, e) =>
                    {
                        if (e.State == IQResponseType.response)
                        {
                            FTPResponse response = e.GetResponse<FTPResponse>();
                            enabled = response.ftp.enabled != 0;
                        }
                    }),
                    null);
                waitor.WaitDone(5000);

                return enabled;
            }
        }

        public ZALRELIN.Device.IAsyncTask Start(int cmdPort, int dataPort, ZALRELIN.Device.SyncCompletedHandler completed)
        {
            FTPQuery query = new FTPQuery(cmdPort, dataPort);
            // The query is passed as user state so that OnStartFtp can read back the ports it
            // requested.
            return
                device.Session.SendIQPacket(
                new IQPacket(IQPacketType.set, query),
                new IQResponseEventHandler(OnStartFtp),
                completed,
                query);
        }

        private void OnStartFtp(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                FTPQuery query = (FTPQuery)e.UserState;
                // Forwarding runs only for USB connections; any other connection mode skips it.
                // The two Forward results are not read.
                if (device.ConnectionMode == DeviceConnectionMode.USB)
                {
                    string PSN = device.DeviceInfo.PSN;
                    bool cmdSucceeded = AdbHelper.Forward(device, query.item.cmdport, PSN);
                    bool dataSucceeded = AdbHelper.Forward(device, query.item.dataport, PSN);
                }
            }
        }

        public ZALRELIN.Device.IAsyncTask Stop(ZALRELIN.Device.SyncCompletedHandler completed)
        {
            FTPStopQuery query = new FTPStopQuery();
            return device.Session.SendIQPacket(
                new IQPacket(IQPacketType.set, query),
                completed,
                null);
        }

        #endregion
    }
}
