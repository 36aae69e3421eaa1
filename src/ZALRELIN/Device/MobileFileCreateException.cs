namespace ZALRELIN.Device
{
	/// <summary>
	/// The device could not create a file; ErrorCode is the device's code.
	/// </summary>
	public class MobileFileCreateException : MobileIOException
	{
		public MobileFileCreateException(string message, int errorCode)
			: base(message, errorCode)
		{
		}
	}
}
