// Stand-in for MonoMac.Foundation.NSDictionary: objects by key; from a property list file (XML or binary,
// read with plist-cil). A file that is missing or unreadable gives an empty dictionary.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace MonoMac.Foundation
{
	public class NSDictionary : NSObject
	{
		internal Dictionary<NSObject, NSObject> Map = new Dictionary<NSObject, NSObject> ();

		public NSDictionary ()
		{
		}

		// Another wrapper of a dictionary the runtime holds: it shares the entries.
		public NSDictionary (IntPtr handle) : base (handle)
		{
			var original = ObjCRuntime.Runtime.GetNSObject (handle) as NSDictionary;
			if (original != null)
				Map = original.Map;
		}

		public NSDictionary (string filename)
		{
			NSObject root = null;
			try {
				if (File.Exists (filename))
					root = FromPlist (PropertyListParser.Parse (filename));
			} catch (FormatException) {
			} catch (PropertyListFormatException) {
			}
			var dict = root as NSDictionary;
			if (dict != null)
				foreach (var kv in dict.Map)
					Map [kv.Key] = kv.Value;
		}

		public uint Count {
			get { return (uint) Map.Count; }
		}

		public NSObject [] Keys {
			get { return Map.Keys.ToArray (); }
		}

		public NSObject [] Values {
			get { return Map.Values.ToArray (); }
		}

		public NSObject this [NSObject key] {
			get { return ObjectForKey (key); }
		}

		public NSObject ObjectForKey (NSObject key)
		{
			NSObject value;
			return key != null && Map.TryGetValue (key, out value) ? value : null;
		}

		public bool TryGetValue (NSObject key, out NSObject value)
		{
			value = ObjectForKey (key);
			return value != null;
		}

		public static NSDictionary FromObjectsAndKeys (object [] objects, object [] keys)
		{
			var d = new NSDictionary ();
			for (int i = 0; i < keys.Length; i++)
				d.Map [ToObject (keys [i])] = ToObject (objects [i]);
			return d;
		}

		internal static NSObject ToObject (object o)
		{
			if (o == null || o is NSObject)
				return (NSObject) o;
			if (o is string)
				return new NSString ((string) o);
			if (o is bool)
				return new NSNumber ((bool) o);
			if (o is double || o is float)
				return new NSNumber (Convert.ToDouble (o));
			return new NSNumber (Convert.ToInt64 (o));
		}

		static NSObject FromPlist (Claunia.PropertyList.NSObject o)
		{
			var dict = o as Claunia.PropertyList.NSDictionary;
			if (dict != null) {
				var d = new NSDictionary ();
				foreach (var kv in dict)
					d.Map [new NSString (kv.Key)] = FromPlist (kv.Value);
				return d;
			}
			var array = o as Claunia.PropertyList.NSArray;
			if (array != null)
				return NSArray.FromNSObjects (array.Select (FromPlist).ToArray ());
			var number = o as Claunia.PropertyList.NSNumber;
			if (number != null)
				return number.isBoolean () ? new NSNumber (number.ToBool ()) : number.isInteger () ? new NSNumber (number.ToLong ()) : new NSNumber (number.ToDouble ());
			var data = o as Claunia.PropertyList.NSData;
			if (data != null)
				return new NSData (data.Bytes);
			var date = o as Claunia.PropertyList.NSDate;
			if (date != null)
				return (NSDate) date.Date;
			return new NSString (o.ToString ());
		}

		public override string Description {
			// This writes one line with "; " between pairs and quotes nothing, where Cocoa writes
			// each pair on its own indented line ending in ";" and quotes strings that need it.
			get { return "{" + string.Join ("; ", Map.Select (kv => kv.Key.Description + " = " + (kv.Value == null ? "nil" : kv.Value.Description))) + "}"; }
		}
	}
}
