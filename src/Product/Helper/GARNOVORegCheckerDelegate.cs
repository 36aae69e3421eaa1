/*
 * Gives managed code the Objective-C class registered as GARNOVORegCheckerDelegate so that
 * subclasses can receive the RegCheckResult:message: callback. Each constructor records whether
 * this type sits in the same assembly as the Messaging helpers.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Product.Helper {
	[Model]
	[Register ("GARNOVORegCheckerDelegate", true)]
	public class GARNOVORegCheckerDelegate : NSObject {

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public GARNOVORegCheckerDelegate () : base (NSObjectFlag.Empty)
		{
			// A subclass from another assembly makes this false, so init goes to the superclass
			// instead of to the object itself.
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSend (Handle, Selector.Init), "init");
			} else {
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public GARNOVORegCheckerDelegate (NSCoder coder) : base (NSObjectFlag.Empty) {
			// Decoding from an archive is refused, and any attempt throws.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public GARNOVORegCheckerDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public GARNOVORegCheckerDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
		}

		[Export ("RegCheckResult:message:")]
		public virtual void Message (GARNOVORegCheckResult result, string message)
		{
			// The base version throws, so a subclass must override Message and must not call base.
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
