/*
 * Orders database threads newest first: x and y are swapped, so a later time sorts ahead of an
 * earlier one.
 */
using Syromex.IOSDatabase.Photos;
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
	public class SmsThreadComparer : IComparer<SmsDBThread>
	{
		public SmsThreadComparer()
		{
		}

		public int Compare(SmsDBThread x, SmsDBThread y)
		{
			return DateTime.Compare(y.time, x.time);
		}
	}
}
