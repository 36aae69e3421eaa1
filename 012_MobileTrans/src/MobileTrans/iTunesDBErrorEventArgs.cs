/*
 * Carries the destination device, a numeric error code and a flag for showing an error form. All
 * three are set once in the constructor and then exposed read-only; CheckMediaDBDrror raises it
 * through dbErrored.
 */
using System;

using ZALRELIN.Device;

namespace MobileTrans
{
    #region iTunesDBErrorEventArgs
    public class iTunesDBErrorEventArgs : EventArgs
    {
        IMobileDevice destDevice;
        int errorCode;
        bool showErrorForm;

        public iTunesDBErrorEventArgs(IMobileDevice dstDevice, int error, bool showForm)
        {
            destDevice = dstDevice;
            errorCode = error;
            showErrorForm = showForm;
        }

        public IMobileDevice DestDevice
        {
            get { return destDevice; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public bool ShowErrorForm
        {
            get { return showErrorForm;}
        }
    }
    #endregion
}
