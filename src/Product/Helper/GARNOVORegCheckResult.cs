/*
 * Int-backed result codes 0 to 3, plus three aliases that reuse the values of rOK, rError and
 * rQuit.
 */
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
namespace Product.Helper {
	public enum GARNOVORegCheckResult : int {
		rOK,
		rWarning,
		rError,
		rQuit,
		GARNOVOCheckRegistedSucc = rOK,
		GARNOVOCheckRegistFail = rError,
		GARNOVOCheckRealtimeNetShut = rQuit,
	}
}
