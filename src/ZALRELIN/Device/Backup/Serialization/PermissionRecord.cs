/*
 * Plain key and value pair with no DataRecord base.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PermissionRecord
    {
        public string Key;
        public string Value;
    }
}
