// Stand-in for MonoMac.AppKit.NSImage: an image by file or name (shown by its name only).
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSImage : NSObject
	{
		readonly string name;

		public NSImage (string fileName)
		{
			name = fileName;
		}

		public static NSImage ImageNamed (string name)
		{
			return new NSImage (name);
		}

		public override string Description {
			get { return name; }
		}
	}
}
