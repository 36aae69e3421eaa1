/*
 * Device I/O error with a fixed message; its ErrorCode stays zero.
 */
namespace ZALRELIN.Device
{
	public class MobileNotEnoughSpaceException : MobileIOException
	{
		public MobileNotEnoughSpaceException()
			: base("There is not enough space on the device.")
		{
		}
	}
}
