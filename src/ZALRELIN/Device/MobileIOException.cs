using System.IO;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A file or stream operation on a device failed; ErrorCode is the device's code, if any.
	/// </summary>
	public class MobileIOException : IOException
	{
		public MobileIOException()
		{
		}

		public MobileIOException(string message)
			: base(message)
		{
		}

		public MobileIOException(string message, int errorCode)
			: base(message)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; private set; }
	}
}
