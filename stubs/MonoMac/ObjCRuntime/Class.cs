// Stand-in for MonoMac.ObjCRuntime.Class (objc_getClass) and the class list of the Objective-C runtime:
// classes registered by name. A class knows the managed type registered under its name ([Register]; a
// managed type without it is registered under its full name), whether that type only wraps the native
// class, the stand-in native class (a NativeObject subclass registered under the same name, from this
// assembly or the Frameworks stand-ins) and its superclass.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public class Class
	{
		internal class Info
		{
			public string Name;
			public IntPtr Handle;
			public Type Managed;
			public bool Wrapper;
			public Type Native;
			public Info Super;

			public Type NativeType {
				get { return Native ?? (Super == null ? null : Super.NativeType); }
			}
		}

		static readonly object sync = new object ();
		static readonly Dictionary<string, Info> byName = new Dictionary<string, Info> ();
		static readonly Dictionary<IntPtr, Info> byHandle = new Dictionary<IntPtr, Info> ();
		static readonly HashSet<Assembly> registered = new HashSet<Assembly> ();
		static readonly bool loaded = RegisterLoaded ();

		readonly Info info;

		public Class (string name)
		{
			info = Lookup (name);
		}

		public Class (IntPtr handle)
		{
			info = Find (handle);
		}

		public Class (Type type)
		{
			info = ForType (type);
		}

		public IntPtr Handle {
			get { return info == null ? IntPtr.Zero : info.Handle; }
		}

		public string Name {
			get { return info == null ? null : info.Name; }
		}

		public static IntPtr GetHandle (string name)
		{
			return Lookup (name).Handle;
		}

		public static IntPtr GetHandle (Type type)
		{
			return ForType (type).Handle;
		}

		internal static Info Lookup (string name)
		{
			lock (sync) {
				Info info;
				if (!byName.TryGetValue (name, out info)) {
					info = new Info { Name = name, Handle = Runtime.NewHandle () };
					byName [name] = info;
					byHandle [info.Handle] = info;
				}
				return info;
			}
		}

		internal static Info Find (IntPtr handle)
		{
			lock (sync) {
				Info info;
				return byHandle.TryGetValue (handle, out info) ? info : null;
			}
		}

		// The class of a managed type; the stand-in's own Foundation/AppKit types keep their short names.
		internal static Info ForType (Type type)
		{
			var reg = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
			string name = reg != null && reg.Name != null ? reg.Name : type.Assembly == typeof (Class).Assembly ? type.Name : type.FullName;
			var info = Lookup (name);
			lock (sync) {
				if (info.Managed != null)
					return info;
				info.Managed = type;
				info.Wrapper = reg != null && reg.IsWrapper;
			}
			if (type != typeof (NSObject) && typeof (NSObject).IsAssignableFrom (type.BaseType))
				info.Super = ForType (type.BaseType);
			return info;
		}

		// As NSApplication.Init registers the program's classes: every type marked [Register] in an
		// assembly that uses MonoMac, and the stand-in native classes.
		internal static void Register (Assembly assembly)
		{
			lock (sync) {
				if (!registered.Add (assembly))
					return;
			}
			foreach (var type in assembly.GetTypes ()) {
				var reg = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
				if (reg == null || reg.Name == null)
					continue;
				if (typeof (NativeObject).IsAssignableFrom (type))
					Lookup (reg.Name).Native = type;
				else if (typeof (NSObject).IsAssignableFrom (type))
					ForType (type);
			}
		}

		static bool RegisterLoaded ()
		{
			AppDomain.CurrentDomain.AssemblyLoad += (s, e) => RegisterIfUser (e.LoadedAssembly);
			try {
				Assembly.Load ("Frameworks");
			} catch (System.IO.IOException) {
			}
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ())
				RegisterIfUser (assembly);
			return true;
		}

		static void RegisterIfUser (Assembly assembly)
		{
			if (assembly.IsDynamic)
				return;
			if (assembly == typeof (Class).Assembly || assembly.GetReferencedAssemblies ().Any (n => n.Name == "MonoMac"))
				Register (assembly);
		}
	}
}
