using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace ZALRELIN.USBDeviceNotifier
{
    /// <summary>
    /// The USB notifier: the native USBNotifier class watches the USB bus and sends
    /// usbDeviceDidConnect: / usbDeviceDidDisconnect: with the device's USB properties
    /// ("locationID", "idVendor", "idProduct", "USB Serial Number", "USB Product Name",
    /// "DeviceInterface"), which reach the callbacks set here.
    /// </summary>
    [Register("USBNotifier")]
    public class USBNotifier : NSObject
    {
        private Action<NSDictionary> connectCallback;
        private Action<NSDictionary> disconnectCallback;

        public void SetUSBNotifierConnectCallback(Action<NSDictionary> callback)
        {
            connectCallback = callback;
        }

        public void SetUSBNotifierDisConnectCallback(Action<NSDictionary> callback)
        {
            disconnectCallback = callback;
        }

        /// <summary>
        /// Starts the notifications; devices already plugged in are reported first.
        /// </summary>
        public void StartListen()
        {
            Runtime.Send(Handle, Selector.GetHandle("startListen"));
        }

        [Export("usbDeviceDidConnect:")]
        void DeviceDidConnect(NSDictionary usbDeviceInfo)
        {
            if (connectCallback != null)
                connectCallback(usbDeviceInfo);
        }

        [Export("usbDeviceDidDisconnect:")]
        void DeviceDidDisconnect(NSDictionary usbDeviceInfo)
        {
            if (disconnectCallback != null)
                disconnectCallback(usbDeviceInfo);
        }
    }
}
