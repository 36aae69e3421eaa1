/*
 * Common media fields: title, type, size, and added and modified times.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IBaseMedia
    {
        string Title { get; set; }
        MediaType MediaType { get; }
        long Size { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
}
