// Stand-in for MonoMac.AppKit: NSApplication starts the program as the main nib would.
using System;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSApplication
	{
		public static void Init ()
		{
		}

		// Creates the class registered as "AppDelegate" in the program, if one is built; else ends.
		public static void Main (string [] args)
		{
			var asm = Assembly.GetEntryAssembly ();
			var type = asm == null ? null : asm.GetTypes ().FirstOrDefault (t =>
				t.GetCustomAttributes (typeof (RegisterAttribute), false).Cast<RegisterAttribute> ().Any (r => r.Name == "AppDelegate"));
			if (type == null)
				return;
			Activator.CreateInstance (type);
		}
	}
}
