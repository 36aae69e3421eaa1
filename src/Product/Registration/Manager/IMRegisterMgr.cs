/*
 * Exposes the native Objective-C class IMRegisterMgr to C#, with one managed method per native
 * selector. Each method turns its managed arguments into native pointers, sends the message
 * through RegisterMgr.Messaging and wraps the result back into a managed value. Every constructor
 * sets IsDirectBinding, and every call checks it. When it is true the message goes straight to
 * Handle; when false it goes through objc_msgSendSuper on SuperHandle, so a managed subclass in
 * another assembly reaches the native implementation rather than its own override. The selector
 * and class handles are static and are resolved once for the whole type.
 */
namespace Product.Registration.Manager {
	using System;
	using System.ComponentModel;
	using MonoMac.Foundation;
	using MonoMac.ObjCRuntime;

	/// <summary>
	/// The true flag marks this type as a wrapper around an existing native class of that name,
	/// rather than a new class exported to Objective-C.
	/// </summary>
	[Register ("IMRegisterMgr", true)]
	public class IMRegisterMgr : NSObject {

		/// <summary>
		/// Each selector handle is looked up once when the type initializes, so calls pass a cached
		/// pointer. The string must match the native selector exactly, colons included, or the
		/// object receives an unrecognized selector.
		/// </summary>
		const string selIncreaseUsedCountForKey_ = "increaseUsedCountForKey:";
		static readonly IntPtr selIncreaseUsedCountForKey_Handle = Selector.GetHandle ("increaseUsedCountForKey:");

		const string selInitLimitCoutForKey_ = "initLimitCout:forKey:";
		static readonly IntPtr selInitLimitCoutForKey_Handle = Selector.GetHandle ("initLimitCout:forKey:");

		const string selIsRegistered = "isRegistered";
		static readonly IntPtr selIsRegisteredHandle = Selector.GetHandle ("isRegistered");

		const string selIsValidDatetime = "isValidDatetime";
		static readonly IntPtr selIsValidDatetimeHandle = Selector.GetHandle ("isValidDatetime");

		const string selLimitDate = "limitDate";
		static readonly IntPtr selLimitDateHandle = Selector.GetHandle ("limitDate");

		const string selLoadKeyPid_ = "loadKey:pid:";
		static readonly IntPtr selLoadKeyPid_Handle = Selector.GetHandle ("loadKey:pid:");

		const string selRegEmail = "regEmail";
		static readonly IntPtr selRegEmailHandle = Selector.GetHandle ("regEmail");

		const string selRegisterEmailSn_ = "registerEmail:sn:";
		static readonly IntPtr selRegisterEmailSn_Handle = Selector.GetHandle ("registerEmail:sn:");

		const string selRegSN = "regSN";
		static readonly IntPtr selRegSNHandle = Selector.GetHandle ("regSN");

		const string selRemainCountForKey_ = "remainCountForKey:";
		static readonly IntPtr selRemainCountForKey_Handle = Selector.GetHandle ("remainCountForKey:");

		const string selRemainDays = "remainDays";
		static readonly IntPtr selRemainDaysHandle = Selector.GetHandle ("remainDays");

		const string selSetLimitDatetime_ = "SetLimitDatetime:";
		static readonly IntPtr selSetLimitDatetime_Handle = Selector.GetHandle ("SetLimitDatetime:");

		const string selSetOutDays_ = "SetOutDays:";
		static readonly IntPtr selSetOutDays_Handle = Selector.GetHandle ("SetOutDays:");

		const string selSetUserObjectForKey_ = "setUserObject:forKey:";
		static readonly IntPtr selSetUserObjectForKey_Handle = Selector.GetHandle ("setUserObject:forKey:");

		const string selUserObjectForKey_ = "userObjectForKey:";
		static readonly IntPtr selUserObjectForKey_Handle = Selector.GetHandle ("userObjectForKey:");

		const string selVerifySNSn_ = "verifySN:sn:";
		static readonly IntPtr selVerifySNSn_Handle = Selector.GetHandle ("verifySN:sn:");

