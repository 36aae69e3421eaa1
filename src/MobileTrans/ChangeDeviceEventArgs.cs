using System;
using ZALRELIN.Device;

namespace MobileTrans
{
    /// <summary>
    /// The device a control changed to.
    /// </summary>
    public class ChangeDeviceEventArgs : EventArgs
    {
        public ChangeDeviceEventArgs(IMobileDevice device)
        {
            Device = device;
        }

        public IMobileDevice Device { get; private set; }
    }
}
