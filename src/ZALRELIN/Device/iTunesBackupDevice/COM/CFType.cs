using System;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    /// <summary>
    /// A CoreFoundation object held by its reference.
    /// </summary>
    public class CFType
    {
        protected IntPtr typeRef;

        public CFType()
        {
        }

        public CFType(IntPtr typeRef)
        {
            this.typeRef = typeRef;
        }
    }
}
