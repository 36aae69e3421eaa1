/*
 * Callback notification codes: restart begin and end are 0x6 and 0x7, the others run from 0x18 to
 * 0x1C, and the codes in between carry no name.
 */
namespace ZALRELIN.Device
{
    /// <summary> 
    /// 通知类型
    /// </summary>    
    public enum Callback_Type
    {
        //通知类型：手机重启码
        /// <summary> 手机开始重启 </summary>
        Callback_RestartPhoneBegin = 0x00000006,
        /// <summary> 手机重启完成 </summary>
        Callback_RestartPhoneEnd = 0x00000007,
        Callback_AdbDisconnected = 0x00000018,
        Callback_AdbReconnected = 0x00000019,
        Callback_AutoOperationBegin = 0x0000001A,
        Callback_AutoOperationEnd = 0x0000001B,
        Callback_WaitForDeviceAuth = 0x0000001C
    }
}
