using System.Collections.Generic;

namespace ZALRELIN.Common
{
    /// <summary>
    /// What the USB notifier told of each plugged-in device, and the answers drawn from it.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// The notifier's properties ("USB Serial Number", "idVendor", ...) of each device, by its
        /// USB location, which is the device path of its nodes.
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> allDeviceInfoDic = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// The USB serial number of the device at devicePath; null when it is not known.
        /// </summary>
        public static string GetDeviceSerialNumber(string devicePath)
        {
            Dictionary<string, object> info;
            object serial;
            if (devicePath != null && allDeviceInfoDic.TryGetValue(devicePath, out info) && info.TryGetValue("USB Serial Number", out serial) && serial != null)
            {
                return serial.ToString();
            }
            return null;
        }

        /// <summary>
        /// No other driver holds a phone's interfaces on this system.
        /// </summary>
        public static bool IsInterfaceLocked(string devicePath)
        {
            return false;
        }

        /// <summary>
        /// No driver installs run on this system, so none is pending.
        /// </summary>
        public static bool IsPendingInstallEvents(int timeoutSeconds)
        {
            return false;
        }
    }
}
