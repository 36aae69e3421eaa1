/*
 * Reports how many contacts a device has for the transfer statistics. LoadStat does not check for
 * a ContactManager before calling LoadSourceStat. It returns early when that call returns true,
 * and otherwise marks the item Loaded and finishes. OnStatLoad sets TotalCount and then calls the
 * base handler and OnFinishedLoad.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Foundation;

namespace MobileTrans
{
    public class ContactStatisticsItem : TransferStatisticsItem
    {
        public ContactStatisticsItem()
        {
            Title = "Contacts";
        }

        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Contacts; }
        }

        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get
            {
                if (device != null)
                {
                    return device.ContactManager as ZALRELIN.Device.IMobileReadSync;
                }

                return null;
            }
        }

        public override void LoadStat(ZALRELIN.Device.IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

            if (this.LoadSourceStat(forceReload))
            {
                return;
            }

            this.ItemUpdateState = UpdateState.Loaded;
            this.OnFinishedLoad();
        }

        protected override void OnStatLoad(ZALRELIN.Device.IMobileReadSync sourceManager)
        {
            // Any exception ends in TotalCount 0, for example from a null ContactManager on the
            // device or from a sourceManager that is not an IContactManager. sourceManager is
            // consulted only when device is null.
            try
            {
                if (this.device != null)
                {
                    this.TotalCount = device.ContactManager.Contacts.Count;
                }
                else if (sourceManager != null)
                {
                    this.TotalCount = (sourceManager as IContactManager).Contacts.Count;
                }
            }
            catch
            {
                TotalCount = 0;
            }

            base.OnStatLoad(sourceManager);
            Console.WriteLine("ContactStatisticsItem.OnStatLoad Total contacts: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }
    }
}
