/*
 * Wraps a CoreFoundation data reference kept in typeRef, reading its length through CFLibrary and
 * converting implicitly to and from a raw IntPtr.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    public class CFData : CFType
    {
        public CFData()
        {
        }

        public CFData(IntPtr Data)
            : base(Data)
        {
        }

        public int Length()
        {
            return CFLibrary.CFDataGetLength(this.typeRef);
        }

        public bool isData()
        {
            // True only when the reference's type id equals this fixed constant.
            return 19 == CFLibrary.CFGetTypeID(this.typeRef);
        }

        public static implicit operator CFData(IntPtr value)
        {
            return new CFData(value);
        }

        public static implicit operator IntPtr(CFData value)
        {
            return value.typeRef;
        }
    }
}
