// Stand-in for MonoMac.Foundation.NSBundle: the program's folder is its bundle: Info.plist and the
// resources ship beside Program.exe. No .strings tables ship, so a localized string is its key.
using System;
using System.IO;

namespace MonoMac.Foundation
{
	public class NSBundle : NSObject
	{
		static NSBundle main;
		NSDictionary info;

		NSBundle (string path)
		{
			ResourcePath = path;
		}

		public static NSBundle MainBundle {
			get { return main ?? (main = new NSBundle (AppDomain.CurrentDomain.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar))); }
		}

		public string ResourcePath { get; private set; }

		public NSDictionary InfoDictionary {
			get { return info ?? (info = new NSDictionary (Path.Combine (ResourcePath, "Info.plist"))); }
		}

		public NSObject ObjectForInfoDictionary (string key)
		{
			return InfoDictionary.ObjectForKey (new NSString (key));
		}

		public string LocalizedString (string key, string comment)
		{
			return key;
		}

		public string PathForResource (string name, string ofType)
		{
			string path = Path.Combine (ResourcePath, string.IsNullOrEmpty (ofType) ? name : name + "." + ofType);
			return File.Exists (path) || Directory.Exists (path) ? path : null;
		}
	}
}
