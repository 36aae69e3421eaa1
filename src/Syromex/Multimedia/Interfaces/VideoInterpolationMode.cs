namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Same values as ZALRELIN.Device.EPVideoInterpolationStyle.
	/// </summary>
	public enum VideoInterpolationMode
	{
		None			= 0,
		Odd				= 1,
		Even			= 2,
		OddInterpolate	= 3,
		EvenInterpolate	= 4,
		Auto			= 5,
	}
}
