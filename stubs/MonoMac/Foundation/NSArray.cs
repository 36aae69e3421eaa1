// Stand-in for MonoMac.Foundation.NSArray: an ordered list of objects.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public class NSArray : NSObject
	{
		internal readonly List<NSObject> Items = new List<NSObject> ();

		public NSArray ()
		{
		}

		public virtual uint Count {
			get { return (uint) Items.Count; }
		}

		public IntPtr ValueAt (uint idx)
		{
			// An index past the end throws ArgumentOutOfRangeException here, where Cocoa's
			// objectAtIndex: raises NSRangeException.
			return Items [(int) idx].Handle;
		}

		public static NSArray FromNSObjects (params NSObject [] items)
		{
			var a = new NSArray ();
			a.Items.AddRange (items);
			return a;
		}

		public static NSArray FromStrings (params string [] items)
		{
			return FromNSObjects (items.Select (s => (NSObject) new NSString (s)).ToArray ());
		}

		public static T [] FromArray<T> (NSArray weakArray) where T : NSObject
		{
			return weakArray == null ? null : weakArray.Items.Select (o => o as T ?? Runtime.GetNSObject<T> (o.Handle)).ToArray ();
		}

		public override string Description {
			get { return "(" + string.Join (", ", Items.Select (o => o == null ? "nil" : o.Description)) + ")"; }
		}
	}
}
