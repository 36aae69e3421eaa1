/*
 * MPEG output formats; MPEG1 aliases 0, and each _HIGH value is its base plus 100 (VCD 1, VCD_HIGH
 * 101).
 */
namespace ZALRELIN.Device
{
    public enum EPMPEGFormat
    {
        Undefine = 0,
        MPEG1 = EPMPEGFormat.Undefine,
        VCD = 1,
        VCD_HIGH = 101,
        VCD_NSR = 2,
        MPEG2 = 3,
        SVCD = 4,
        SVCD_HIGH = 104,
        DVD_NAV = 8,
        ATSC480i = 10,
        ATSC480p = 11,
        ATSC720p = 12,
        ATSC1080i = 13,
        ATSC1080p = 14,
        FIRST = Undefine,
        LAST = ATSC1080i
    }
}
