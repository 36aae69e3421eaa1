namespace ZALRELIN.Device
{
	/// <summary>
	/// What is known of a device before it connects: its USB node, names, platform and icons.
	/// </summary>
	public class DeviceBaseInfo
	{
		public DeviceBaseInfo(IDeviceNodeInfo deviceNode, string alias, string manufacturer, string model,
			MobilePlatformID osPlatform, string smallIcon, string largeIcon, bool isUnknown)
		{
			DeviceNode = deviceNode;
			Alias = alias;
			Manufacturer = manufacturer;
			Model = model;
			OSPlatform = osPlatform;
			SmallIcon = smallIcon;
			LargeIcon = largeIcon;
			IsUnknown = isUnknown;
		}

		public IDeviceNodeInfo DeviceNode { get; private set; }

		public string Alias { get; private set; }

		public string Manufacturer { get; private set; }

		public string Model { get; private set; }

		public MobilePlatformID OSPlatform { get; private set; }

		public string SmallIcon { get; private set; }

		public string LargeIcon { get; private set; }

		public bool IsUnknown { get; private set; }
	}
}
