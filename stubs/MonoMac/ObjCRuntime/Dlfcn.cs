// Stand-in for MonoMac.ObjCRuntime.Dlfcn: the native frameworks are not on this machine (their classes are
// the managed stand-ins in stubs/Frameworks), so dlopen loads nothing and reports the load as failed.
using System;

namespace MonoMac.ObjCRuntime
{
	public static class Dlfcn
	{
		public static IntPtr dlopen (string path, int mode)
		{
			return IntPtr.Zero;
		}
	}
}
