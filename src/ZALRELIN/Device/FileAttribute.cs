/*
 * Builds file permission bits partly from FileStreamAccess values.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// Write is 2, so ReadWrite = 3 and Full = 3 | 4 | 8 = 15.
    /// </summary>
    public enum FileAttribute : int
    {
        None = (int)FileStreamAccess.None,
        Read = (int)FileStreamAccess.Read,
        /// <summary>
        /// Write borrows FileStreamAccess.ReadWrite, so renumbering that enum changes Write and
        /// every combination built on it.
        /// </summary>
        Write = (int)FileStreamAccess.ReadWrite,
        ReadWrite = Read | Write,
        Delete = 4,
        Execute = 8,
        Full = ReadWrite | Delete | Execute,
        Archive = 16,
    }
}
