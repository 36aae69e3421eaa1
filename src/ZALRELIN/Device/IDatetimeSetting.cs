using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IDatetimeSetting.
	/// </summary>
	public interface IDatetimeSetting: IMobileReadSync
	{
		/// <summary>
		/// Changes made here reach the device only when the setting is saved.
		/// </summary>
		string Format { get; set;}

		DateTime Time { get; set;}

		bool UseNetworkTime { get; set;}
	}
}
