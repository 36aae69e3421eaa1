// Stand-in for MonoMac.ObjCRuntime: no Objective-C runtime exists here; libraries are not loaded.
using System;

namespace MonoMac.ObjCRuntime
{
	public static class Dlfcn
	{
		// Native frameworks are not there on this machine: report the load as failed, as dlopen does.
		public static IntPtr dlopen (string path, int mode)
		{
			return IntPtr.Zero;
		}
	}
}
