/*
 * Search filters where all (3) is numerically file (1) plus dir (2).
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum FileSearchOption
    {
        all = 3,
        dir = 2,
        file = 1,
        none = 0
    }
}
