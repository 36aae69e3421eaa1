/*
 * Immutable payload for a message event: the thread and item, the number, contact name, body text
 * and direction, all set once in the constructor and only readable afterwards.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A message sent or received on the device.
	/// </summary>
	public class SmsNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Every value is stored as given, with no null checks, so Thread or Item may be null.
		/// </summary>
		public SmsNotificationEventArgs(ISmsThread thread, ISmsItem item, string number, string name,
			string body, SmsDirection direction)
		{
			Thread = thread;
			Item = item;
			Number = number;
			Name = name;
			Body = body;
			Direction = direction;
		}

		public ISmsThread Thread { get; private set; }

		public ISmsItem Item { get; private set; }

		public string Number { get; private set; }

		public string Name { get; private set; }

		public string Body { get; private set; }

		public SmsDirection Direction { get; private set; }
	}
}
