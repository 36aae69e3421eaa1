// Stand-in for MonoMac.Foundation.NSUserDefaults: the user's defaults, kept for the run of the program.
using System.Collections.Generic;

namespace MonoMac.Foundation
{
	public class NSUserDefaults : NSObject
	{
		static readonly Dictionary<string, NSObject> store = new Dictionary<string, NSObject> ();
		static NSUserDefaults standard;

		public static NSUserDefaults StandardUserDefaults {
			get { return standard ?? (standard = new NSUserDefaults ()); }
		}

		public static void ResetStandardUserDefaults ()
		{
			standard = null;
		}

		NSObject Get (string key)
		{
			NSObject value;
			lock (store)
				return store.TryGetValue (key, out value) ? value : null;
		}

		public string StringForKey (string defaultName)
		{
			var s = Get (defaultName) as NSString;
			return s == null ? null : s.ToString ();
		}

		public NSData DataForKey (string defaultName)
		{
			return Get (defaultName) as NSData;
		}

		public void SetString (string value, string defaultName)
		{
			lock (store)
				store [defaultName] = new NSString (value);
		}

		public void RemoveObject (string defaultName)
		{
			lock (store)
				store.Remove (defaultName);
		}
	}
}
