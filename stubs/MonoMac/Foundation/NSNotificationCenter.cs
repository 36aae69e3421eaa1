// Stand-in for MonoMac.Foundation.NSNotificationCenter: observers by notification name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoMac.Foundation
{
	public class NSNotificationCenter : NSObject
	{
		public static readonly NSNotificationCenter DefaultCenter = new NSNotificationCenter ();

		readonly List<KeyValuePair<string, Action<NSNotification>>> observers = new List<KeyValuePair<string, Action<NSNotification>>> ();

		/// <summary>
		/// Gives the center itself, not a new observer token.
		/// </summary>
		public NSObject AddObserver (string aName, Action<NSNotification> notify)
		{
			lock (observers)
				observers.Add (new KeyValuePair<string, Action<NSNotification>> (aName, notify));
			return this;
		}

		public void PostNotificationName (string aName, NSObject anObject)
		{
			var notification = new NSNotification (aName, anObject);
			List<Action<NSNotification>> found;
			lock (observers)
				found = observers.Where (o => o.Key == aName).Select (o => o.Value).ToList ();
			foreach (var notify in found)
				notify (notification);
		}
	}
}
