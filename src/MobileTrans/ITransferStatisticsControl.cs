/*
 * Contract for a view that loads transfer statistics for a device against an opposite device, lets
 * content types be checked or unchecked, and builds the TransferParam for the transfer. It raises
 * DeviceStateLoaded and exposes flags for loaded statistics and copy capability.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Common;

using MobileTrans.UI;

namespace MobileTrans
{
    internal interface ITransferStatisticsControl
    {
        IMobileDevice Device { get; set; }
        IMobileDevice OppositeDevice { get; set; }
        bool StatLoaded { get;}
        bool HaveCopy { get; }
        bool CanCopyContacts { get; }
        event EventHandler DeviceStateLoaded;
        void ResetStatisticsInfo(bool forced);
        void LoadStatisticsInfo(IMobileDevice destDevice, bool forceReload);
        void GARNOVODataCollectTransInfo(TransMode currentMode);
        TransferParam GetTransferParam();
        void SetTransferContentChecked(TransferContent content, bool bChecked);
    }
}
