/*
 * Serialized application entry that extends MediaRecord with package, version, size figures, icon
 * bytes, permission pairs and data directory records.
 */
using System;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class AppRecord : MediaRecord
    {
        public int Id;
        public string PackageName;
        public string DisplayName;
        public byte[] IconData;
        public string Version;
        public int VersionCode;
        public long CacheSize;
        public long DataSize;
        public long Memory;
        public bool IsSystem;
        public PermissionRecord[] Permissions;
        public AppDataDirectoryRecord[] Appdatas;
    }
}
