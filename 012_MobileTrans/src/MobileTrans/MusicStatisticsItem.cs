/*
 * Reports the number of music tracks on a device for the transfer statistics, taking the count
 * from MusicManager.Musics. LoadStat completes at once as Loaded only when LoadSourceStat returns
 * false. OnCheckMediaDBD adds an iOS-only step that records the sync error code and checks the
 * media database.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Foundation;

namespace MobileTrans
{
    public class MusicStatisticsItem : TransferStatisticsItem
    {
        public MusicStatisticsItem()
        {
            this.Title = "Music";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Music; }
        }

        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get
            {
                if (device != null)
                {
                    return device.MusicManager;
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
            if (device != null)
            {
                // With no device, TotalCount keeps its previous value, but the base handler and
                // OnFinishedLoad still run.
                this.TotalCount = device.MusicManager.Musics.Count;
            }
            base.OnStatLoad(sourceManager);
            Console.WriteLine("MusicStatisticsItem.OnStatLoad Total musics: {0}", this.TotalCount);
            this.OnFinishedLoad();

        }

        protected override void OnCheckMediaDBD(ZALRELIN.Device.IMobileReadSync sourceManager, ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            base.OnCheckMediaDBD(sourceManager, e);
            // On iOS the completion's ErrorCode is stored in iOSMediaDBError before
            // CheckMediaDBDrror is called with true, so that check sees this sync's code. Other
            // platforms get only the base handling.
            if (device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
            {
                iOSMediaDBError = e.ErrorCode;
                this.CheckMediaDBDrror(device, true);
            }
        }

        public override void ReacquireTotalCount()
        {
            if (device != null)
            {
                if (device.MusicManager != null && this.ItemUpdateState == UpdateState.Loaded)
                {
                    this.TotalCount = device.MusicManager.Musics.Count;
                }
            }
        }
    }
}
