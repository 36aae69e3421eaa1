/*
 * Reports the number of call-log entries on a device for the transfer statistics. LoadStat
 * finishes immediately as Loaded when there is no CallManager or when LoadSourceStat returns
 * false, and otherwise does nothing more. OnStatLoad and ReacquireTotalCount both take the count
 * from CallManager.CallLog.Count, and ReacquireTotalCount does so only once the item is Loaded.
 */
using System;
using ZALRELIN.Foundation;
using ZALRELIN.Device;

namespace MobileTrans
{
    public class CalllogStatisticsItem : TransferStatisticsItem
    {
        public CalllogStatisticsItem()
        {
            Title = "CalllogHeader";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Calllog; }
        }

        /// <summary>
        /// Exposes the call log itself, not the CallManager, as the item's IMobileReadSync source.
        /// It is null when the device or manager is absent or the cast fails.
        /// </summary>
        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get {
                if (device != null)
                {
                    if (device.CallManager != null)
                    {
                        return device.CallManager.CallLog as ZALRELIN.Device.IMobileReadSync;
                    }
                }

                return null;
            }
        }

        public override void LoadStat(ZALRELIN.Device.IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

            if (sourceDevice.CallManager != null)
            {
                if (this.LoadSourceStat(forceReload))
                {
                }
                else
                {
                    this.ItemUpdateState = UpdateState.Loaded;
                    this.OnFinishedLoad();
                }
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
                if (device.CallManager != null)
                {
                    // TotalCount is set before the base handler runs, so base.OnStatLoad and the
                    // log line already see the fresh count. With no device or manager, the
                    // previous value stays.
                    this.TotalCount = device.CallManager.CallLog.Count;
                }
            }

            base.OnStatLoad(sourceManager);
            Console.WriteLine("CalllogStatisticsItem.OnStatLoad Total Calllog: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }


        public override void ReacquireTotalCount()
        {
            if (device != null)
            {
                if (device.CallManager != null)
                {
                    if (this.ItemUpdateState == UpdateState.Loaded)
                    {
                        this.TotalCount = device.CallManager.CallLog.Count;
                    }
                }
            }
        }
    }
}
