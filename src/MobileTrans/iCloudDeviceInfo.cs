/*
 * Holds an iCloud backup device's identity and backup details; the constructor sets empty strings,
 * Version "7.0.4", and BackupTime as the current local time in text form.
 */
using System;

namespace MobileTrans
{		
	public class iCloudDeviceInfo
	{
		public iCloudDeviceInfo ()
		{
			UUID=string.Empty;
			Version = "7.0.4";
			IMEI=string.Empty;
			DisplayName=string.Empty;
			SerialNumber=string.Empty;
			Model=string.Empty;
			BackupTime = DateTime.Now.ToString();
		}
		
		public string UUID{get;set;}
	
		public string Version{get;set;}
	
		public string IMEI{ get; set; }
	
		public string DisplayName { get; set; }
	
		public string SerialNumber { get; set; }

		public string Model { get; set; }

		public string BackupTime {get;set;}
	}
}
