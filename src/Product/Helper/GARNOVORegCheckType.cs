/*
 * Int-backed check-type codes 0 and 1, each also reachable through a second alias name.
 */
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
namespace Product.Helper {
	public enum GARNOVORegCheckType : int {
		RcCheckOnStart,
		rCheckOnRegister,
		CheckFirst = RcCheckOnStart,
		CheckAfterRegister = rCheckOnRegister,
	}
}
