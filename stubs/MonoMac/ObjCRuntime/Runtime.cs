// Stand-in for MonoMac.ObjCRuntime.Runtime and for libobjc's objc_msgSend: a managed Objective-C runtime.
// Objects live in a table by handle; each has a class (see Class), a managed peer (the NSObject that
// wraps or implements it) and, for classes with a stand-in native class, its native part. A message
// goes to the managed method that exports its selector (the program's own classes and its overrides of
// protocol methods), else to the native part's method exporting it; an object answers init with itself.
// The bindings' Messaging classes send through Send/SendSuper; the native stand-ins call back the same way.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Runtime
	{
		class Entry
		{
			public Class.Info Class;
			public NSObject Peer;
			public NativeObject Native;
		}

		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object sync = new object ();
		static readonly Dictionary<IntPtr, Entry> objects = new Dictionary<IntPtr, Entry> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		static long last = 0x1000;

		internal static IntPtr NewHandle ()
		{
			lock (sync)
				return new IntPtr (last += 16);
		}

		// alloc: a new object of the class, with its native part if the class has a stand-in.
		internal static IntPtr Alloc (Class.Info cls, NSObject peer)
		{
			var e = new Entry { Class = cls, Peer = peer };
			var native = cls.NativeType;
			if (native != null)
				e.Native = (NativeObject) Activator.CreateInstance (native, true);
			IntPtr handle = NewHandle ();
			if (e.Native != null)
				e.Native.Handle = handle;
			lock (sync)
				objects [handle] = e;
			return handle;
		}

		// Makes obj the managed peer of handle if it has none (an object the table does not know becomes one
		// of obj's class).
		internal static void SetPeer (IntPtr handle, NSObject obj)
		{
			lock (sync) {
				Entry e;
				if (objects.TryGetValue (handle, out e)) {
					if (e.Peer == null)
						e.Peer = obj;
				}
				else
					objects [handle] = new Entry { Class = Class.ForType (obj.GetType ()), Peer = obj };
			}
		}

		internal static void Forget (IntPtr handle)
		{
			lock (sync)
				objects.Remove (handle);
		}

		// objc_super for a receiver: the handle just after it (handles are 16 apart).
		internal static IntPtr SuperOf (IntPtr handle)
		{
			return handle == IntPtr.Zero ? IntPtr.Zero : handle + 8;
		}

		public static NSObject GetNSObject (IntPtr handle)
		{
			return GetNSObject (handle, typeof (NSObject));
		}

		public static T GetNSObject<T> (IntPtr handle) where T : NSObject
		{
			return (T) GetNSObject (handle, typeof (T));
		}

		// The peer of handle if it is a T; else a new wrapper: the class's own managed type when it is a T.
		static NSObject GetNSObject (IntPtr handle, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			Entry e;
			lock (sync)
				objects.TryGetValue (handle, out e);
			if (e != null && e.Peer != null && type.IsInstanceOfType (e.Peer))
				return e.Peer;
			Type wrapper = type;
			for (var c = e == null ? null : e.Class; c != null; c = c.Super)
				if (c.Managed != null && type.IsAssignableFrom (c.Managed)) {
					wrapper = c.Managed;
					break;
				}
			return (NSObject) Activator.CreateInstance (wrapper, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { handle }, null);
		}

		public static object Send (IntPtr receiver, IntPtr selector, params object [] args)
		{
			return Dispatch (receiver, selector, false, args);
		}

		public static T Send<T> (IntPtr receiver, IntPtr selector, params object [] args)
		{
			return (T) ToNative (Dispatch (receiver, selector, false, args), typeof (T));
		}

		public static object SendSuper (IntPtr super, IntPtr selector, params object [] args)
		{
			return Dispatch (super - 8, selector, true, args);
		}

		public static T SendSuper<T> (IntPtr super, IntPtr selector, params object [] args)
		{
			return (T) ToNative (Dispatch (super - 8, selector, true, args), typeof (T));
		}

		// respondsToSelector:
		public static bool RespondsToSelector (IntPtr receiver, string selector)
		{
			Entry e;
			lock (sync)
				objects.TryGetValue (receiver, out e);
			return e != null && ((e.Peer != null && FindManaged (e.Peer.GetType (), selector) != null)
				|| (e.Native != null && Find (e.Native.GetType (), selector, BindingFlags.Instance) != null));
		}

		static object Dispatch (IntPtr receiver, IntPtr selector, bool super, object [] args)
		{
			if (receiver == IntPtr.Zero)
				return null;
			string name = Selector.GetName (selector);
			Entry e;
			lock (sync)
				objects.TryGetValue (receiver, out e);
			if (e == null) {
				var cls = Class.Find (receiver);
				if (cls == null)
					throw new InvalidOperationException ("message " + name + " sent to a released object");
				if (name == "alloc")
					return Alloc (cls, null);
				var cm = cls.NativeType == null ? null : Find (cls.NativeType, name, BindingFlags.Static);
				if (cm == null)
					throw Unrecognized ("+", cls.Name, name);
				return Invoke (null, cm, args);
			}
			if (!super && e.Peer != null) {
				var m = FindManaged (e.Peer.GetType (), name);
				if (m != null)
					return Invoke (e.Peer, m, args);
			}
			if (e.Native != null) {
				var m = Find (e.Native.GetType (), name, BindingFlags.Instance);
				if (m != null)
					return Invoke (e.Native, m, args);
			}
			if (name == "init")
				return receiver;
			throw Unrecognized ("-", e.Class.Name, name);
		}

		static Exception Unrecognized (string kind, string cls, string sel)
		{
			return new InvalidOperationException (kind + "[" + cls + " " + sel + "]: unrecognized selector sent to " + (kind == "+" ? "class" : "instance"));
		}

		static string Export (MethodInfo m)
		{
			var ex = (ExportAttribute) Attribute.GetCustomAttribute (m, typeof (ExportAttribute), false)
				?? (ExportAttribute) Attribute.GetCustomAttribute (m.GetBaseDefinition (), typeof (ExportAttribute), false);
			return ex == null ? null : ex.Selector;
		}

		// The most derived method exporting the selector, unless a binding (wrapper or protocol) declares it:
		// that one only forwards to the native side.
		static MethodInfo FindManaged (Type type, string selector)
		{
			string key = "m " + type.AssemblyQualifiedName + " " + selector;
			lock (methods) {
				MethodInfo found;
				if (methods.TryGetValue (key, out found))
					return found;
			}
			MethodInfo m = null;
			for (var t = type; t != null && t != typeof (NSObject); t = t.BaseType) {
				var reg = (RegisterAttribute) Attribute.GetCustomAttribute (t, typeof (RegisterAttribute), false);
				bool wrapper = reg != null && reg.IsWrapper;
				var exported = Array.Find (t.GetMethods (All | BindingFlags.Instance), c => Export (c) == selector);
				if (exported != null || wrapper) {
					m = wrapper ? null : exported;
					break;
				}
			}
			lock (methods)
				methods [key] = m;
			return m;
		}

		static MethodInfo Find (Type type, string selector, BindingFlags kind)
		{
			for (var t = type; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods (All | kind))
					if (Export (m) == selector)
						return m;
			return null;
		}

		static object Invoke (object target, MethodInfo m, object [] args)
		{
			var ps = m.GetParameters ();
			var a = new object [ps.Length];
			for (int i = 0; i < ps.Length; i++)
				a [i] = ToManaged (i < args.Length ? args [i] : null, ps [i].ParameterType);
			try {
				var r = m.Invoke (target, a);
				return m.ReturnType == typeof (void) ? null : ToNative (r, typeof (object));
			} catch (TargetInvocationException ex) {
				ExceptionDispatchInfo.Capture (ex.InnerException).Throw ();
				throw;
			}
		}

		// A message argument as the receiving method's parameter type.
		static object ToManaged (object v, Type p)
		{
			if (p == typeof (string))
				return v is IntPtr ? NSString.FromHandle ((IntPtr) v) : v;
			if (typeof (NSObject).IsAssignableFrom (p))
				return v is IntPtr ? GetNSObject ((IntPtr) v, p) : v;
			if (p == typeof (nint))
				return (nint) (v is IntPtr ? (long) (IntPtr) v : Convert.ToInt64 (v));
			if (p.IsEnum)
				return Enum.ToObject (p, Convert.ToInt64 (v));
			if (p == typeof (IntPtr))
				return v ?? IntPtr.Zero;
			return v == null ? (p.IsValueType ? Activator.CreateInstance (p) : null) : Convert.ChangeType (v, p);
		}

		// A result as the sender expects it: objects and strings by handle, enums as numbers.
		static object ToNative (object r, Type want)
		{
			if (r is NSObject)
				r = ((NSObject) r).Handle;
			else if (r is string)
				r = NSString.CreateNative ((string) r);
			else if (r is Enum)
				r = Convert.ToInt32 (r);
			if (want == typeof (object))
				return r;
			if (want == typeof (IntPtr))
				return r ?? IntPtr.Zero;
			if (want == typeof (bool))
				return r is bool ? r : r != null && Convert.ToInt64 (r) != 0;
			return r == null ? Activator.CreateInstance (want) : Convert.ChangeType (r, want);
		}
	}
}
