using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    /// <summary>
    /// The CoreFoundation calls CFType's subclasses make (the Mac's system framework).
    /// </summary>
    internal static class CFLibrary
    {
        private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

        [DllImport(CoreFoundation)]
        public static extern int CFDataGetLength(IntPtr theData);

        [DllImport(CoreFoundation)]
        public static extern int CFGetTypeID(IntPtr cf);
    }
}