		/// <summary>
		/// Resolved by name from the Objective-C runtime. ClassHandle hands it to NSObject so that
		/// new instances are allocated as this native class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("IMRegisterMgr");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[Export ("init")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public IMRegisterMgr () : base (NSObjectFlag.Empty)
		{
			// The flag is true only when the runtime type lives in the same assembly as Messaging,
			// which means it is this class itself. A subclass declared elsewhere gets false, and
			// every later call then dispatches to the superclass.
			IsDirectBinding = GetType ().Assembly == RegisterMgr.Messaging.this_assembly;
			if (IsDirectBinding) {
				// The pointer returned by native init becomes this wrapper's Handle.
				// InitializeHandle takes the "init" name for error reporting if that pointer is
				// null.
				InitializeHandle (RegisterMgr.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (RegisterMgr.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}
		
		[Export ("initWithCoder:")]
		[EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
		public IMRegisterMgr (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Always throws, so instances can never be rebuilt from an archive.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}
		
		/// <summary>
		/// Allocates without running native init, letting a derived class call its own initializer
		/// afterwards.
		/// </summary>
		[EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
		public IMRegisterMgr (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == RegisterMgr.Messaging.this_assembly;
		}
		
		/// <summary>
		/// Wraps a native object that already exists, for example one returned from a message send,
		/// instead of creating a new one.
		/// </summary>
		[EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
		public IMRegisterMgr (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == RegisterMgr.Messaging.this_assembly;
		}

		[Export ("increaseUsedCountForKey:")]
		public virtual void IncreaseUsedCountForKey (string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			// The temporary NSString belongs to this method and is released right after the send.
			// The native side must retain it if it keeps the key.
			var nsstringkey = NSString.CreateNative (key);
			if (IsDirectBinding) {
				RegisterMgr.Messaging.void_objc_msgSend_IntPtr (this.Handle, selIncreaseUsedCountForKey_Handle, nsstringkey);
			} else {
				RegisterMgr.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selIncreaseUsedCountForKey_Handle, nsstringkey);
			}
			NSString.ReleaseNative (nsstringkey);
		}

		/// <summary>
		/// The count travels by value as an int alongside the key.
		/// </summary>
		[Export ("initLimitCout:forKey:")]
		public virtual void InitLimitCout (int count, string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			var nsstringkey = NSString.CreateNative (key);
			if (IsDirectBinding) {
				RegisterMgr.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selInitLimitCoutForKey_Handle, count, nsstringkey);
			} else {
				RegisterMgr.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selInitLimitCoutForKey_Handle, count, nsstringkey);
			}
			NSString.ReleaseNative (nsstringkey);
		}

		[Export ("isRegistered")]
		public virtual bool IsRegistered ()
		{
			if (IsDirectBinding) {
				// The native BOOL result is marshalled straight to a managed bool.
				return RegisterMgr.Messaging.bool_objc_msgSend (this.Handle, selIsRegisteredHandle);
			} else {
				return RegisterMgr.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsRegisteredHandle);
			}
		}

		[Export ("isValidDatetime")]
		public virtual bool IsValidDatetime ()
		{
			if (IsDirectBinding) {
				return RegisterMgr.Messaging.bool_objc_msgSend (this.Handle, selIsValidDatetimeHandle);
			} else {
				return RegisterMgr.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsValidDatetimeHandle);
			}
		}

		[Export ("limitDate")]
		public virtual NSDate LimitDate ()
		{
			if (IsDirectBinding) {
				// Runtime.GetNSObject reuses an existing wrapper for the returned pointer or
				// creates one, and gives null when native returns nil.
				return Runtime.GetNSObject<NSDate> (RegisterMgr.Messaging.IntPtr_objc_msgSend (this.Handle, selLimitDateHandle));
			} else {
				return Runtime.GetNSObject<NSDate> (RegisterMgr.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLimitDateHandle));
			}
		}

		[Export ("loadKey:pid:")]
		public virtual bool LoadKey (string key, string pid)
		{
			// Both arguments are checked before any native string is created, so a null pid throws
			// without leaving a key string allocated.
			if (key == null)
				throw new ArgumentNullException ("key");
			if (pid == null)
				throw new ArgumentNullException ("pid");
			var nsstringkey = NSString.CreateNative (key);
			var nsstringpid = NSString.CreateNative (pid);
			// The result is held in a local so that both native strings can be released before
			// returning.
			bool res;
			if (IsDirectBinding) {
				res = RegisterMgr.Messaging.bool_objc_msgSend_IntPtr_IntPtr (this.Handle, selLoadKeyPid_Handle, nsstringkey, nsstringpid);
			} else {
				res = RegisterMgr.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selLoadKeyPid_Handle, nsstringkey, nsstringpid);
			}
			NSString.ReleaseNative (nsstringkey);
			NSString.ReleaseNative (nsstringpid);
			return res;
		}

