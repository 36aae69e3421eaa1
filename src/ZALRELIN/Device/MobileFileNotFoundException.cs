/*
 * Device file-not-found error; FileName stays null when built without a file name, otherwise it
 * doubles as the message.
 */
namespace ZALRELIN.Device
{
	public class MobileFileNotFoundException : MobileIOException
	{
		public MobileFileNotFoundException()
		{
		}

		public MobileFileNotFoundException(string fileName)
			: base(fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; private set; }
	}
}
