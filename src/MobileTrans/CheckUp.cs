/*
 * Binds two native functions in checkuplib.dylib, loaded from the executable's own folder, that
 * start and stop a crash reporter using the C calling convention.
 */
using System.Runtime.InteropServices;

namespace MobileTrans
{
	public static class CheckUp
	{
		[DllImport("@executable_path/checkuplib.dylib", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void runCrashReporter();
		
		[DllImport("@executable_path/checkuplib.dylib", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void stopCrashReporter();
	}
}
