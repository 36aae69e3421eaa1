/*
 * How a device is linked or emulated, 0 to 11. Local and PC alias Backup (6), and Mobile and File
 * alias Restore (7).
 */
namespace ZALRELIN.Device
{
    public enum DeviceConnectionMode
    {
        Local = Backup,
        PC = Backup,
        Mobile = Restore,
        Sync = 10,
        None = 0,
        Normal = None,
        USB = 1,
        WiFi = 2,
        BlueTooth = 3,
        Infrared = 4,
        SerialPort = 5,
        Backup = 6,
        BackupToPC = Backup,
        Restore = 7,
        File = Restore,
        RestoreOnPC = Restore,
        Cable = USB,
        Emulated = 8,
        WifiitunesSynced = 11,
        UsbStorage = 9
    }
}
