/*
 * Contract for a device-connection view: its page and title, its device, events for device
 * changes, and switching to another device while skipping two given ones.
 */
using System;

using ZALRELIN.Device;

namespace MobileTrans
{
	internal interface IConnectControl
	{
        ConnectionPageType CurrentPage{ get; set;}
        String Title { get; set; }
		IMobileDevice Device { get; set; }
		event EventHandler DeviceChanged;
		event EventHandler DeviceLoaded;
		event EventHandler DeviceDisConnected;
		void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2);
		
	}
}
