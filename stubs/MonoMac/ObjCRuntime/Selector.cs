// Stand-in for MonoMac.ObjCRuntime.Selector (sel_registerName): one handle for each selector name.
using System;
using System.Collections.Generic;

namespace MonoMac.ObjCRuntime
{
	public class Selector
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string> ();
		public static readonly IntPtr Init = GetHandle ("init");

		readonly IntPtr handle;

		public Selector (string name)
		{
			handle = GetHandle (name);
		}

		public Selector (IntPtr sel)
		{
			handle = sel;
		}

		public IntPtr Handle {
			get { return handle; }
		}

		public string Name {
			get { return GetName (handle); }
		}

		public static IntPtr GetHandle (string name)
		{
			lock (handles) {
				IntPtr h;
				if (!handles.TryGetValue (name, out h)) {
					// Handles come from Runtime.NewHandle, not from sel_registerName as in
					// MonoMac, so GetName knows only names given to GetHandle and gives null for
					// other handles.
					h = Runtime.NewHandle ();
					handles [name] = h;
					names [h] = name;
				}
				return h;
			}
		}

		internal static string GetName (IntPtr sel)
		{
			lock (handles) {
				string name;
				return names.TryGetValue (sel, out name) ? name : null;
			}
		}

		public static bool operator == (Selector a, Selector b)
		{
			if (ReferenceEquals (a, null) || ReferenceEquals (b, null))
				return ReferenceEquals (a, b);
			return a.handle == b.handle;
		}

		public static bool operator != (Selector a, Selector b)
		{
			return !(a == b);
		}

		public override bool Equals (object obj)
		{
			return obj is Selector && this == (Selector) obj;
		}

		public override int GetHashCode ()
		{
			return handle.GetHashCode ();
		}
	}
}
