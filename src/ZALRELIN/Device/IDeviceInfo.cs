/*
 * Declares the device's identity, hardware, network, OS and battery details, loaded through
 * IMobileReadSync, with Loaded, Changed and BatteryNotification events. CustomName and
 * DriverInstallState are the only settable members. LoadBaseInfo accepts a DeviceBaseInfo, and the
 * device node members link the device to an IDeviceNodeInfo tree.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace ZALRELIN.Device
{
	public interface IDeviceInfo: IMobileReadSync
	{
		
		string Id { get; }

		string PSN { get; }

		string DisplayName { get; }

		string CustomName { get; set;}
		
		string Alias { get; }

		string Manufacturer { get; }

		string Brand { get; }

		string  Model { get; }

		string Carrier { get; }

		string  PhoneNumber { get; }

		string SerialNumber { get; }

		string WiFiAddress { get;  }
		
		string IMEI { get; }
		
		string IMSI { get; }

		MobilePlatformID OSPlatform { get; }

		string OSVersion { get; }
		
		Version OSVersionCode { get; }

		string FirmwareVersion { get; }

		string SmallIcon { get; }

		string LargeIcon { get; }

		Size ScreenSize { get;}

		string Language { get; }

		string Country { get; }

		string Bootloader { get; }

		string Baseband { get; }

		string BatteryLevel { get; }

		[XmlIgnore]
		BatteryStatus BatteryStatus { get; }

		bool HasRoot { get; }

		[XmlIgnore]
		bool IsUnknown { get; }

		[XmlIgnore]
		DeviceDriverInstallState DriverInstallState { get; set;}

		void LoadBaseInfo(DeviceBaseInfo baseInfo);

		/// <summary>
		/// Returns a bool plus four out values: class guid, class id, subclass id and protocol id.
		/// These four match the parameters of the fullest IDeviceNodeInfo.IsCompatible overload.
		/// </summary>
		bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId);

		[XmlIgnore]
		IDeviceNodeInfo DeviceNode { get; }

		[XmlIgnore]
		IDeviceInfoDictionary DeviceInfoDict { get; }

		IDeviceNodeInfo FindExpectInterface();

		[XmlIgnore]
		DeviceNodeStatus ExpectInterfaceStatus { get;}

		event SyncCompletedHandler Loaded;

		event EventHandler Changed;

		event BatteryNotifyEventHandler BatteryNotification;
	}
}
