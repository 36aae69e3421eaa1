namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// What an iPhone's device information adds: its class ("iPhone", "iPad"...) and whether
    /// iTunes encrypts its backups (0: no, else yes; cached once asked).
    /// </summary>
    public interface IIOSDeviceInfo : IDeviceInfo
    {
        string DeviceClassName { get; }
        int EncryiTunesBackupFlag { get; set; }
    }
}
