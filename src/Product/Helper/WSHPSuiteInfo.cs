/*
 * Wraps the Objective-C class WSHPSuiteInfo, which holds a URL string, a width and a height. No
 * managed fields store these values; each one is read back through an Objective-C message.
 * Selector and class handles are looked up once into static fields and reused by every call. Each
 * constructor and getter sends either to the object itself or to its superclass. The choice
 * depends on IsDirectBinding, which is set when the object is built.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Product.Helper {
	[Register ("WSHPSuiteInfo", true)]
	public class WSHPSuiteInfo : NSObject {
		private static readonly IntPtr selHeightHandle = Selector.GetHandle ("height");

		private static readonly IntPtr selInitWithDateWidthHeight_Handle = Selector.GetHandle ("initWithDate:width:height:");

		private static readonly IntPtr selURLHandle = Selector.GetHandle ("URL");

		private static readonly IntPtr selWidthHandle = Selector.GetHandle ("width");

		/// <summary>
		/// ClassHandle returns this so the runtime ties the managed type to the native
		/// WSHPSuiteInfo class.
		/// </summary>
		private static readonly IntPtr class_ptr = Class.GetHandle ("WSHPSuiteInfo");

		private const string selHeight = "height";
		/// <summary>
		/// This name is passed to InitializeHandle to identify which init call produced the handle.
		/// </summary>
		private const string selInitWithDateWidthHeight_ = "initWithDate:width:height:";
		private const string selURL = "URL";
		private const string selWidth = "width";

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public WSHPSuiteInfo () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSend (Handle, Selector.Init), "init");
			} else {
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public WSHPSuiteInfo (NSCoder coder) : base (NSObjectFlag.Empty) {
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public WSHPSuiteInfo (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public WSHPSuiteInfo (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
		}

		[Export ("initWithDate:width:height:")]
		public WSHPSuiteInfo (string url, int w, int h) : base (NSObjectFlag.Empty)
		{
			// A null url is rejected before any native string is created, so nothing has to be
			// released on that path.
			if (url == null)
				throw new ArgumentNullException ("url");
			// The native string is created here and released only after the init message returns.
			IntPtr ns = NSString.CreateNative (url);
			IsDirectBinding = GetType ().Assembly == global::ProductHelper_new.Messaging.this_assembly;
			if (IsDirectBinding) {
				// The url goes to initWithDate:width:height: as its first argument, and w and h
				// are its two int arguments.
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSend_IntPtr_int_int (this.Handle, selInitWithDateWidthHeight_Handle, ns, w, h), selInitWithDateWidthHeight_);
			} else {
				InitializeHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper_IntPtr_int_int (this.SuperHandle, selInitWithDateWidthHeight_Handle, ns, w, h), selInitWithDateWidthHeight_);
			}
			NSString.ReleaseNative (ns);
		}

		public override IntPtr ClassHandle { get { return class_ptr; } }

		public virtual int Height {
			[Export ("height")]
			get {
				if (IsDirectBinding) {
					// Each read asks the native object again, and no value is cached on the
					// managed side.
					return global::ProductHelper_new.Messaging.int_objc_msgSend (this.Handle, selHeightHandle);
				} else {
					return global::ProductHelper_new.Messaging.int_objc_msgSendSuper (this.SuperHandle, selHeightHandle);
				}
			}
		}

		public virtual string URL {
			[Export ("URL")]
			get {
				if (IsDirectBinding) {
					// The returned native string handle is turned into a managed string on every
					// read.
					return NSString.FromHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSend (this.Handle, selURLHandle));
				} else {
					return NSString.FromHandle (global::ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selURLHandle));
				}
			}
		}

		public virtual int Width {
			[Export ("width")]
			get {
				if (IsDirectBinding) {
					// Works the same way as Height, with the width selector.
					return global::ProductHelper_new.Messaging.int_objc_msgSend (this.Handle, selWidthHandle);
				} else {
					return global::ProductHelper_new.Messaging.int_objc_msgSendSuper (this.SuperHandle, selWidthHandle);
				}
			}
		}
	}
}
