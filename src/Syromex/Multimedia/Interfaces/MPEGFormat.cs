/*
 * Numbers the output formats; MPEG1 shares 0 with Undefine, and each _HIGH member is its base
 * value plus 100 (VCD 1 to 101, SVCD 4 to 104).
 */
namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Same values as ZALRELIN.Device.EPMPEGFormat.
	/// </summary>
	public enum MPEGFormat
	{
		Undefine	= 0,
		MPEG1		= Undefine,
		VCD			= 1,
		VCD_HIGH	= 101,
		VCD_NSR		= 2,
		MPEG2		= 3,
		SVCD		= 4,
		SVCD_HIGH	= 104,
		DVD_NAV		= 8,
		ATSC480i	= 10,
		ATSC480p	= 11,
		ATSC720p	= 12,
		ATSC1080i	= 13,
		ATSC1080p	= 14,
	}
}
