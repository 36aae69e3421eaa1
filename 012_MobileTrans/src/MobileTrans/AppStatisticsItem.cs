/*
 * Counts the user-installed applications on a device for the transfer statistics, leaving out
 * system apps and the daemon app whose package name the DaemonManager reports. LoadStat runs the
 * base load first. When the device has an AppManager and LoadSourceStat returns true, LoadStat
 * does nothing further; otherwise it marks the item Loaded and raises OnFinishedLoad itself.
 * OnStatLoad and ReacquireTotalCount both set TotalCount through LoadAppCount, and
 * ReacquireTotalCount does so only once the item is already Loaded.
 */
using System;
using ZALRELIN.Foundation;
using ZALRELIN.Device;

namespace MobileTrans
{
    public class AppStatisticsItem : TransferStatisticsItem
    {
        public AppStatisticsItem()
        {
            Title = "AppHeader";
        }
        
        public override ZALRELIN.Device.DeviceCapacitabilities ItemCapacity
        {
            get { return ZALRELIN.Device.DeviceCapacitabilities.Application; }
        }

        /// <summary>
        /// Returns the application collection cast to IMobileReadSync, or null when the device or
        /// its AppManager is missing or the cast fails.
        /// </summary>
        public override ZALRELIN.Device.IMobileReadSync ItemManager
        {
            get 
            {
                if (device != null)
                {
                    if (device.AppManager != null)
                    {
                        return device.AppManager.Applications as ZALRELIN.Device.IMobileReadSync;
                    }
                }

                return null;
            }
        }

        /////////////////////////////////////////////
        // 				PRIVATE METHODS
        /////////////////////////////////////////////
        private void LoadAppCount()
        {
            // Rebuilds the count from zero on each call. For example, 12 applications of which 4
            // are system apps and 1 is the daemon app give TotalCount 7.
            int count = 0;
            string daemon_app_pkgName = String.Empty;
            // The daemon package name is read once before the loop and compared with each app's
            // package name, ignoring case.
            if (device.DaemonManager != null)
            {
                daemon_app_pkgName = device.DaemonManager.PackageName;
            }
            foreach (IDeviceAppItem app in device.AppManager.Applications)
            {
                if (app.IsSystem)
		        {
    			    continue;
		        }

		        //	Count out the Daemon APP
		        if (string.Equals(app.PackageName, daemon_app_pkgName, StringComparison.CurrentCultureIgnoreCase))
		        {
			        continue;
		        }
		        
		        count++;
            }
            this.TotalCount = count;
        }

		public override void LoadStat(ZALRELIN.Device.IMobileDevice sourceDevice, bool forceReload)
        {
            base.LoadStat(sourceDevice, forceReload);

            if (sourceDevice.AppManager != null)
            {
                // When LoadSourceStat returns true, nothing more is done here. When it returns
                // false, or the device has no AppManager, the item is marked Loaded and completion
                // is raised at once.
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
                if (device.AppManager != null)
                {
                    this.LoadAppCount();
                }
            }

            base.OnStatLoad(sourceManager);
            Console.WriteLine("AppStatisticsItem.OnStatLoad Total apps: {0}", this.TotalCount);
            this.OnFinishedLoad();
        }
        
        public override void ReacquireTotalCount()
        {
            if (device != null)
            {
                if (device.AppManager != null)
                {
                    if (this.ItemUpdateState == UpdateState.Loaded)
                    {
                        this.LoadAppCount();
                    }
                }
            }
        }
    }
}
