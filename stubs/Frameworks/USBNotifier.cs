// Stand-in for the native USB notifier (IOKit's notifications of USB devices on the Mac): there is no USB bus
// to watch here, so devices are plugged and unplugged by typing "plug <serial> [<vendor id> <product id>
// [<name>]]" (ids in hex; by default a stand-in Android phone: 18D1:4EE7 with its ADB interface) and
// "unplug <serial>". Each sends usbDeviceDidConnect: / usbDeviceDidDisconnect: to the notifier with the
// device's USB properties, as IOKit gives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("USBNotifier")]
	class USBNotifier : NativeObject
	{
		static int nextLocation = 0x14100000;
		readonly Dictionary<string, NSDictionary> plugged = new Dictionary<string, NSDictionary> ();

		[Export ("startListen")]
		void StartListen ()
		{
			MainLoop.AddCommand ("plug", "<serial> [<vendor id> <product id> [<name>]]", a => {
				if (a.Length < 1 || plugged.ContainsKey (a [0])) {
					MainLoop.Print (a.Length < 1 ? "usage: plug <serial> [<vendor id> <product id> [<name>]]" : "usb: " + a [0] + " is plugged in already");
					return;
				}
				int vendor = a.Length > 2 ? int.Parse (a [1], NumberStyles.HexNumber) : 0x18D1;
				int product = a.Length > 2 ? int.Parse (a [2], NumberStyles.HexNumber) : 0x4EE7;
				string name = a.Length > 3 ? string.Join (" ", a, 3, a.Length - 3) : "Android";
				// An Android phone with USB debugging on shows its ADB interface (class ff, subclass 42, protocol 1).
				var adb = NSDictionary.FromObjectsAndKeys (new object [] { 0xFF, 0x42, 0x01, 1 },
					new object [] { "bInterfaceClass", "bInterfaceSubClass", "bInterfaceProtocol", "bInterfaceNumber" });
				var info = NSDictionary.FromObjectsAndKeys (
					new object [] { nextLocation, vendor, product, a [0], name, NSArray.FromNSObjects (adb) },
					new object [] { "locationID", "idVendor", "idProduct", "USB Serial Number", "USB Product Name", "DeviceInterface" });
				nextLocation += 0x100000;
				plugged [a [0]] = info;
				MainLoop.Print ("usb: " + name + " (" + vendor.ToString ("x4") + ":" + product.ToString ("x4") + ", " + a [0] + ") plugged in");
				Runtime.Send (Handle, Selector.GetHandle ("usbDeviceDidConnect:"), info.Handle);
			});
			MainLoop.AddCommand ("unplug", "<serial>", a => {
				NSDictionary info;
				if (a.Length < 1 || !plugged.TryGetValue (a [0], out info)) {
					MainLoop.Print ("usb: no device " + (a.Length < 1 ? "" : a [0]) + " is plugged in");
					return;
				}
				plugged.Remove (a [0]);
				MainLoop.Print ("usb: " + a [0] + " unplugged");
				Runtime.Send (Handle, Selector.GetHandle ("usbDeviceDidDisconnect:"), info.Handle);
			});
		}
	}
}
