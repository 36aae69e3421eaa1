using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A call log entry.
	/// </summary>
	public class BaseCalllogRecord : DataRecord
	{
		public int id;
		public string number;
		public DateTime time;
		public TimeSpan duration;
		public CallType calltype;
		public int contactid;
		public string contactname;
	}
}
