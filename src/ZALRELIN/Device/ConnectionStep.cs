/*
 * Names the stages of connecting to a device as numbered values, with many extra names that alias
 * earlier stages.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// Steps are numbered in the order a connection runs, ending at Finished.
    /// </summary>
    public enum ConnectionStep : int
    {
        None = 0,
        StopDaemon = 1,
        StartDaemon = 2,
        StartSession = 3,
        UpdateDaemon = 4,
        NeedAllowUnknownSource = 5,
        ConfirmUpdateDaemon = 6,
        Loading = 7,
        LoadingDeviceInfo = Loading,
        Loaded = 8,
        Ready = Finished,
        Finished = 9,
        AndroidSettingTip = NeedAllowUnknownSource,
        /// <summary>
        /// BeginOperateDaemon, ForwardPort and ConnectCommandChannel take 10 to 12, above Finished,
        /// so a test such as step &gt;= Finished is also true for them.
        /// </summary>
        BeginOperateDaemon = 10,
        WaitDaemonStarting = StartDaemon,
        InstallDaemon = UpdateDaemon,
        ForwardPort = 11,
        ConnectCommandChannel = 12,
        ConnectDaemonCommandChannel = StartSession,
        CheckStorageInfo = Loading,
        DeviceConnected = Finished
    }
}
