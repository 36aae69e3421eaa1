/*
 * Node capability values 0x2000, 0x4000 and 0x40000, each a distinct single bit.
 */
namespace ZALRELIN.Device
{
    public enum DeviceNodeCapacility
    {
        None = 0,
        Disableable = 0x2000,
        Removable = 0x4000,
        WillBeRemoved = 0x40000,
    }
}
