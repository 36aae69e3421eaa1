/*
 * Declares an int-keyed message record with settable number, subject, body, type, time, send
 * state, contact, lock and read values; ThreadId is read-only.
 */
using System;

namespace ZALRELIN.Device
{
	public interface IMsgItem: IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
		string Number { get; set; }

		string Subject { get; set; }

		string Body { get; set; }

		SmsType SmsType { get; set; }
		
		DateTime Time { get; set; }

		SmsSendState SendState { get; set;}

		string ContactId { get; set; }

		int ThreadId { get;}

		bool Locked { get; set; }

		bool Read { get; set; }
	}
}
