/*
 * TV signal norms, 0 to 5, with UnSpecified last.
 */
namespace ZALRELIN.Device
{
    public enum EPTVNorm
    {
        Component = 0,
        PAL = 1,
        NTSC = 2,
        SECAM = 3,
        MAC = 4,
        UnSpecified = 5
    }
}
