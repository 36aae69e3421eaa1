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
        private const int AdbClass = 0xFF, AdbSubClass = 0x42, AdbProtocol = 0x01;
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
        /// A USB device arrived (arrival) or left at devicePath (its USB location, under which
        /// DeviceHelper.allDeviceInfoDic holds what the notifier told of it). A device with an ADB
        /// interface is an Android phone: it is listed; other devices are only logged. A leaving
        /// device is dropped from the list.
        /// </summary>
        public static void OnDeviceArrival(string devicePath, string driverKey, int vendorId, int productId, string serialNumber, bool arrival)
        {
            if (IsClosedAlldevice)
                return;
            if (arrival)
            {
                Dictionary<string, object> info;
                DeviceHelper.allDeviceInfoDic.TryGetValue(devicePath, out info);
                UsbDeviceNode node = UsbDeviceNode.FromNotifier(devicePath, vendorId, productId, serialNumber, info);
                if (node.Children.Find(AdbClass, AdbSubClass, AdbProtocol) == null)
                {
                    Trace.WriteLine(string.Format("USB device {0:X4}:{1:X4} ({2}) at {3}: no device part takes it", vendorId, productId, serialNumber, devicePath));
                    return;
                }
                Add(new AndroidDevice(new DeviceBaseInfo(node, node.FriendlyName, null, null, MobilePlatformID.Android, null, null, false)));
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
