/**
 * 
 * 关于ADB的异常
 * 
 */

using System;

namespace ZALRELIN.Device.Android
{
    #region ADB exception
    /// <summary>
    /// Base type for every adb error in this namespace. Its constructor is internal, so only code
    /// in this assembly can create these, and it passes the message text straight to Exception.
    /// </summary>
    public class ADBException : Exception
    {
        internal ADBException (string err): base(err){}
    }

    /// <summary>
    /// Unlike the other subtypes, this one has a public parameterless constructor. AppUninstallTask
    /// catches exactly this type and ends the task as failed.
    /// </summary>
    public class AdbDeviceOfflineException : ADBException
    {
        public AdbDeviceOfflineException() : base("adb device offline") { }
    }

    class AdbNotExistException : ADBException
    {
        internal AdbNotExistException(): base("error:adb.exe can not be found"){}
    }

    class ADBProblemException : ADBException
    {
        /// <summary>
        /// The message says adb wrote more than 100 lines.
        /// </summary>
        internal ADBProblemException() : base("error:adb.exe wrote more than 100 lines") { }
    }

    public class ADBTimeOutException : ADBException
    {
        internal ADBTimeOutException() : base("error:adb.exe time out") { }
    }

    class BadADBCommandException:ADBException
    {
        /// <summary>
        /// The message ends with the command text, so the rejected command appears in logs and
        /// error displays.
        /// </summary>
        internal BadADBCommandException(string cmd) : base("error:the command can not be executed:" + cmd) { }
    }

    class DeviceOffLineException :ADBException
    {
        internal DeviceOffLineException() : base("error:the device is offline") { }
    }

    public class DeviceNotFoundException : ADBException
    {
        internal DeviceNotFoundException() : base("error: device not found") { }
    }
    public class ADBServerNoAckException : ADBException
    {
        internal ADBServerNoAckException() : base("error: ADB server didn't ACK") { }
    }
    public class DeviceNeedAuthException : ADBException
    {
        internal DeviceNeedAuthException() : base("error: device need auth") { }
    }
    public class ADBErrorClosedException : ADBException
    {
        internal ADBErrorClosedException() : base("error:closed") { }
    }
    class DaemonNotExistsException : ADBException
    {
        internal DaemonNotExistsException() : base("Daemon does not exist") { }
    }
    #endregion

    
}
