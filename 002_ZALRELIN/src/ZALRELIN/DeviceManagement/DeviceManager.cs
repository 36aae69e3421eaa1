using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;

namespace ZALRELIN.DeviceManagement
{
    /// <summary>
    /// The phones plugged in. The USB notifier reports each USB device that arrives or leaves
    /// (OnDeviceArrival, by its USB location); a phone that a device part takes is listed in Devices
    /// and announced by DeviceInserted, and DeviceRemoved tells when it leaves.
    /// </summary>
    public static class DeviceManager
    {
        private static readonly List<IMobileDevice> devices = new List<IMobileDevice>();

        public static event Action<IMobileDevice> DeviceInserted;

        public static event Action<IMobileDevice> DeviceRemoved;

        /// <summary>
        /// A copy of the list of phones plugged in.
        /// </summary>
        public static List<IMobileDevice> Devices
        {
            get
            {
                lock (devices)
                {
                    return new List<IMobileDevice>(devices);
                }
            }
        }

        /// <summary>
        /// True once the program let go of every phone as it quits.
        /// </summary>
        public static bool IsClosedAlldevice { get; private set; }

        /// <summary>
        /// USB vendor ids of Android phone makers (Google, Samsung, HTC, Motorola, LG, Sony, Huawei,
        /// ZTE, Xiaomi, OnePlus, Lenovo).
        /// </summary>
        private static readonly int[] AndroidVendorIds = { 0x18D1, 0x04E8, 0x0BB4, 0x22B8, 0x1004, 0x0FCE, 0x12D1, 0x19D2, 0x2717, 0x2A70, 0x17EF };

        /// <summary>
        /// A USB device arrived (arrival) or left at devicePath. An Android phone (an Android
        /// maker's vendor id, or any device showing the adb interface) becomes an AndroidDevice;
        /// other arrivals are only logged. A leaving device is dropped from the list.
        /// </summary>
        public static void OnDeviceArrival(string devicePath, string driverKey, int vendorId, int productId, string serialNumber, bool arrival)
        {
            if (IsClosedAlldevice)
                return;
            if (arrival)
            {
                IMobileDevice android = CreateAndroidDevice(devicePath, vendorId, productId, serialNumber);
                if (android != null)
                    Add(android);
                else
                    Trace.WriteLine(string.Format("USB device {0:X4}:{1:X4} ({2}) at {3}: no device part takes it", vendorId, productId, serialNumber, devicePath));
                return;
            }
            foreach (IMobileDevice device in Devices)
            {
                IDeviceNodeInfo node = device.DeviceInfo == null ? null : device.DeviceInfo.DeviceNode;
                if (node != null && node.DevicePath == devicePath)
                {
                    Remove(device);
                }
            }
        }

        /// <summary>
        /// The USB notifier's properties of the device (DeviceHelper.allDeviceInfoDic) give its name
        /// and interfaces: the node carries the adb interface's class ids when the phone shows it
        /// (USB debugging on). Null when the device is no Android phone.
        /// </summary>
        private static IMobileDevice CreateAndroidDevice(string devicePath, int vendorId, int productId, string serialNumber)
        {
            Dictionary<string, object> usb;
            DeviceHelper.allDeviceInfoDic.TryGetValue(devicePath ?? string.Empty, out usb);
            object value = null;
            bool adb = usb != null && usb.TryGetValue("DeviceInterface", out value) && value is List<Dictionary<string, object>>
                && ((List<Dictionary<string, object>>)value).Exists(i => Convert.ToString(i["bInterfaceClass"]) == "255"
                    && Convert.ToString(i["bInterfaceSubClass"]) == "66" && Convert.ToString(i["bInterfaceProtocol"]) == "1");
            if (!adb && Array.IndexOf(AndroidVendorIds, vendorId) < 0)
                return null;
            string name = usb != null && usb.TryGetValue("USB Product Name", out value) ? Convert.ToString(value) : "Android";
            string maker = usb != null && usb.TryGetValue("USB Vendor Name", out value) ? Convert.ToString(value) : null;
            string id = string.Format("USB\\VID_{0:X4}&PID_{1:X4}\\{2}", vendorId, productId, serialNumber);
            DeviceNodeInfo node = new DeviceNodeInfo(id, serialNumber, name, devicePath, vendorId, productId, adb ? 0xFF : 0, adb ? 0x42 : 0, adb ? 1 : 0);
            return new AndroidDevice(new DeviceBaseInfo(node, name, maker, name, MobilePlatformID.Android, null, null, false));
        }

        /// <summary>
        /// Lists a phone a device part created and announces it.
        /// </summary>
        public static void Add(IMobileDevice device)
        {
            lock (devices)
            {
                if (devices.Contains(device))
                    return;
                devices.Add(device);
            }
            Action<IMobileDevice> handler = DeviceInserted;
            if (handler != null)
                handler(device);
        }

        private static void Remove(IMobileDevice device)
        {
            lock (devices)
            {
                if (!devices.Remove(device))
                    return;
            }
            Action<IMobileDevice> handler = DeviceRemoved;
            if (handler != null)
                handler(device);
            device.DisConnect();
            device.Dispose();
        }

        /// <summary>
        /// Disconnects every phone, as the program quits; later arrivals are ignored.
        /// </summary>
        public static void CloseAllDevices()
        {
            IsClosedAlldevice = true;
            foreach (IMobileDevice device in Devices)
            {
                device.DisConnect();
            }
        }
    }
}
