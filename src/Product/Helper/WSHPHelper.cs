/*
 * Binds the native Objective-C class registered as WSHPHelper to managed code through MonoMac.
 * Each method or accessor checks its managed arguments and converts them to native values. It then
 * sends one Objective-C message whose selector was resolved once per type, frees the temporary
 * native strings and converts any return value back. Object-valued properties keep their latest
 * managed wrapper in private fields, which Dispose clears once the native handle is gone.
 */
using System;
using System.ComponentModel;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
namespace Product.Helper {
	[Register("WSHPHelper", true)]
	public class WSHPHelper : NSObject {
		/// <summary>
		/// Selector handles like this one are looked up once, when the type is initialized, and
		/// reused by every call that sends that message.
		/// </summary>
		static readonly IntPtr selShareHandle = Selector.GetHandle ("share");
		
		/// <summary>
		/// Native class pointer found by the name given in the Register attribute; Share sends its
		/// message to this pointer rather than to an instance.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("WSHPHelper");
		
		/// <summary>
		/// Creates and initializes a native instance: init goes to this.Handle, and
		/// InitializeHandle adopts whatever pointer init returns, which Objective-C allows to
		/// differ from the receiver.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public WSHPHelper () : base (NSObjectFlag.Empty)
		{
			// True when the runtime type comes from the same assembly as the Messaging helper; a
			// subclass from another assembly gets false, so its calls go through objc_msgSendSuper
			// to the native superclass method instead of dispatching back into its own exported
			// overrides.
			IsDirectBinding = GetType ().Assembly == ProductHelper_new.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (ProductHelper_new.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}
		
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public WSHPHelper (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Restoring an archived instance is not supported through this binding, so this
			// constructor always throws.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}
		
		/// <summary>
		/// Lets a derived constructor run the base NSObject setup without this class sending init;
		/// only IsDirectBinding is set here.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public WSHPHelper (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == ProductHelper_new.Messaging.this_assembly;
		}
		
		/// <summary>
		/// Wraps an already existing native instance without sending init; Runtime.GetNSObject
		/// takes this path when a pointer, such as the one Share returns, has no managed wrapper
		/// yet.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public WSHPHelper (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == ProductHelper_new.Messaging.this_assembly;
		}
		
		/// <summary>
		/// Returns the pointer cached in class_ptr instead of looking the class up on each access.
		/// </summary>
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}
		
		static readonly IntPtr selAutoCreatedIncreaseDataCollectKey_Handle = Selector.GetHandle ("autoCreatedIncreaseDataCollect:key:");
		
