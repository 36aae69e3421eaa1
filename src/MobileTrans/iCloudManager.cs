/*
 * Caches one connected iCloudBackupDevice per backup path, built from an iCloudDeviceInfo and
 * returned as IMobileDevice. Lookups run under a lock on the dictionary, so concurrent callers for
 * the same path share one device. Passing reload drops the cached entry, so a new device is built
 * and connected.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Common;
using ZALRELIN.Device.iCloudBackup;

namespace MobileTrans
{
	public class iCloudManager
	{
		public iCloudManager ()
		{
			devices = new Dictionary<string, iCloudBackupDevice>();
		}
		
		public IMobileDevice FetchDeviceByPath(string path,iCloudDeviceInfo info,bool reload)
		{
			iCloudBackupDevice dev = null;
			lock(devices)
			{
				// A null or empty path or a null info returns null without touching the cache.
				if(!string.IsNullOrEmpty(path) && info != null)
				{
					if(reload)
					{
						if(devices.ContainsKey(path))
							devices.Remove(path);
					}
					
					if(!devices.ContainsKey(path))
					{
						Version version = null;
						
						try
						{
							// An unparsable Version such as "abc" is logged and replaced by 7.0.4,
							// the same default iCloudDeviceInfo sets.
							version = new Version(info.Version);
						}
						catch
						{
							Loger.WriteLine("create icloud backup device has version error:("+info.Version+")",LogLevel.Error);
							version = new Version(7,0,4);
						}
						iCloudBackupDevice device = new iCloudBackupDevice(path,info.UUID,version,info.IMEI,info.DisplayName,info.SerialNumber,info.BackupTime,info.Model);
						// Connect runs before caching, so if it throws, nothing is stored for the
						// path.
						device.Connect();
						devices.Add(path,device);
					}
					
					devices.TryGetValue(path,out dev);
			     }
			}
			
			return dev;
		}
		
		private Dictionary<string,iCloudBackupDevice> devices; 
	}
}
