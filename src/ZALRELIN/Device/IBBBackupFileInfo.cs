/*
 * Backup file details adding a BB10 flag, ids, decompression state and package size.
 */
namespace ZALRELIN.Device
{
    public interface IBBBackupFileInfo : IBackupFileInfo
    {
        bool IsBB10Packet { get; }
        string BlackBerryId { get; }
        string DevicePin { get; }
        bool Decompressed { get; }
        long PackageSize { get; }
    }
}
