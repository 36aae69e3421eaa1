using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The values are set once in the constructor, and Level is stored without a range check.
	/// </summary>
	public class BatteryNotifyEventArgs : EventArgs
	{
		public BatteryNotifyEventArgs(BatteryNotifyType type, BatteryStatus status, int level)
		{
			Type = type;
			Status = status;
			Level = level;
		}

		public BatteryNotifyType Type { get; private set; }

		public BatteryStatus Status { get; private set; }

		public int Level { get; private set; }
	}
}
