namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Same values as ZALRELIN.Device.EPTVNorm.
	/// </summary>
	public enum TVNorm
	{
		Component	= 0,
		PAL			= 1,
		NTSC		= 2,
		SECAM		= 3,
		MAC			= 4,
		UnSpecified	= 5,
	}
}
