/*
 * Reports the number of photos on a device for the transfer statistics, read from
 * PhotoManager.PhotoCount. LoadStat marks the item Loaded and finishes by itself only when
 * LoadSourceStat returns false. ReacquireTotalCount refreshes the count only after the item has
 * reached Loaded.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Foundation;

namespace MobileTrans
{
    public class PhotoStatisticsItem : TransferStatisticsItem
    {
        /// <summary>
        /// Holds the ErrorCode from the most recent call to this class's OnCheckMediaDBD, and
        /// starts at 0.
        /// </summary>
        private int rawErrorCode = 0;
        
		public PhotoStatisticsItem()
        {
            Title = "Photos";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Photo; }
        }

        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get
            {
                if (device != null)
                {
                    return device.PhotoManager;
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
            this.TotalCount = device.PhotoManager.PhotoCount;

            base.OnStatLoad(sourceManager);
            Console.WriteLine("PhotoStatisticsItem.OnStatLoad Total photos: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }


        /// <summary>
        /// Takes an object sender and is not an override, so it is a separate method from the base
        /// OnCheckMediaDBD that takes an IMobileReadSync. It only stores the error code.
        /// </summary>
        protected void OnCheckMediaDBD(object sender, SyncCompletedEventArgs e)
        {
            rawErrorCode = e.ErrorCode;
        }

        public override void ReacquireTotalCount()
        {
            if (device != null)
            {
                if (device.PhotoManager != null)
                {
                    if (this.ItemUpdateState == UpdateState.Loaded)
                    {
                        this.TotalCount = device.PhotoManager.PhotoCount;
                    }
                }
            }
        }
    }
}
