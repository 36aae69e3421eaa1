/*
 * Pairs a phone number with a database thread record, so both can be passed around together.
 * Neither value changes after construction.
 */
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
	public class NumberSmsDbThread
	{
		private SmsDBThread smsDBThread;

		private string number = string.Empty;

		public string Number
		{
			get
			{
				return number;
			}
		}

		public SmsDBThread SmsDBThread
		{
			get
			{
				return smsDBThread;
			}
		}

		public NumberSmsDbThread(string number, SmsDBThread smsDBThread)
		{
			this.number = number;
			this.smsDBThread = smsDBThread;
		}
	}
}
