/*
 * Numeric codes for callback notifications: device events use 0x1 to 0xC, the kVerifyApp entries
 * use 0x20 to 0x22, and 0xD to 0x1F carry no name. Casting an unlisted int still yields a value of
 * this type, just an unnamed one.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 通知类型
    /// </summary>
    public enum CallbackEvent_Type
    {
        // 设备事件
        kDeviceWillReboot = 0x00000001,
        kDeviceDoneReboot = 0x00000002,
        kDeivceWillDisconnected = 0x00000003,
        kDeivceReconnected = 0x00000004,
        kDeviceWillRequestAdbShellAuth = 0x00000005,
        kDeviceDoneRequestAdbShellAuth = 0x00000006,
        kDeivceWaitForUSBDebugAuth = 0x00000007,
        kDeviceIsOffline = 0x00000008,
        kDeviceWaitForConnected = 0x00000009,
        kRootMethodBegin = 0x0000000A,
        kRootMethodEnd = 0x0000000B,
        kDownloadProgress = 0x0000000C,
        // 提示事件
        kVerifyAppDisplay = 0x00000020,
        kVerifyAppDisappear = 0x00000021,
        kVerifyAppFailure = 0x00000022
    }
}
