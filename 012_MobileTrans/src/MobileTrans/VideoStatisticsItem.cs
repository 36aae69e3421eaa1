/*
 * Reports the number of videos on a device for the transfer statistics, read from
 * VideoManager.VideoCount. LoadStat marks the item Loaded and finishes by itself only when
 * LoadSourceStat returns false. On iOS, OnCheckMediaDBD stores the sync error code and runs
 * CheckMediaDBDrror with false, where the music item passes true.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Foundation;

namespace MobileTrans
{
    public class VideoStatisticsItem : TransferStatisticsItem
    {
        public VideoStatisticsItem()
        {
            Title = "Videos";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Video; }
        }

        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get
            {
                if (device != null)
                {
                    return device.VideoManager;
                }

                return null;
            }
        }

        public override void LoadStat(ZALRELIN.Device.IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

            if (this.LoadSourceStat(forceReload))
            {
            }
            else
            {
                this.ItemUpdateState = UpdateState.Loaded;
                this.OnFinishedLoad();
            }
        }

        protected override void OnStatLoad(ZALRELIN.Device.IMobileReadSync sourceManager)
        {
            // The count is stored before base.OnStatLoad, so the base handler and the log line
            // both see the new value.
            this.TotalCount = device.VideoManager.VideoCount;
            base.OnStatLoad(sourceManager);
            Console.WriteLine("VideoStatisticsItem.OnStatLoad Total videos: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }

        protected override void OnCheckMediaDBD(ZALRELIN.Device.IMobileReadSync sourceManager, ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            base.OnCheckMediaDBD(sourceManager, e);
            // Only iOS devices record iOSMediaDBError here; other platforms get only the base
            // handling.
            if (device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
            {
                iOSMediaDBError = e.ErrorCode;
                bool b = this.CheckMediaDBDrror(device, false);
            }
        }

        public override void ReacquireTotalCount()
        {
            if (device != null)
            {
                if (device.VideoManager != null)
                {
                    // Refreshes only when the item is Loaded. Before that, or with no device or
                    // VideoManager, TotalCount is left unchanged.
                    if (this.ItemUpdateState == UpdateState.Loaded)
                    {
                        this.TotalCount = device.VideoManager.VideoCount;
                    }
                }
            }
        }
    }
}
