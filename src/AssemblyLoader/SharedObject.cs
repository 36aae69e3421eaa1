/*
 * Internal contracts shared across the app: a device holder, a connection page that raises device
 * events, and a source of per-device transfer statistics.
 */
using System;
using MobileTrans;
using MobileTrans.UI;
using ZALRELIN.Device;

namespace AssemblyLoader
{
    internal interface IDeviceHolder
    {
        IMobileDevice Device { get; }
    }

    internal interface IConnectionPage
    {
        ConnectionPageType CurrentPage { get; set; }
        string Title { get; set; }
        IMobileDevice Device { get; set; }
        // Events
        event EventHandler DeviceChanged;
        event EventHandler DeviceLoaded;
        event EventHandler DeviceDisConnected;
        /// <summary>
        /// Moves to a connected device other than the two given ones.
        /// </summary>
        void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2);       
    }

    enum LauncherSlot
    {
        Default = 0,
    }

    /// <summary>
    /// Holds statistics for Device against OppositeDevice. Check StatLoaded or wait for
    /// DeviceStateLoaded before reading the other flags.
    /// </summary>
    internal interface ITransferStatisticsSource
    {
        IMobileDevice Device { get; set; }
        IMobileDevice OppositeDevice { get; set; }
        bool StatLoaded { get; }
        bool HaveCopy { get; }
        bool CanCopyContacts { get; }
        event EventHandler DeviceStateLoaded;
        void ResetStatisticsInfo(bool forced);
        /// <summary>
        /// forceReload requests a reload even when statistics are already present, and
        /// ResetStatisticsInfo takes a similar forced flag.
        /// </summary>
        void LoadStatisticsInfo(IMobileDevice destDevice, bool forceReload);
        void GARNOVODataCollectTransInfo(TransMode currentMode);

        TransferParam GetTransferParam();
        void SetTransferContentChecked(TransferContent content, bool bChecked);
    }
}
