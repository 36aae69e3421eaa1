/*
 * Device I/O error with a fixed message; its ErrorCode stays zero.
 */
namespace ZALRELIN.Device
{
	public class MobileFileTooLargeException : MobileIOException
	{
		public MobileFileTooLargeException()
			: base("The file is too large for the device.")
		{
		}
	}
}
