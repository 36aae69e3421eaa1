/*
 * Reports the number of SMS messages on a device for the transfer statistics, working from the
 * SmsManager's thread collection. When that collection exposes IMobileStatistics, its StatItem
 * count is used directly. Otherwise each thread whose items are not loaded yet, or failed, is
 * loaded one at a time, and the total comes from SmsManager.SMSCount. These loads block the
 * calling thread, and the running task is kept in loadTask while it waits.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Foundation;

namespace MobileTrans
{
    public class SmsStatisticsItem : TransferStatisticsItem
    {
        public SmsStatisticsItem()
        {
            Title = "SmsHeader";
        }

        public override DeviceCapacitabilities ItemCapacity
        {
            get { return DeviceCapacitabilities.Sms; }
        }

        public override IMobileReadSync ItemManager
        {
            get
            {
                if (device != null)
                {
                    if (device.SmsManager != null)
                    {
                        return device.SmsManager.Threads as IMobileReadSync;
                    }
                }

                return null;
            }
        }

		public override void LoadStat(IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

		    if (sourceDevice.SmsManager != null)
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

        protected override void OnStatLoad(IMobileReadSync sourceManager)
        {
            // With no device, the method returns before base.OnStatLoad and OnFinishedLoad, so no
            // completion is raised for this call.
            if (device == null)
            {
                return;
            }

            IMobileStatistics source_stat_item = device.SmsManager.Threads as IMobileStatistics;
            if (source_stat_item == null)
            {
                //	need sync first
                ISmsThread[] threads = new ISmsThread[device.SmsManager.Threads.Count];
                // The threads are first copied into an array sized to the current count, so the
                // loop walks a fixed snapshot even if the collection changes while threads load.
                device.SmsManager.Threads.CopyTo(threads, 0);
                foreach (ISmsThread thread in threads)
                {
                    // Only threads whose item state is NotLoaded or Failed are loaded. Every other
                    // state is skipped.
                    if (thread.Items.SyncState != SyncState.NotLoaded && thread.Items.SyncState != SyncState.Failed)
                    {
                        continue;
                    }

                    IAsyncTask task = thread.Items.Load(null, null);
                    if (task != null)
                    {
                        this.loadTask = task;
                        bool loaded = task.WaitDone();
                        this.loadTask = null;
                        // The device can become null during a wait. The method then returns
                        // without setting TotalCount or raising OnFinishedLoad.
                        if (device == null)
                        {
                            return;
                        }
                    }
                }
            }

            if (source_stat_item != null)
            {
                this.TotalCount = source_stat_item.StatItem.Count;
            }
            else
            {
                this.TotalCount = device.SmsManager.SMSCount;
            }

            base.OnStatLoad(sourceManager);
            Console.WriteLine("SmsStatisticsItem.OnStatLoad Total smss: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }
    }
}
