/*
 * Names one app data directory together with its storage medium.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class AppDataDirectoryRecord : DataRecord
    {
        public StoreMedium StoreMedium;
        public string Directory;
    }
}
