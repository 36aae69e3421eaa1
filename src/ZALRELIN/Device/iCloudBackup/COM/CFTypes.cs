namespace ZALRELIN.Device.iCloudBackup.COM
{
    public enum CFPropertyListFormat
    {
        /// <summary>
        /// Converts to a property list or XML using the old-style plist format
        /// </summary>
        OpenStepFormat = 1,

        /// <summary>
        /// Converts to a property list or XML using the XML format
        /// </summary>
        XMLFormat = 100,

        /// <summary>
        /// Converts to a property list or XML using the binary format
        /// </summary>
        BinaryFormat = 200
    }

    public enum CFStringEncoding
    {
        /// <summary>
        /// UTF8 encoding type
        /// </summary>
        UTF8 = 0x08000100
    }

    public enum CFTypes
    {
        /// <summary>
        /// Implicit values start at 0 in this order; reordering changes them.
        /// </summary>
        CFArray,
        CFBoolean,
        CFData,
        CFNumber,
        CFDictionary,
        CFString
    }
}
