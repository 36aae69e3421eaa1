/*
 * Runs the adb command-line tool as a child process and interprets its text output for device,
 * port-forwarding and app operations. ExecuteAdbCmd checks that the configured adb executable
 * exists, adds "-s serial" when a device serial is given, and starts an AsyncExecuteProcessTask,
 * registering it with the cancel manager. Execute wraps that call: it turns known error text into
 * exceptions, sends retry-auth when a device is unauthorized, and reruns the command after killing
 * adb processes when the server fails to answer. The higher-level methods build a command, call
 * Execute and decide success by substring checks on the output, mostly after lowercasing it.
 * Forward serializes local port selection through a shared lock, and WaitForDevice reuses one
 * lazily created completion handler to adapt results for SyncCompletedHandler callers.
 */
#define TRACE

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
    public static class AdbHelper
    {
        /// <summary>
        /// Pairs a caller's SyncCompletedHandler with its user state so both can travel as the
        /// process task's user state and be unpacked again in OnDeviceReady.
        /// </summary>
        private class DeviceReadyCallback
        {
            public SyncCompletedHandler callback;
            public object userState;

            public DeviceReadyCallback(SyncCompletedHandler callback,
                                       object userState)
            {
                this.callback = callback;
                this.userState = userState;
            }
        }

        private const string AdbForkServerCmdLine = "adb fork-server server";

        /// <summary>
        /// Created on the first WaitForDevice call that takes a SyncCompletedHandler, then reused
        /// for later calls. Creation is not synchronized, but any instance created here wraps the
        /// same OnDeviceReady.
        /// </summary>
        private static AsyncExecuteCompletedEventHandler m_onDeviceReadyHandler;

        /// <summary>
        /// Timeout in milliseconds (20 seconds). The overloads without a timeout argument use it,
        /// as does KillADBServer.
        /// </summary>
        private static int DefaultTimeout = 20000;

        /// <summary>
        /// Held by Forward(ref int ...) across its whole probe-and-bind loop, so concurrent callers
        /// searching for a free local port run one at a time.
        /// </summary>
        private static readonly object bindPortSyncObject = new object();

        /// <summary>
        /// Matches only word characters, dots and hyphens, including the empty string. Package
        /// names are checked against it before they are appended to "shell pm" commands, so
        /// "com.example.app" passes but "a b" or "x;y" makes the caller return early.
        /// </summary>
        private static readonly Regex SafeArgumentRegex = new Regex(@"^[\w.\-]*$");

        /// <summary>
        /// Uses the default timeout and does not wait for the result stage.
        /// </summary>
        public static string Execute(ICancelTaskMgr taskMgr,
                                     string cmd, string deviceSN)
        {
            return Execute(taskMgr, cmd, deviceSN, DefaultTimeout, false);
        }

        public static string Execute(ICancelTaskMgr taskMgr,
                                     string cmd, string deviceSN,
                                     bool waitResult)
        {
            return Execute(taskMgr, cmd, deviceSN, DefaultTimeout,
                           waitResult);
        }

        /// <summary>
        /// Returns null when ExecuteAdbCmd failed. Otherwise the lowercased output is tested in a
        /// fixed order. The auth markers come first because "device offline auth" also contains
        /// "device offline" and must be reported as an auth problem, not as an offline device.
        /// </summary>
        public static string Execute(ICancelTaskMgr taskMgr,
                                     string cmd, string deviceSN, int timeout,
                                     bool waitResult)
        {
            string str = ExecuteAdbCmd(taskMgr, cmd, deviceSN, timeout,
                                       waitResult);

            if (str == null)
            {
                return null;
            }

            string errStr = str.ToLower();
            if (errStr.Contains("device offline auth")
                || errStr.Contains("device unauthorized"))
            {
                // RetryAuth itself calls Execute with "retry-auth". Skipping that call for the
                // retry-auth command keeps the two methods from calling each other without end.
                // The auth exception is thrown either way, even after a retry.
                if (cmd != "retry-auth")
                {
                    RetryAuth(taskMgr, deviceSN);
                }
                throw new DeviceNeedAuthException();
            }

            if (errStr.Contains("device offline"))
            {
                throw new AdbDeviceOfflineException();
            }

            // When the server did not respond or was outdated, every adb process is killed and the
            // command runs again through Execute, so the new output gets the same checks. The
            // check below still reads errStr from the first output.
            if (errStr.Contains("adb server didn't ack")
                || errStr.Contains("adb server is out of date.  killing"))
            {
                KillAllAdbs();
                str = Execute(taskMgr, cmd, deviceSN, timeout, waitResult);
            }

            // When the output shows that adb started its daemon during this call and also mentions
            // an error, the command is run again. start-server is excluded because the daemon
            // message is its normal output.
            if (cmd != "start-server" && errStr.Contains("daemon started successfully"))
            {
                if (errStr.Contains("error"))
                {
                    str = Execute(taskMgr, cmd, deviceSN, timeout, waitResult);
                }
            }

            return str;
        }

        /// <summary>
        /// Runs a command synchronously and shares one time budget between WaitDone and WaitResult.
        /// For example, with msec 20000 and WaitDone taking 3000 ms, WaitResult gets 17000 ms; if
        /// WaitDone used up the whole budget, WaitResult gets 0. Values of zero or less are passed
        /// on unchanged. Any exception, including BadADBCommandException and AdbNotExistException
        /// from the overload below, is logged and turned into null.
        /// </summary>
        public static string ExecuteAdbCmd(ICancelTaskMgr taskMgr, string cmd,
                                           string deviceSN, int msec,
                                           bool waitResult)
        {
            try
            {
                AsyncExecuteProcessTask task = null;
                ExecuteAdbCmd(taskMgr, cmd, deviceSN, true, null, null,
                              out task);

                int dt = Environment.TickCount;

                task.WaitDone(msec);
                if (waitResult)
                {
                    if (msec > 0)
                    {
                        msec -= (Environment.TickCount - dt);
                        msec = Math.Max(0, msec);
                    }

                    task.WaitResult(msec);
                }

                string result = task.ResultStr;
                // The cancel manager stops pointing at the task before it is disposed, so a later
                // cancel request cannot reach a disposed task.
                if (taskMgr != null)
                {
                    taskMgr.WorkingTask = null;
                }

                task.Dispose();

                // The raw output is traced only when the AdbLog setting is on.
                Trace.WriteIf(ZalrelinConfig.AppConfig.Logger.AdbLog, result);

                return result;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ExecuteAdbCmd ", ex);
            }
            return null;
        }

        /// <summary>
        /// Validates the command, builds the argument string and starts the task in synchronous or
        /// asynchronous mode. An exception from Start is only traced, so the caller still receives
        /// the task through the out parameter. Asynchronous callers such as WaitForDevice ignore
        /// the returned string and use that task.
        /// </summary>
        public static string ExecuteAdbCmd(ICancelTaskMgr taskMgr, string cmd,
                                           string deviceSN, bool synchronous,
                                           AsyncExecuteCompletedEventHandler completed,
                                           object userState,
                                           out AsyncExecuteProcessTask task)
        {
            if (string.IsNullOrEmpty(cmd))
            {
                throw new BadADBCommandException(cmd);
            }
            
            if (!IsADBexist())
            {
                throw new AdbNotExistException();
            }
            
            // The serial must come before the subcommand. For example, "shell pm clear x" with
            // serial "ABC123" becomes "-s ABC123 shell pm clear x". An empty or null serial leaves
            // the command untargeted.
            if (!string.IsNullOrEmpty(deviceSN))
            {
                cmd = "-s " + deviceSN + " " + cmd;
            }

            if (ZalrelinConfig.AppConfig.Logger.AdbLog)
            {
                Trace.WriteLine("adb " + cmd);
            }

            task = new AsyncExecuteProcessTask(completed, userState);
            if (taskMgr != null)
            {
                // The task is registered before it starts, so a cancel request that arrives while
                // the process runs can reach it.
                taskMgr.WorkingTask = task;
            }

            try
            {
                task.Start(synchronous, new ProcessStartInfo(ZalrelinConfig.AppConfig.Drivers.ADBPath, cmd));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }

            return task.ResultStr;
        }

        /// <summary>
        /// Normalizes the "devices" listing into lines. The first regex removes "\n" + whitespace +
        /// "\r" runs, which collapses blank lines. The second removes the trailing whitespace that
        /// ends in "\r\n". For example, "List of devices attached\r\nABC\tdevice\r\n\r\n" becomes
        /// "List of devices attached\r\nABC\tdevice" and splits into ["List of devices attached\r",
        /// "ABC\tdevice"]. The leftover "\r" on each line is why the state regex allows an optional
        /// "\r".
        /// </summary>
        private static string[] Format(string str)
        {
            string partten = "\\n\\s*\\r";
            string str1 = new Regex(partten).Replace(str, string.Empty);

            partten = @"[\s]*\r\n$";
            var rr = new Regex(partten);
            var str2 = rr.Replace(str1, string.Empty);

            return str2.Split('\n');
        }

        /// <summary>
        /// A null value is accepted, so callers go on to build a command with nothing appended.
        /// </summary>
        private static bool IsSafeArgument(string value)
        {
            return value == null || SafeArgumentRegex.IsMatch(value);
        }

        /// <summary>
        /// Asks pm for the package path and pulls the APK to destPath. Nothing is returned, and the
        /// outputs of both commands are ignored.
        /// </summary>
        public static void ExportPacket(string packetName, string destPath, string deviceSN)
        {
            if (!IsSafeArgument(packetName))
            {
                return;
            }

            string cmd = string.Format("shell pm path {0}", packetName);
            string result = Execute(null, cmd, deviceSN, true);

            // The output must split on ':' into exactly two parts. An empty or null result gives
            // [""], and output listing several paths has more parts; in both cases nothing is
            // pulled. For example, "package:/data/app/x/base.apk\r\n" yields "pull
            // /data/app/x/base.apk \"<destPath>\"", with only the destination quoted.
            string[] infos = (result ?? string.Empty).Split(':');
            if (infos.Length == 2)
            {
                string apkpath = infos[1].TrimEnd(new[] { '\r', '\n' });
                cmd = string.Format("pull {0} \"{1}\"", apkpath, destPath);
                Execute(null, cmd, deviceSN, true);
            }
        }

        public static string[] GetAdbDevices()
        {
            return GetAdbUsbDevices(null);
        }

        /// <summary>
        /// Returns the serials from "adb devices" whose state is offline, device, auth or
        /// unauthorized. Lines with any other state are dropped. An empty or failed listing returns
        /// an empty array at once, without a retry.
        /// </summary>
        public static string[] GetAdbUsbDevices(ICancelTaskMgr cancelMgr)
        {
            bool isFirsttime = true;

            Dictionary<string, string> devices = new Dictionary<string, string>();

            bool retry = true;
            while (retry)
            {
                retry = false;

                string str = Execute(cancelMgr, "devices", null, 20000, true);
                if (string.IsNullOrEmpty(str))
                {
                    return new string[] { };
                }

                string[] ret = Format(str);

                // The offline alternative needs a tab before the state word, while the other
                // alternatives accept zero or more tabs. Each state word must end the line,
                // optionally followed by the "\r" that Format leaves behind.
                string partten = @"(\toffline[\r]?$)|(\t*device[\r]?$)|(\t*auth[\r]?$)|(\t*unauthorized[\r]?$)";
                var rr = new Regex(partten);

                // Starts at 1 to skip the header line.
                for (int i = 1; i < ret.Length; i++)
                {
                    if (rr.IsMatch(ret[i]))
                    {
                        // Removing the matched suffix, tab included, leaves the serial. For
                        // example, "ABC\tdevice" becomes "ABC".
                        string SN = rr.Replace(ret[i], string.Empty);
                        if (!devices.ContainsKey(SN))
                        {
                            devices.Add(SN, null);
                        }
                        else if (isFirsttime)
                        {
                            isFirsttime = false;

                            devices.Clear();

                            KillAllAdbs();

                            retry = true;
                            break;
                        }
                    }
                }
            }

            var devs = new string[devices.Count];
            devices.Keys.CopyTo(devs, 0);

            return devs;
        }

        /// <summary>
        /// Returns the lowercased state of the device whose serial matches without regard to case,
        /// for example "ABC\tDevice" gives "device". It returns an empty string when the device is
        /// not listed or the command fails. Only lines that split into exactly two tab-separated
        /// parts are considered, so the header line is skipped.
        /// </summary>
        public static string GetDeviceState(ICancelTaskMgr taskMgr, string deviceSn)
        {
            string text = Execute(taskMgr, "devices", null);

            if (!string.IsNullOrEmpty(text))
            {
                string[] textlines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var textline in textlines)
                {
                    string[] entry = textline.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (entry.Length == 2)
                    {
                        string serial = entry[0];
                        string deviceState = entry[1];;

                        if (string.Equals(serial, deviceSn, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return deviceState.ToLower();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs adb directly instead of going through Execute. That skips the adb existence check,
        /// error classification, cancel registration and logging. The device counts as present in
        /// any listed state, including offline or unauthorized.
        /// </summary>
        public static bool IsDeviceExists(string deviceSn)
        {
            var adbtask = new AsyncExecuteProcessTask(null, null, null);
            adbtask.Start(true, new ProcessStartInfo(ADBPath, "devices"));

            string text = adbtask.ResultStr;
            if (!string.IsNullOrEmpty(text))
            {
                string[] textlines = text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var textline in textlines)
                {
                    string[] entry = textline.Split(new[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);
                    if (entry.Length == 2)
                    {
                        string serial = entry[0];
                        string status = entry[1];

                        if (string.Equals(serial, deviceSn, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Scans ports from minPort up to maxPort, excluding maxPort itself, and starts one netstat
        /// process per probe. It throws ArgumentOutOfRangeException with the parameter name "Port"
        /// when every port in the range is taken.
        /// </summary>
        private static int GetFirstAvailablePort(int minPort, int maxPort)
        {
            for (int i = minPort; i < maxPort; i++)
            {
                if (PortIsAvailable(i))
                {
                    return i;
                }
            }

            throw new ArgumentOutOfRangeException("Port");
        }

        /// <summary>
        /// Collects the local ports of active TCP listeners, UDP listeners and TCP connections into
        /// an ArrayList of boxed ints. A port in use by several of these appears more than once.
        /// </summary>
        static IList PortIsUsed()
        {
            IPGlobalProperties iproperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] tcpListenersList = iproperties.GetActiveTcpListeners();
            IPEndPoint[] udpListenersList = iproperties.GetActiveUdpListeners();
            TcpConnectionInformation[] tcpConnectionInfoList = iproperties.GetActiveTcpConnections();

            IList portList = new ArrayList();
            foreach (IPEndPoint ep in tcpListenersList)
            {
                portList.Add(ep.Port);
            }

            foreach (IPEndPoint ep in udpListenersList)
            {
                portList.Add(ep.Port);
            }

            foreach (TcpConnectionInformation conInfo in tcpConnectionInfoList)
            {
                portList.Add(conInfo.LocalEndPoint.Port);
            }

            return portList;
        }

        /// <summary>
        /// Runs "netstat -anp tcp" and treats a port as taken when the text contains a dot, the
        /// port number and then a space. For example, 7767 is taken if ".7767 " appears, but
        /// ".17767 " does not match.
        /// </summary>
        private static bool PortIsAvailable(int port)
        {
            bool isAvailable = true;

            var adbtask = new AsyncExecuteProcessTask(
                        null, null, null);
            adbtask.Start(true, new ProcessStartInfo("netstat", "-anp tcp"));

            if (adbtask.ResultStr.Contains("." + port.ToString() + " "))
            {
                isAvailable = false;
            }

            return isAvailable;
        }

        /// <summary>
        /// Binds a local port under the shared lock and returns the chosen port through localPort.
        /// A value of 0 means "choose one": 7767 is tried first without a netstat probe, and if
        /// that fails the scan starts at 7767. A non-zero value starts the scan at that port. Each
        /// failed bind moves one port past the last probe, so the loop ends only with a successful
        /// forward, which returns true, or with an exception. For example, if 7767 fails and
        /// netstat shows ".7767 ", the scan tries 7768; if that succeeds, localPort becomes 7768.
        /// </summary>
        public static bool Forward(ICancelTaskMgr taskMgr, ref int localPort,
                                   int remotePort, string deviceSN)
        {
            bool ret = false;

            lock (bindPortSyncObject)
            {
                if (localPort == 0)
                {
                    localPort = 7767;

                    if (Forward(taskMgr, localPort, remotePort, deviceSN))
                    {
                        return true;
                    }
                }

                int startPort = localPort;
                do
                {
                    startPort = GetFirstAvailablePort(startPort, 65535);
                    ret = Forward(taskMgr, startPort, remotePort, deviceSN);
                    if (ret)
                    {
                        localPort = startPort;
                    }
                    else
                    {
                        startPort++;
                    }
                }
                while (!ret);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same port number on both sides and does not probe for a free local port.
        /// </summary>
        public static bool Forward(ICancelTaskMgr taskMgr,
                                   int remotePort, string deviceSN)
        {
            return Forward(taskMgr, remotePort, remotePort, deviceSN);
        }

        /// <summary>
        /// Builds, for example, "forward tcp:7767 tcp:12580" for ports 7767 and 12580, which
        /// ExecuteAdbCmd then targets with "-s serial". Any non-null output without "error:" counts
        /// as success, including empty output.
        /// </summary>
        public static bool Forward(ICancelTaskMgr taskMgr, int localPort,
                                   int remotePort, string deviceSN)
        {
            string cmd = "forward tcp:" + localPort + " tcp:" + remotePort;
            string ret = Execute(taskMgr, cmd, deviceSN);

            Trace.WriteLine("ADB Forward : " + remotePort + " " + ret);

            if (ret != null)
            {
                string err = ret.ToLower();
                if (err.Contains("device offline"))
                {
                    throw new AdbDeviceOfflineException();
                }
            }

            if (ret == null || ret.ToLower().Contains("error:"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the forward with "forward --remove tcp:&lt;localPort&gt;", using the same
        /// success rule as Forward.
        /// </summary>
        public static bool UnForward(ICancelTaskMgr taskMgr, int localPort,
                                     string deviceSN)
        {
            string cmd = string.Format("forward --remove tcp:{0}", localPort);
            string ret = Execute(taskMgr, cmd, deviceSN);

            Trace.WriteLine("ADB UnForward : " + localPort + " " + ret);

            if (ret != null)
            {
                string err = ret.ToLower();
                if (err.Contains("device offline"))
                {
                    throw new AdbDeviceOfflineException();
                }
            }

            if (ret == null || ret.ToLower().Contains("error:"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls ExecuteAdbCmd directly with an empty serial, so no "-s" is added. Failures come
        /// back as null and are ignored.
        /// </summary>
        public static void KillADBServer()
        {
            ExecuteAdbCmd(null, "kill-server", string.Empty, DefaultTimeout,
                          false);
        }

        /// <summary>
        /// Kills the processes directly instead of asking the adb server to exit.
        /// </summary>
        public static void KillAllAdbs()
        {
            KillADBProcess();
        }

        /// <summary>
        /// Kills every running process that has either of two fixed names. StartUp calls it just
        /// before reporting that the device was not found.
        /// </summary>
        private static void KillWDJHelper()
        {
            Process[] Processes = Process.GetProcessesByName("wandoujia2");
            foreach (var process in Processes)
            {
                KillProcess(process, null);
            }

            Processes = Process.GetProcessesByName("wandoujia_helper");
            foreach (var process in Processes)
            {
                KillProcess(process, null);
            }
        }

        /// <summary>
        /// The process is killed and disposed only if it has not already exited. Any exception,
        /// such as a denied access or a process that exits between the check and the kill, is
        /// traced instead of thrown, so the callers' loops continue.
        /// </summary>
        private static void KillProcess(Process process, string processName)
        {
            processName = string.Empty;

            try
            {
                if (!process.HasExited)
                {
                    if (string.IsNullOrEmpty(processName))
                    {
                        processName = process.ProcessName;
                    }

                    process.Kill();
                    process.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(
                    "Kill adb process " + string.Format("{0} Error:", processName) + ex.Message);
            }
        }
        
        /// <summary>
        /// 杀死所有的adb进程
        /// </summary>
        private static void KillADBProcess()
        {
            // Goes through every process and kills each one whose name contains "adb". The match
            // is a case-sensitive substring test, so any name containing that text is killed.
            Process[] Processes = Process.GetProcesses();
            foreach (var process in Processes)
            {
                string processName = string.Empty;

                try
                {
                    processName = process.ProcessName;
                    if (10 < process.Id && IsAdbProcess(process))

                    {
                        if (!process.HasExited)
                        {
                            KillProcess(process, processName);
                        }
                    }
                    
                    Console.Write(processName);
                    if (processName.Contains("adb"))
                    {
                        KillProcess(process, processName);
                    }
                }
                catch (Win32Exception ex)
                {
                    // Native error 5 is the Win32 access-denied code. Processes that cannot be
                    // inspected are skipped without logging.
                    if (ex.NativeErrorCode != 5)
                    {
                        Trace.WriteLine(
                            "Access process " + string.Format("{0} Error:", processName) + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(
                        "Access process " + string.Format("{0} Error:", processName) + ex.Message);
                }
            }
        }

        private static bool IsAdbProcess(Process process)
        {
            return false;
        }

        /// <summary>
        /// 检查当前的 ADB 是否存在, 如果没有返回false
        /// </summary>
        /// <returns></returns>
        private static bool IsADBexist()
        {
            // Checked on every ExecuteAdbCmd call, so a path that is missing from disk or from the
            // config makes each command throw AdbNotExistException.
            return File.Exists(ADBPath);
        }

        /// <summary>
        /// Returns true no matter what either command prints.
        /// </summary>
        public static bool RestartADB(ICancelTaskMgr taskmgr)
        {
            Execute(taskmgr, "kill-server", null);
            Execute(taskmgr, "start-server", null);
            return true;
        }

        /// <summary>
        /// 启动adb服务
        /// </summary>
        public static void StartADB(ICancelTaskMgr taskmgr)
        {
            Execute(taskmgr, "start-server", null);
        }

        /// <summary>
        /// Starts the server synchronously with the default timeout, then starts "wait-for-device"
        /// asynchronously with the caller's handler. It returns the task so the caller can wait on
        /// it or cancel it. Exceptions from ExecuteAdbCmd, such as a missing adb, propagate to the
        /// caller.
        /// </summary>
        public static IAsyncTask WaitForDevice(
            ICancelTaskMgr taskmgr, string deviceSN,
            AsyncExecuteCompletedEventHandler completed,
            object userState)
        {
            StartADB(taskmgr);

            AsyncExecuteProcessTask task = null;
            ExecuteAdbCmd(taskmgr, "wait-for-device", deviceSN, false,
                          completed, userState, out task);

            return task;
        }

        /// <summary>
        /// Wraps the caller's handler and state in a DeviceReadyCallback that travels as the task's
        /// user state. Any failure while starting yields a DummyAsyncTask created with false and
        /// the caller's handler.
        /// </summary>
        public static IAsyncTask WaitForDevice(
            ICancelTaskMgr taskmgr, string deviceSN,
            SyncCompletedHandler completed,
            object userState)
        {
            var cb = new DeviceReadyCallback(completed, userState);
            try
            {
                if (m_onDeviceReadyHandler == null)
                {
                    m_onDeviceReadyHandler = new AsyncExecuteCompletedEventHandler(OnDeviceReady);
                }

                return WaitForDevice(taskmgr, deviceSN, m_onDeviceReadyHandler, cb);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("WaitForDevice Error:" + ex.Message);
                return new DummyAsyncTask(false, completed, userState);
            }
        }

        /// <summary>
        /// Maps the process result to a SyncResult. Cancellation takes priority; otherwise any
        /// non-empty output counts as Ok, and empty or null output counts as Error. The original
        /// sender and the caller's own user state are passed through. With a null callback, nothing
        /// is reported.
        /// </summary>
        private static void OnDeviceReady(object sender,
                                          AsyncExecuteCompletedEventArgs e)
        {
            var state = (DeviceReadyCallback)e.UserState;
            if (state.callback != null)
            {
                var syncResult = SyncResult.Error;
                if (e.Cancelled)
                {
                    syncResult = SyncResult.Cancelled;
                }
                else if (!string.IsNullOrEmpty(e.Result))
                {
                    syncResult = SyncResult.Ok;
                }

                state.callback(sender,
                               new SyncCompletedEventArgs(state.userState,
                                                          syncResult, 0,
                                                          string.Empty));
            }
        }

        public static string GetState(ICancelTaskMgr taskmgr, string deviceSN)
        {
            // An empty string when the command could not be run (Execute returned null).
            return (Execute(taskmgr, "get-state", deviceSN, true) ?? string.Empty).ToLower();
        }

        /// <summary>
        /// 启动应用
        /// </summary>
        public static StartUpResult StartUp(ICancelTaskMgr taskmgr,
                                            string intent, string deviceSN)
        {
            string cmd = "shell am start -n " + intent;
            bool redo = true;

            while (true)
            {
                // A null result from Execute becomes "", so the empty-output retry below also
                // covers a run that could not start.
                string ret = (Execute(taskmgr, cmd, deviceSN, true) ?? string.Empty).ToLower();
                if (!string.IsNullOrEmpty(ret) && !ret.Contains("error"))
                {
                    return StartUpResult.Ok;
                }

                if (ret.Contains("device unauthorized"))
                {
                    throw new DeviceNeedAuthException();
                }

                if (ret.Contains("device offline auth"))
                {
                    throw new DeviceNeedAuthException();
                }

                if (ret.Contains("device not found"))
                {
                    KillWDJHelper();
                    throw new DeviceNotFoundException();
                }

                if (ret.Contains("does not exist"))
                {
                    throw new DaemonNotExistsException();
                }

                if (!redo)
                {
                    break;
                }

                if (ret == string.Empty || ret.Contains("adb server didn't ack"))
                {
                    KillAllAdbs();
                    redo = false;
                    continue;
                }

                break;
            }

            return StartUpResult.Error;
        }

        /// <summary>
        /// Returns true only when the output contains "success". Because the command is
        /// "retry-auth", Execute does not call RetryAuth again, but it still throws
        /// DeviceNeedAuthException on unauthorized output.
        /// </summary>
        public static bool RetryAuth(ICancelTaskMgr taskmgr, string deviceSN)
        {
            string ret = (Execute(taskmgr, "retry-auth", deviceSN, true) ?? string.Empty)
                .ToLower();
            return ret.Contains("success");
        }

        /// <summary>
        /// Clears a package's data with "shell pm clear". On return, str holds the lowercased
        /// output, or null when the command failed. Exceptions from Execute, including the auth and
        /// offline exceptions it throws, are caught and reported as false. The checks below throw
        /// only for text that was actually returned.
        /// </summary>
        public static bool ClearAppData(ICancelTaskMgr taskmgr,
                                        string pkg, string deviceSN, out string str)
        {
            str = null;
            if (!IsSafeArgument(pkg))
            {
                return false;
            }

            try
            {
                string cmd = "shell pm clear ";
                cmd += pkg;

                str = Execute(taskmgr, cmd, deviceSN);
            }
            catch
            {
                return false;
            }

            if (str != null)
            {
                str = str.ToLower();

                if (str.Contains("device unauthorized"))
                {
                    throw new DeviceNeedAuthException();
                }

                if (str.Contains("device offline"))
                {
                    throw new AdbDeviceOfflineException();
                }

                if (str.Contains("device not found"))
                {
                    throw new DeviceNotFoundException();
                }

                if (str.Contains("success"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 卸载应用
        /// </summary>
        public static bool UnInstall(ICancelTaskMgr taskmgr, string pkg,
                                     string deviceSN, bool keepData, out string str)
        {
            str = null;
            if (!IsSafeArgument(pkg))
            {
                return false;
            }

            try
            {
                string cmd = "shell pm uninstall ";
                if (keepData)
                {
                    cmd += " -k ";
                }
                cmd += pkg;

                str = Execute(taskmgr, cmd, deviceSN);
            }
            catch
            {
                return false;
            }

            if (str != null)
            {
                str = str.ToLower();

                if (str.Contains("device unauthorized"))
                {
                    throw new DeviceNeedAuthException();
                }

                if (str.Contains("device offline"))
                {
                    throw new AdbDeviceOfflineException();
                }

                if (str.Contains("device not found"))
                {
                    throw new DeviceNotFoundException();
                }

                if (str.Contains("success"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses a 2-second timeout and reruns once when the output contains "not running". The
        /// value in str is lowercased and becomes "" when the run failed. Failure means empty
        /// output or output containing "error"; two specific markers then throw instead of
        /// returning false.
        /// </summary>
        public static bool GetDeviceManufacturer(ICancelTaskMgr taskmgr,
                                                 string deviceSN, out string str)
        {
            string cmd = "shell getprop ro.product.manufacturer ";
            str = (Execute(taskmgr, cmd, deviceSN, 2000, true) ?? string.Empty).ToLower();

            if (!string.IsNullOrEmpty(str) && str.Contains("not running"))
            {
                str = (Execute(taskmgr, cmd, deviceSN, 2000, true) ?? string.Empty).ToLower();
            }

            if (string.IsNullOrEmpty(str) || str.Contains("error"))
            {
                if (str.Contains("device not found"))
                {
                    throw new DeviceNotFoundException();
                }

                if (str.Contains("does not exist"))
                {
                    throw new DaemonNotExistsException();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same steps as GetDeviceManufacturer, except the first attempt gets 5000 ms
        /// and the rerun gets 2000 ms.
        /// </summary>
        public static bool GetDeviceModel(ICancelTaskMgr taskmgr,
                                          string deviceSN, out string str)
        {
            string cmd = "shell getprop ro.product.model ";
            str = (Execute(taskmgr, cmd, deviceSN, 5000, true) ?? string.Empty).ToLower();
            if (!string.IsNullOrEmpty(str) && str.Contains("not running"))
            {
                str = (Execute(taskmgr, cmd, deviceSN, 2000, true) ?? string.Empty).ToLower();
            }

            if (string.IsNullOrEmpty(str) || str.Contains("error"))
            {
                if (str.Contains("device not found"))
                {
                    throw new DeviceNotFoundException();
                }

                if (str.Contains("does not exist"))
                {
                    throw new DaemonNotExistsException();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the two methods above, str is neither lowercased nor replaced by "" and can stay
        /// null. The checks therefore compare without regard to case and guard against null.
        /// </summary>
        public static bool GetDeviceVersion(ICancelTaskMgr taskmgr,
                                            string deviceSN, out string str)
        {
            string cmd = "shell getprop ro.build.version.release ";
            str = Execute(taskmgr, cmd, deviceSN, 2000, true);
            if (!string.IsNullOrEmpty(str) && str.Contains("not running"))
            {
                str = Execute(taskmgr, cmd, deviceSN, 2000, true);
            }

            if (string.IsNullOrEmpty(str)
                || str.IndexOf("error", StringComparison.CurrentCultureIgnoreCase)
                != -1)
            {
                if (str != null && str.IndexOf("device not found",
                                StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    throw new DeviceNotFoundException();
                }

                if (str != null && str.IndexOf("does not exist",
                                StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    throw new DaemonNotExistsException();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Read from the config on every access, so a changed setting applies to the next existence
        /// check and to IsDeviceExists.
        /// </summary>
        public static string ADBPath
        {
            get
            {
                return ZalrelinConfig.AppConfig.Drivers.ADBPath;
            }
        }
    }
}
