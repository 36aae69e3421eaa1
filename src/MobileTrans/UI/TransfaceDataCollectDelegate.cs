/*
 * Binds a native protocol that the native UI calls into. The constructors create or wrap the
 * native object, and three exported methods are left for the application's subclass to answer.
 * Each constructor records whether the instance's type comes from the same assembly as
 * Transface_Main.Messaging, and that choice decides how init is sent.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MobileTrans.UI {
	/// <summary>
	/// The native UI hands its usage counters to this delegate and asks it where the register and buy windows
	/// were opened from. As a Model, the application's subclass overrides the methods; calling base throws.
	/// </summary>
	[Model]
	[Register ("TransfaceDataCollectDelegate", true)]
	public class TransfaceDataCollectDelegate : NSObject {

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDataCollectDelegate () : base (NSObjectFlag.Empty)
		{
			// True when the runtime type is defined in the binding's own assembly; a subclass from
			// the application's assembly gets false.
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::Transface_Main.Messaging.IntPtr_objc_msgSend (Handle, Selector.Init), "init");
			} else {
				// For such a subclass, init goes to the super implementation, so the native
				// initializer runs instead of a managed override of init.
				InitializeHandle (global::Transface_Main.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDataCollectDelegate (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Any attempt to create this object from an archive ends in InvalidOperationException.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
		}

		/// <summary>
		/// The native side calls by selector, so the Export string must stay as it is; the three
		/// selector parts map in order to target, key and type.
		/// </summary>
		[Export ("collectData:key:type:")]
		public virtual void CollectData (string target, string key, DataCollectType type)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("registerOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace RegisterOrderFrontPlace ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("buyOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace BuyOrderFrontPlace ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
