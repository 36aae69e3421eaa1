using System.ComponentModel;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The device is about to shut down or reboot; a handler may cancel.
	/// </summary>
	public class DeviceShutdowningEventArgs : CancelEventArgs
	{
		public DeviceShutdowningEventArgs(DeviceShutdownKind kind)
		{
			Kind = kind;
		}

		public DeviceShutdownKind Kind { get; private set; }
	}
}