		[Export ("regEmail")]
		public virtual string RegEmail ()
		{
			if (IsDirectBinding) {
				// NSString.FromHandle copies the native string into a managed string and returns
				// null for nil.
				return NSString.FromHandle (RegisterMgr.Messaging.IntPtr_objc_msgSend (this.Handle, selRegEmailHandle));
			} else {
				return NSString.FromHandle (RegisterMgr.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegEmailHandle));
			}
		}

		[Export ("registerEmail:sn:")]
		public virtual bool RegisterEmail (string email, string sn)
		{
			if (email == null)
				throw new ArgumentNullException ("email");
			if (sn == null)
				throw new ArgumentNullException ("sn");
			// The email and sn strings are converted in argument order and passed in the same
			// order the selector's labels list them.
			var nsstringemail = NSString.CreateNative (email);
			var nsstringsn = NSString.CreateNative (sn);
			bool res;
			if (IsDirectBinding) {
				res = RegisterMgr.Messaging.bool_objc_msgSend_IntPtr_IntPtr (this.Handle, selRegisterEmailSn_Handle, nsstringemail, nsstringsn);
			} else {
				res = RegisterMgr.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selRegisterEmailSn_Handle, nsstringemail, nsstringsn);
			}
			NSString.ReleaseNative (nsstringemail);
			NSString.ReleaseNative (nsstringsn);
			return res;
		}

		[Export ("regSN")]
		public virtual string RegSN ()
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (RegisterMgr.Messaging.IntPtr_objc_msgSend (this.Handle, selRegSNHandle));
			} else {
				return NSString.FromHandle (RegisterMgr.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegSNHandle));
			}
		}

		/// <summary>
		/// Sends the key and returns the native int result unchanged, after releasing the temporary
		/// key string.
		/// </summary>
		[Export ("remainCountForKey:")]
		public virtual int RemainCountForKey (string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			var nsstringkey = NSString.CreateNative (key);
			int res;
			if (IsDirectBinding) {
				res = RegisterMgr.Messaging.int_objc_msgSend_IntPtr (this.Handle, selRemainCountForKey_Handle, nsstringkey);
			} else {
				res = RegisterMgr.Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selRemainCountForKey_Handle, nsstringkey);
			}
			NSString.ReleaseNative (nsstringkey);
			return res;
		}

		[Export ("remainDays")]
		public virtual int RemainDays ()
		{
			if (IsDirectBinding) {
				// No arguments are sent, so there is nothing to convert or release; the int comes
				// back as is.
				return RegisterMgr.Messaging.int_objc_msgSend (this.Handle, selRemainDaysHandle);
			} else {
				return RegisterMgr.Messaging.int_objc_msgSendSuper (this.SuperHandle, selRemainDaysHandle);
			}
		}

		[Export ("SetLimitDatetime:")]
		public virtual void SetLimitDatetime (NSDate lastDate)
		{
			if (lastDate == null)
				throw new ArgumentNullException ("lastDate");
			if (IsDirectBinding) {
				// The caller's NSDate is passed by its existing Handle, so no temporary is made or
				// released. The caller keeps ownership and must keep the object alive during the
				// call.
				RegisterMgr.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetLimitDatetime_Handle, lastDate.Handle);
			} else {
				RegisterMgr.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetLimitDatetime_Handle, lastDate.Handle);
			}
		}

		/// <summary>
		/// Value-type parameter, so there is no null check and nothing to release.
		/// </summary>
		[Export ("SetOutDays:")]
		public virtual void SetOutDays (int nOutdays)
		{
			if (IsDirectBinding) {
				RegisterMgr.Messaging.void_objc_msgSend_int (this.Handle, selSetOutDays_Handle, nOutdays);
			} else {
				RegisterMgr.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetOutDays_Handle, nOutdays);
			}
		}

		[Export ("setUserObject:forKey:")]
		public virtual void SetUserObject (NSObject obj, NSObject key)
		{
			if (obj == null)
				throw new ArgumentNullException ("obj");
			if (key == null)
				throw new ArgumentNullException ("key");
			if (IsDirectBinding) {
				// Both objects are passed by handle after being null-checked, and their ownership
				// stays with the caller.
				RegisterMgr.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selSetUserObjectForKey_Handle, obj.Handle, key.Handle);
			} else {
				RegisterMgr.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selSetUserObjectForKey_Handle, obj.Handle, key.Handle);
			}
		}

		[Export ("userObjectForKey:")]
		public virtual NSObject UserObjectForKey (NSObject key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			if (IsDirectBinding) {
				// The untyped GetNSObject overload lets the runtime choose the managed wrapper
				// type for whatever object native returns.
				return Runtime.GetNSObject (RegisterMgr.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, selUserObjectForKey_Handle, key.Handle));
			} else {
				return Runtime.GetNSObject (RegisterMgr.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, selUserObjectForKey_Handle, key.Handle));
			}
		}

		[Export ("verifySN:sn:")]
		public virtual bool VerifySN (string email, string sn)
		{
			if (email == null)
				throw new ArgumentNullException ("email");
			if (sn == null)
				throw new ArgumentNullException ("sn");
			var nsstringemail = NSString.CreateNative (email);
			var nsstringsn = NSString.CreateNative (sn);
			bool res;
			if (IsDirectBinding) {
				res = RegisterMgr.Messaging.bool_objc_msgSend_IntPtr_IntPtr (this.Handle, selVerifySNSn_Handle, nsstringemail, nsstringsn);
			} else {
				res = RegisterMgr.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selVerifySNSn_Handle, nsstringemail, nsstringsn);
			}
			NSString.ReleaseNative (nsstringemail);
			NSString.ReleaseNative (nsstringsn);
			return res;
		}
	}
}
