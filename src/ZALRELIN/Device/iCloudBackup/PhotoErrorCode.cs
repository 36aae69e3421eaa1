namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Represents photo error codes.
    /// </summary>
    public enum PhotoErrorCode
    {
        /// <summary>
        /// The photo database is damaged.
        /// </summary>
        PhotoDBDamaged = 0x1001
    }
}