		[Export ("autoCreatedIncreaseDataCollect:key:")]
		public virtual void AutoCreatedIncreaseDataCollect (string target, string key)
		{
			// Both arguments are checked before any native string exists, so a null argument
			// throws without leaving a native string behind.
			if (target == null)
				throw new ArgumentNullException ("target");
			if (key == null)
				throw new ArgumentNullException ("key");
			// CreateNative makes a native NSString from each managed string; both stay owned by
			// this method until released below.
			IntPtr nsstr = NSString.CreateNative (target);
			IntPtr nsstr2 = NSString.CreateNative (key);
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selAutoCreatedIncreaseDataCollectKey_Handle, nsstr, nsstr2);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selAutoCreatedIncreaseDataCollectKey_Handle, nsstr, nsstr2);
			}
			// Released only after the message returns, since the native method receives both
			// strings for the duration of the call.
			NSString.ReleaseNative (nsstr);
			NSString.ReleaseNative (nsstr2);
		}
		
		static readonly IntPtr selCommIncreaseDataCollectKey_Handle = Selector.GetHandle ("commIncreaseDataCollect:key:");
		
		/// <summary>
		/// Same check, convert, send and release sequence as AutoCreatedIncreaseDataCollect, but
		/// sending commIncreaseDataCollect:key:.
		/// </summary>
		[Export ("commIncreaseDataCollect:key:")]
		public virtual void CommIncreaseDataCollect (string target, string key)
		{
			if (target == null)
				throw new ArgumentNullException ("target");
			if (key == null)
				throw new ArgumentNullException ("key");
			IntPtr nsstr = NSString.CreateNative (target);
			IntPtr nsstr2 = NSString.CreateNative (key);
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selCommIncreaseDataCollectKey_Handle, nsstr, nsstr2);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selCommIncreaseDataCollectKey_Handle, nsstr, nsstr2);
			}
			NSString.ReleaseNative (nsstr);
			NSString.ReleaseNative (nsstr2);
		}
		
		static readonly IntPtr selCustomStringDataCollectValue_Handle = Selector.GetHandle ("customStringDataCollect:value:");
		
		/// <summary>
		/// Same sequence with selector customStringDataCollect:value:; here the second argument is
		/// named value, and a null in either throws ArgumentNullException.
		/// </summary>
		[Export ("customStringDataCollect:value:")]
		public virtual void CustomStringDataCollect (string target, string value)
		{
			if (target == null)
				throw new ArgumentNullException ("target");
			if (value == null)
				throw new ArgumentNullException ("value");
			IntPtr nsstr = NSString.CreateNative (target);
			IntPtr nsstr2 = NSString.CreateNative (value);
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selCustomStringDataCollectValue_Handle, nsstr, nsstr2);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selCustomStringDataCollectValue_Handle, nsstr, nsstr2);
			}
			NSString.ReleaseNative (nsstr);
			NSString.ReleaseNative (nsstr2);
		}
		
		static readonly IntPtr selDirectUploadData = Selector.GetHandle ("directUploadData");
		
		/// <summary>
		/// Takes no arguments, so there is nothing to marshal or release; the branches differ only
		/// in direct versus superclass send.
		/// </summary>
		[Export ("directUploadData")]
		public virtual void DirectUploadData ()
		{
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend (this.Handle, selDirectUploadData);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper (this.SuperHandle, selDirectUploadData);
			}
		}
		
		static readonly IntPtr selLocalRegisterEmail_Handle = Selector.GetHandle ("localRegisterEmail:");
		
		/// <summary>
		/// Single-string form of the same pattern: null check, one NSString, send
		/// localRegisterEmail:, release.
		/// </summary>
		[Export ("localRegisterEmail:")]
		public virtual void LocalRegisterEmail (string email)
		{
			if (email == null)
				throw new ArgumentNullException ("email");
			IntPtr nsstr = NSString.CreateNative (email);
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend_IntPtr (this.Handle, selLocalRegisterEmail_Handle, nsstr);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selLocalRegisterEmail_Handle, nsstr);
			}
			NSString.ReleaseNative (nsstr);
		}
		
		static readonly IntPtr selRegCheckVersionEmailLangIDCheckType_Handle = Selector.GetHandle ("RegCheck:version:email:langID:checkType:");
		
		/// <summary>
		/// Sends four NSStrings plus the check type as a plain int, so CheckAfterRegister goes
		/// across as 1 because it aliases rCheckOnRegister, and returns the native BOOL as a bool.
		/// </summary>
		[Export ("RegCheck:version:email:langID:checkType:")]
		public virtual bool RegCheck (string productID, string version, string email, string langID, GARNOVORegCheckType checkType)
		{
			if (productID == null)
				throw new ArgumentNullException ("productID");
			if (version == null)
				throw new ArgumentNullException ("version");
			if (email == null)
				throw new ArgumentNullException ("email");
			if (langID == null)
				throw new ArgumentNullException ("langID");
			IntPtr nsstr = NSString.CreateNative (productID);
			IntPtr nsstr2 = NSString.CreateNative (version);
			IntPtr nsstr3 = NSString.CreateNative (email);
			IntPtr nsstr4 = NSString.CreateNative (langID);
			// The result is held here so all four native strings are released before returning,
			// whichever branch produced it.
			bool ret2;
			if (IsDirectBinding) {
				ret2 = ProductHelper_new.Messaging.bool_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_int (this.Handle, selRegCheckVersionEmailLangIDCheckType_Handle, nsstr, nsstr2, nsstr3, nsstr4, (int)checkType);
			} else {
				ret2 = ProductHelper_new.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_int (this.SuperHandle, selRegCheckVersionEmailLangIDCheckType_Handle, nsstr, nsstr2, nsstr3, nsstr4, (int)checkType);
			}
			NSString.ReleaseNative (nsstr);
			NSString.ReleaseNative (nsstr2);
			NSString.ReleaseNative (nsstr3);
			NSString.ReleaseNative (nsstr4);
			return ret2;
		}
		
		/// <summary>
		/// Static, so share goes to the class pointer and IsDirectBinding plays no part;
		/// GetNSObject returns the existing wrapper for the returned pointer or builds one through
		/// the IntPtr constructor.
		/// </summary>
		[Export ("share")]
		public static WSHPHelper Share ()
		{
			return Runtime.GetNSObject<WSHPHelper> (ProductHelper_new.Messaging.IntPtr_objc_msgSend (class_ptr, selShareHandle));
		}
		
		static readonly IntPtr selStartHelperHandle = Selector.GetHandle ("startHelper");
		
		/// <summary>
		/// Sends startHelper with no arguments; StopHelper below follows the identical pattern with
		/// its own selector.
		/// </summary>
		[Export ("startHelper")]
		public virtual void StartHelper ()
		{
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend (this.Handle, selStartHelperHandle);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStartHelperHandle);
			}
		}
		
		static readonly IntPtr selStopHelperHandle = Selector.GetHandle ("stopHelper");
		
		[Export ("stopHelper")]
		public virtual void StopHelper ()
		{
			if (IsDirectBinding) {
				ProductHelper_new.Messaging.void_objc_msgSend (this.Handle, selStopHelperHandle);
			} else {
				ProductHelper_new.Messaging.void_objc_msgSendSuper (this.SuperHandle, selStopHelperHandle);
			}
		}
		
		static readonly IntPtr selSetDataCollectPID_Handle = Selector.GetHandle ("setDataCollectPID:");
		
		/// <summary>
		/// Write-only: only a setter is bound, and a null value is rejected before any native
		/// string is created.
		/// </summary>
		public virtual string DataCollectPID {
			[Export ("setDataCollectPID:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				IntPtr nsstr = NSString.CreateNative (value);
				if (IsDirectBinding) {
					ProductHelper_new.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDataCollectPID_Handle, nsstr);
				} else {
					ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDataCollectPID_Handle, nsstr);
				}
				NSString.ReleaseNative (nsstr);
			}
		}
		
		static readonly IntPtr selSetIsTestEnvionment_Handle = Selector.GetHandle ("setIsTestEnvionment:");
		
		/// <summary>
		/// Write-only boolean passed straight as the message argument; reading goes through the
		/// separately bound IsTestEnvironment getter, which sends its own selector.
		/// </summary>
		public virtual bool IsTestEnvionment {
			[Export ("setIsTestEnvionment:")]
			set {
				if (IsDirectBinding) {
					ProductHelper_new.Messaging.void_objc_msgSend_bool (this.Handle, selSetIsTestEnvionment_Handle, value);
				} else {
					ProductHelper_new.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsTestEnvionment_Handle, value);
				}
			}
		}
		
		static readonly IntPtr selIsTestEnvironmentHandle = Selector.GetHandle ("isTestEnvironment");
		
		public virtual bool IsTestEnvironment {
			[Export ("isTestEnvironment")]
			get {
				if (IsDirectBinding) {
					return ProductHelper_new.Messaging.bool_objc_msgSend (this.Handle, selIsTestEnvironmentHandle);
				} else {
					return ProductHelper_new.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsTestEnvironmentHandle);
				}
			}
		}
		
		static readonly IntPtr selNetErrorPagePathHandle = Selector.GetHandle ("netErrorPagePath");
		
		/// <summary>
		/// Read-only; NSString.FromHandle converts the returned native string into a managed string
		/// on every access, with no caching.
		/// </summary>
		public virtual string NetErrorPagePath {
			[Export ("netErrorPagePath")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (ProductHelper_new.Messaging.IntPtr_objc_msgSend (this.Handle, selNetErrorPagePathHandle));
				} else {
					return NSString.FromHandle (ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selNetErrorPagePathHandle));
				}
			}
		}
		
		static readonly IntPtr selProductCollectStatusHandle = Selector.GetHandle ("productCollectStatus");
		
		static readonly IntPtr selSetProductCollectStatus_Handle = Selector.GetHandle ("setProductCollectStatus:");
		
		/// <summary>
		/// Read-write boolean using two selectors, productCollectStatus for the getter and
		/// setProductCollectStatus: for the setter.
		/// </summary>
		public virtual bool ProductCollectStatus {
			[Export ("productCollectStatus")]
			get {
				if (IsDirectBinding) {
					return ProductHelper_new.Messaging.bool_objc_msgSend (this.Handle, selProductCollectStatusHandle);
				} else {
					return ProductHelper_new.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selProductCollectStatusHandle);
				}
			}
			[Export ("setProductCollectStatus:")]
			set {
				if (IsDirectBinding) {
					ProductHelper_new.Messaging.void_objc_msgSend_bool (this.Handle, selSetProductCollectStatus_Handle, value);
				} else {
					ProductHelper_new.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetProductCollectStatus_Handle, value);
				}
			}
		}
		
		static readonly IntPtr selSetRegCheckDelegate_Handle = Selector.GetHandle ("setRegCheckDelegate:");

		/// <summary>
		/// Write-only; the native object receives value.Handle, and the managed wrapper is also
		/// kept in __mt_RegCheckDelegate_var so it stays reachable while this object holds it. A
		/// null value throws, so the delegate cannot be cleared here.
		/// </summary>
		public virtual GARNOVORegCheckerDelegate RegCheckDelegate {
			[Export ("setRegCheckDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					ProductHelper_new.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetRegCheckDelegate_Handle, value.Handle);
				} else {
					ProductHelper_new.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetRegCheckDelegate_Handle, value.Handle);
				}
				__mt_RegCheckDelegate_var = value;
			}
		}
		
		static readonly IntPtr selRegSuiteInfoHandle = Selector.GetHandle ("regSuiteInfo");

		/// <summary>
		/// Each read sends regSuiteInfo again, wraps the returned pointer through GetNSObject and
		/// overwrites __mt_RegSuiteInfo_var with that wrapper.
		/// </summary>
		public virtual WSHPSuiteInfo RegSuiteInfo {
			[Export ("regSuiteInfo")]
			get {
				WSHPSuiteInfo ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<WSHPSuiteInfo> (ProductHelper_new.Messaging.IntPtr_objc_msgSend (this.Handle, selRegSuiteInfoHandle));
				} else {
					ret = Runtime.GetNSObject<WSHPSuiteInfo> (ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegSuiteInfoHandle));
				}
				__mt_RegSuiteInfo_var = ret;
				return ret;
			}
		}
		
		static readonly IntPtr selSetTipsEnable_Handle = Selector.GetHandle ("setTipsEnable:");
		
		public virtual bool TipsEnable {
			[Export ("setTipsEnable:")]
			set {
				if (IsDirectBinding) {
					ProductHelper_new.Messaging.void_objc_msgSend_bool (this.Handle, selSetTipsEnable_Handle, value);
				} else {
					ProductHelper_new.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetTipsEnable_Handle, value);
				}
			}
		}
		
		static readonly IntPtr selUnRegSuiteInfoHandle = Selector.GetHandle ("unRegSuiteInfo");
		
		/// <summary>
		/// Mirrors RegSuiteInfo with selector unRegSuiteInfo, caching its latest result in
		/// __mt_UnRegSuiteInfo_var.
		/// </summary>
		public virtual WSHPSuiteInfo UnRegSuiteInfo {
			[Export ("unRegSuiteInfo")]
			get {
				WSHPSuiteInfo ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<WSHPSuiteInfo> (ProductHelper_new.Messaging.IntPtr_objc_msgSend (this.Handle, selUnRegSuiteInfoHandle));
				} else {
					ret = Runtime.GetNSObject<WSHPSuiteInfo> (ProductHelper_new.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUnRegSuiteInfoHandle));
				}
				__mt_UnRegSuiteInfo_var = ret;
				return ret;
			}
		}
		
		/// <summary>
		/// The base dispose runs first; cached wrappers are dropped only if it left Handle at
		/// IntPtr.Zero, so a still-live native object keeps its references.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			if (Handle == IntPtr.Zero) {
				__mt_RegCheckDelegate_var = null;
				__mt_RegSuiteInfo_var = null;
				__mt_UnRegSuiteInfo_var = null;
			}
		}
		
		/// <summary>
		/// Typed as object; these fields only hold managed references set by the accessors above
		/// and cleared by Dispose.
		/// </summary>
		object __mt_RegCheckDelegate_var;
		
		object __mt_RegSuiteInfo_var;
		
		object __mt_UnRegSuiteInfo_var;
	}
}
