/*
 * Notify actions: unknown is the default 0, then add, remove and update as 1 to 3.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum MsgNotifyAction
    {
        unknown = 0,
        add = 1, 
        remove = 2, 
        update = 3
    }
}
