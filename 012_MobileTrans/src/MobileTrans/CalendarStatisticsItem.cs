/*
 * Reports how many calendar events a device holds for the transfer statistics. LoadStat completes
 * at once as Loaded when the device has no CalendarManager or when LoadSourceStat returns false.
 * OnStatLoad sets TotalCount, runs the base handler and then raises OnFinishedLoad.
 */
using System;
using ZALRELIN.Foundation;
using ZALRELIN.Device;

namespace MobileTrans
{
    public class CalendarStatisticsItem : TransferStatisticsItem
    {
        public CalendarStatisticsItem()
        {
            Title = "Calender";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Calendar; }
        }

        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get 
            {
                if (device != null)
                {
                    return device.CalendarManager as ZALRELIN.Device.IMobileReadSync;
                }

                return null;
            }
        }

        public override void LoadStat(ZALRELIN.Device.IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

            if (sourceDevice.CalendarManager != null)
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
            try
            {
                // The device's CalendarManager takes priority, and sourceManager is read only when
                // device is null. A device whose manager or event list is null leaves TotalCount
                // at its previous value.
                if (this.device != null)
                {
                    if (device.CalendarManager != null)
                    {
                        if (device.CalendarManager.Events != null)
                        {
                            this.TotalCount = device.CalendarManager.Events.Count;
                        }
                    }
                }
                else if (sourceManager != null)
                {
                    // If sourceManager is not an ICalendarManager, the cast yields null and the
                    // Events access throws. The catch below turns that, like any other failure,
                    // into a count of 0.
                    this.TotalCount = (sourceManager as ICalendarManager).Events.Count;
                }
            }
            catch
            {
                TotalCount = 0;
            }

            base.OnStatLoad(sourceManager);
            Console.WriteLine("CalendarStatisticsItem.OnStatLoad Total events: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }
    }
}
