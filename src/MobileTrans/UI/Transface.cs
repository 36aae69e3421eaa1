/*
 * Lets managed code drive a native Objective-C class registered as Transface. Each method or
 * property sends one Objective-C message through the Transface_Main.Messaging helpers, using a
 * selector handle cached in a static field. The messages cover transfer groups and tasks, device
 * state, content selection, progress, windows and alerts, and some return an NSAlert, an NSWindow,
 * an NSThread or an int. Strings become native NSString handles only for the length of a call,
 * enums are sent as int, and NSObject arguments are sent as their Handle. IsDirectBinding, set by
 * the constructors, chooses between plain and super sends, and private fields keep returned
 * windows and assigned delegates reachable until Dispose.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
namespace MobileTrans.UI {
	/// <summary>
	/// The second argument to Register marks this class as a wrapper around an Objective-C class
	/// that already exists natively, rather than a new class that managed code defines and
	/// registers.
	/// </summary>
	[Register("Transface", true)]
	public class Transface : NSObject {
		/// <summary>
		/// Looks up the native class named Transface once, when the type is initialised. The
		/// ClassHandle override hands this pointer to the runtime so that allocation and super
		/// sends resolve against that class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("Transface");
		/// <summary>
		/// Returning the cached pointer tells the runtime which Objective-C class to allocate and
		/// message for this wrapper. A subclass that keeps this override therefore still resolves
		/// to the Transface class itself.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public Transface () : base (NSObjectFlag.Empty)
		{
			// IsDirectBinding is true only when the object's runtime type lives in the same
			// assembly as the messaging helpers, that is, for Transface itself. A subclass
			// declared in another assembly gets false, so every call below goes through
			// objc_msgSendSuper on SuperHandle. This keeps the call on the native implementation
			// and stops a managed override exported under the same selector from being reached
			// again.
			IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
			// The base constructor was given NSObjectFlag.Empty, so init has not been sent yet.
			// Exactly one of these two branches sends it, and InitializeHandle stores the handle
			// that init returns as this object's Handle.
			if (IsDirectBinding) {
				InitializeHandle (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public Transface (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Every construction from an NSCoder fails here, so a Transface cannot be restored
			// from an archive. The base constructor has already run by the time the exception is
			// thrown.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public Transface (NSObjectFlag t) : base (t)
		{
			// Used by the runtime and by subclasses that do their own initialisation. This
			// constructor only sets the dispatch flag and sends no message, so the caller is
			// responsible for initialising the native side.
			IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public Transface (IntPtr handle) : base (handle)
		{
			// Wraps a native object that already exists, for example one handed back by the
			// Objective-C side. No init is sent, and the flag is computed the same way as in the
			// other constructors so that later calls dispatch consistently.
			IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
		}

		/// <summary>
		/// Sends the group ID as its single int argument. Like every method below, it calls
		/// objc_msgSend on Handle for a direct binding and objc_msgSendSuper on SuperHandle
		/// otherwise, with the same selector and arguments in both cases.
		/// </summary>
		[Export ("addGroupFinishItemCount:")]
		public virtual void AddGroupFinishItemCount (int nGroupID)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, Transface.selAddGroupFinishItemCount_Handle, nGroupID);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, Transface.selAddGroupFinishItemCount_Handle, nGroupID);
			}
		}

		/// <summary>
		/// The three colon-separated parts of the selector take the three arguments in order. For
		/// example, AddTransferGroup(3, c, 10) sends 3, then (int)c, then 10, so any reordering of
		/// the parameters changes what the native side receives.
		/// </summary>
		[Export ("addTransferGroup:forContent:itemCount:")]
		public virtual void AddTransferGroup (int nGroupID, TransferContent nContent, int nSubItemCount)
		{
			if (IsDirectBinding) {
				// TransferContent is cast to int because the helper passes plain ints. The enum's
				// numeric values therefore have to agree with the numbers the native method
				// expects.
				Transface_Main.Messaging.void_objc_msgSend_int_int_int (this.Handle, Transface.selAddTransferGroupForContentItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int_int (this.SuperHandle, Transface.selAddTransferGroupForContentItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
			}
		}

		/// <summary>
		/// The title must not be null; it is checked before any native string is created, so a null
		/// title throws without sending any message.
		/// </summary>
		[Export ("addTransferTask:title:inGroup:")]
		public virtual void AddTransferTask (int nTaskID, string title, int nGroupID)
		{
			if (title == null)
				throw new ArgumentNullException ("title");
			// Creates a native NSString handle that the message receives in place of the managed
			// string.
			var nsstring2 = NSString.CreateNative (title);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_IntPtr_int (this.Handle, Transface.selAddTransferTaskTitleInGroup_Handle, nTaskID, nsstring2, nGroupID);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr_int (this.SuperHandle, Transface.selAddTransferTaskTitleInGroup_Handle, nTaskID, nsstring2, nGroupID);
			}
			// Releases the native string right after the message returns. The handle is valid only
			// for the length of the call, so nothing should hold on to nsstring2 after this line.
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// Passes an int error code, a bool and a string, in selector order. The key is required,
		/// and its native copy is released as soon as the send completes.
		/// </summary>
		[Export ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
		public virtual void BB10PasswordValidOrBackupDecryptFinished (int errorCode, bool pwIsValid, string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			var nsstring2 = NSString.CreateNative (key);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_bool_IntPtr (this.Handle, Transface.selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle, errorCode, pwIsValid, nsstring2);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_bool_IntPtr (this.SuperHandle, Transface.selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle, errorCode, pwIsValid, nsstring2);
			}
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// Passes a single bool. The selector text must match the native method name character for
		/// character, as written here, or the message will not reach that method.
		/// </summary>
		[Export ("destionationDidChangeClearState:")]
		public virtual void ChangeDestinationClearState (bool bClear)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, Transface.selDestionationDidChangeClearState_Handle, bClear);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, Transface.selDestionationDidChangeClearState_Handle, bClear);
			}
		}

		/// <summary>
		/// Sends the flag under the selector setFlipEnabled:, although the C# name begins with
		/// Change.
		/// </summary>
		[Export ("setFlipEnabled:")]
		public virtual void ChangeFlipEnabled (bool bEnabled)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, Transface.selSetFlipEnabled_Handle, bEnabled);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, Transface.selSetFlipEnabled_Handle, bEnabled);
			}
		}

		/// <summary>
		/// Sends one int count to the native object.
		/// </summary>
		[Export ("mobileDidChangeConnectCount:")]
		public virtual void ChangeMobieConnectCount (int nCount)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, Transface.selMobileDidChangeConnectCount_Handle, nCount);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, Transface.selMobileDidChangeConnectCount_Handle, nCount);
			}
		}

		/// <summary>
		/// MobileIdentifier is sent as int, followed by the float progress, through the int_float
		/// helper. The native side sees exactly the float value passed in, with no scaling or
		/// clamping here.
		/// </summary>
		[Export ("mobile:didChangeConnectProgress:")]
		public virtual void ChangeMobileConnectProgress (MobileIdentifier nMobileID, float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_float (this.Handle, Transface.selMobileDidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, Transface.selMobileDidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
			}
		}

		/// <summary>
		/// The icon must not be null, because its Handle is read directly to build the argument.
		/// </summary>
		[Export ("mobile:didChangeIcon:")]
		public virtual void ChangeMobileIcon (MobileIdentifier nMobileID, NSImage icon)
		{
			if (icon == null)
				throw new ArgumentNullException ("icon");
			// Only the image's native handle crosses over. Unlike the window and delegate
			// properties, no field here keeps the managed NSImage alive after the call.
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, Transface.selMobileDidChangeIcon_Handle, (int) nMobileID, icon.Handle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, Transface.selMobileDidChangeIcon_Handle, (int) nMobileID, icon.Handle);
			}
		}

		/// <summary>
		/// Same string pattern as AddTransferTask: reject null, create the native string, send it
		/// after the int device ID, then release it.
		/// </summary>
		[Export ("mobile:didChangeName:")]
		public virtual void ChangeMobileName (MobileIdentifier nMobileID, string strName)
		{
			if (strName == null)
				throw new ArgumentNullException ("strName");
			var nsstring2 = NSString.CreateNative (strName);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, Transface.selMobileDidChangeName_Handle, (int) nMobileID, nsstring2);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, Transface.selMobileDidChangeName_Handle, (int) nMobileID, nsstring2);
			}
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// Both the device ID and the state enum are cast to int and sent with the int_int helper.
		/// </summary>
		[Export ("mobile:didChangeState:")]
		public virtual void ChangeMobileState (MobileIdentifier nMobileID, MobileState nState)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selMobileDidChangeState_Handle, (int) nMobileID, (int) nState);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selMobileDidChangeState_Handle, (int) nMobileID, (int) nState);
			}
		}

		/// <summary>
		/// Capacity goes through the Int64 helper, so the full 64-bit value reaches the native side
		/// without being narrowed to int.
		/// </summary>
		[Export ("mobile:didChangeTotalCapacity:")]
		public virtual void ChangeMobileTotalCapacity (MobileIdentifier nMobileID, long capacity)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_Int64 (this.Handle, Transface.selMobileDidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_Int64 (this.SuperHandle, Transface.selMobileDidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
			}
		}

		/// <summary>
		/// Sends the flag under the selector setTransferEnabled:, which does not match the C#
		/// method name.
		/// </summary>
		[Export ("setTransferEnabled:")]
		public virtual void ChangeStartCopyEnabled (bool bEnabled)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, Transface.selSetTransferEnabled_Handle, bEnabled);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, Transface.selSetTransferEnabled_Handle, bEnabled);
			}
		}

		/// <summary>
		/// Both arguments are required. The array is passed by its Handle and the phone name as a
		/// temporary native string.
		/// </summary>
		[Export ("clearDataAlert:withPhone:")]
		public virtual NSAlert ClearDataAlert (NSArray transferContents, string phoneName)
		{
			if (transferContents == null)
				throw new ArgumentNullException ("transferContents");
			if (phoneName == null)
				throw new ArgumentNullException ("phoneName");
			var nsstring3 = NSString.CreateNative (phoneName);
			NSAlert result;
			if (IsDirectBinding) {
				// The returned native handle is wrapped as a managed NSAlert by
				// Runtime.GetNSObject, which reuses an existing wrapper for that handle when there
				// is one. The result is kept in a local so the string can be released before
				// returning.
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, Transface.selClearDataAlertWithPhone_Handle, transferContents.Handle, nsstring3));
			} else {
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Transface.selClearDataAlertWithPhone_Handle, transferContents.Handle, nsstring3));
			}
			// Release happens on both dispatch paths, because it sits after the if/else rather
			// than inside either branch.
			NSString.ReleaseNative (nsstring3);
			return result;
		}

		/// <summary>
		/// A message with no arguments, sent through the plain void helpers.
		/// </summary>
		[Export ("closeTransferWindow")]
		public virtual void CloseTransferWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selCloseTransferWindowHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseTransferWindowHandle);
			}
		}

		/// <summary>
		/// Same argument-free pattern as CloseTransferWindow, using its own selector.
		/// </summary>
		[Export ("closeWipeWindow")]
		public virtual void CloseWipeWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selCloseWipeWindowHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseWipeWindowHandle);
			}
		}

		/// <summary>
		/// No strings are involved, so nothing needs releasing and each branch can return the
		/// wrapped alert directly.
		/// </summary>
		[Export ("commonAlert:")]
		public virtual NSAlert CommonAlert (TransferAlertID nAlertID)
		{
			if (IsDirectBinding) {
				return Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_int (this.Handle, Transface.selCommonAlert_Handle, (int) nAlertID));
			}
			return Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, Transface.selCommonAlert_Handle, (int) nAlertID));
		}

		/// <summary>
		/// Combines the alert ID, sent as int, with a required string. It follows the same create,
		/// send, release order as ClearDataAlert.
		/// </summary>
		[Export ("commonAlert:withString:")]
		public virtual NSAlert CommonAlertWithString (TransferAlertID nAlertID, string aString)
		{
			if (aString == null)
				throw new ArgumentNullException ("aString");
			var nsstring2 = NSString.CreateNative (aString);
			NSAlert result;
			if (IsDirectBinding) {
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_int_IntPtr (this.Handle, Transface.selCommonAlertWithString_Handle, (int) nAlertID, nsstring2));
			} else {
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int_IntPtr (this.SuperHandle, Transface.selCommonAlertWithString_Handle, (int) nAlertID, nsstring2));
			}
			NSString.ReleaseNative (nsstring2);
			return result;
		}

		/// <summary>
		/// Two required strings, each turned into its own native handle. Both null checks run
		/// before either handle is created.
		/// </summary>
		[Export ("confirmContentAlert:destinationPhone:")]
		public virtual NSAlert ConfirmContentAlert (string sourcePhoneName, string destinationPhoneName)
		{
			if (sourcePhoneName == null)
				throw new ArgumentNullException ("sourcePhoneName");
			if (destinationPhoneName == null)
				throw new ArgumentNullException ("destinationPhoneName");
			var nsstring2 = NSString.CreateNative (sourcePhoneName);
			var nsstring3 = NSString.CreateNative (destinationPhoneName);
			NSAlert result;
			if (IsDirectBinding) {
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, Transface.selConfirmContentAlertDestinationPhone_Handle, nsstring2, nsstring3));
			} else {
				result = Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Transface.selConfirmContentAlertDestinationPhone_Handle, nsstring2, nsstring3));
			}
			// Each of the two native strings is released after the send, one for each CreateNative
			// call above.
			NSString.ReleaseNative (nsstring2);
			NSString.ReleaseNative (nsstring3);
			return result;
		}

		/// <summary>
		/// Sends the system type enum as int and wraps the returned handle as an NSAlert.
		/// </summary>
		[Export ("connectFailReasonAlert:")]
		public virtual NSAlert ConnectFailReasonAlert (MobileSystemType nType)
		{
			if (IsDirectBinding) {
				return Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_int (this.Handle, Transface.selConnectFailReasonAlert_Handle, (int) nType));
			}
			return Runtime.GetNSObject<NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, Transface.selConnectFailReasonAlert_Handle, (int) nType));
		}

		/// <summary>
		/// The C# name differs from the selector deviceDisConnect. Callers on the Objective-C side
		/// use the selector, and managed callers use the method name.
		/// </summary>
		[Export ("deviceDisConnect")]
		public virtual void deviceDisConnectForSE ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selDeviceDisConnectHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selDeviceDisConnectHandle);
			}
		}

		/// <summary>
		/// Sends one bool under the selector displayChildItem:.
		/// </summary>
		[Export ("displayChildItem:")]
		public virtual void DisplayChildItem (bool flag)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, Transface.selDisplayChildItem_Handle, flag);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, Transface.selDisplayChildItem_Handle, flag);
			}
		}

		/// <summary>
		/// Both strings are required. The account goes in the first selector slot and the PIN in
		/// the second, and both native copies are released once the send returns.
		/// </summary>
		[Export ("getBlackBerryPasswordWithAccount:withPIN:")]
		public virtual void getBlackBerryPasswordWithAccount (string account, string strPIN)
		{
			if (account == null)
				throw new ArgumentNullException ("account");
			if (strPIN == null)
				throw new ArgumentNullException ("strPIN");
			var nsstring2 = NSString.CreateNative (account);
			var nsstring3 = NSString.CreateNative (strPIN);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, Transface.selGetBlackBerryPasswordWithAccountWithPIN_Handle, nsstring2, nsstring3);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Transface.selGetBlackBerryPasswordWithAccountWithPIN_Handle, nsstring2, nsstring3);
			}
			NSString.ReleaseNative (nsstring2);
			NSString.ReleaseNative (nsstring3);
		}

		/// <summary>
		/// Sends hideAboutPanel with no arguments.
		/// </summary>
		[Export ("hideAboutPanel")]
		public virtual void HideAboutPanel ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selHideAboutPanelHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selHideAboutPanelHandle);
			}
		}

		/// <summary>
		/// Unlike most string parameters in this class, userEmail is not checked for null before
		/// CreateNative is called.
		/// </summary>
		[Export ("initializeFeedback:userEmail:")]
		public virtual void InitializeFeedback (NSArray productLogPaths, string userEmail)
		{
			var nsstring2 = NSString.CreateNative (userEmail);
			if (IsDirectBinding) {
				// A null productLogPaths is sent as IntPtr.Zero, which the native side receives as
				// nil, rather than being rejected.
				Transface_Main.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, Transface.selInitializeFeedbackUserEmail_Handle, productLogPaths != null ? productLogPaths.Handle : IntPtr.Zero, nsstring2);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Transface.selInitializeFeedbackUserEmail_Handle, productLogPaths != null ? productLogPaths.Handle : IntPtr.Zero, nsstring2);
			}
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// A null contacts array is allowed and is sent as nil, in the same way as the array in
		/// InitializeFeedback.
		/// </summary>
		[Export ("initializeTrialLimit:")]
		public virtual void InitializeTrialLimit (NSArray contacts)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, Transface.selInitializeTrialLimit_Handle, contacts != null ? contacts.Handle : IntPtr.Zero);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, Transface.selInitializeTrialLimit_Handle, contacts != null ? contacts.Handle : IntPtr.Zero);
			}
		}

		/// <summary>
		/// Two enums, the transfer mode and the restore mode, are each cast to int and sent in
		/// selector order.
		/// </summary>
		[Export ("modeChanged:restore:")]
		public virtual void modeChanged (TransMode modeType, RestoreMode restoreType)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selModeChangedRestore_Handle, (int) modeType, (int) restoreType);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selModeChangedRestore_Handle, (int) modeType, (int) restoreType);
			}
		}

		/// <summary>
		/// Sends openConfirmWipeWindow with no arguments and ignores any reply.
		/// </summary>
		[Export ("openConfirmWipeWindow")]
		public virtual void openConfirmWipeWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selOpenConfirmWipeWindowHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenConfirmWipeWindowHandle);
			}
		}

		/// <summary>
		/// The native method's int result is returned directly, with no wrapping or conversion.
		/// </summary>
		[Export ("openRestoreWindow")]
		public virtual int openRestoreWindow ()
		{
			if (IsDirectBinding) {
				return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selOpenRestoreWindowHandle);
			}
			return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selOpenRestoreWindowHandle);
		}

		/// <summary>
		/// The C# name differs from the selector openWipeWindowForSE only in letter case.
		/// </summary>
		[Export ("openWipeWindowForSE")]
		public virtual void openWipeWindowforSE ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selOpenWipeWindowForSEHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenWipeWindowForSEHandle);
			}
		}

		/// <summary>
		/// Wraps the returned handle as a managed NSThread. Unlike the window properties, the
		/// result is not stored in a field.
		/// </summary>
		[Export ("registVerifyThread")]
		public virtual NSThread RegistVerifyThread ()
		{
			if (IsDirectBinding) {
				return Runtime.GetNSObject<NSThread> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selRegistVerifyThreadHandle));
			}
			return Runtime.GetNSObject<NSThread> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegistVerifyThreadHandle));
		}

		/// <summary>
		/// Sends the content enum as int together with a bool check state.
		/// </summary>
		[Export ("content:didChangeCheckState:")]
		public virtual void SetContentChecked (TransferContent nContent, bool bChecked)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_bool (this.Handle, Transface.selContentDidChangeCheckState_Handle, (int) nContent, bChecked);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, Transface.selContentDidChangeCheckState_Handle, (int) nContent, bChecked);
			}
		}

		/// <summary>
		/// Same int_bool shape as SetContentChecked, but under the content:didChangeEnable:
		/// selector.
		/// </summary>
		[Export ("content:didChangeEnable:")]
		public virtual void SetContentEnable (TransferContent nContent, bool bEnable)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_bool (this.Handle, Transface.selContentDidChangeEnable_Handle, (int) nContent, bEnable);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, Transface.selContentDidChangeEnable_Handle, (int) nContent, bEnable);
			}
		}

		/// <summary>
		/// Sends the content enum as int, then the item count as int.
		/// </summary>
		[Export ("content:didChangeItemCount:")]
		public virtual void SetContentItemCount (TransferContent nContent, int nItemCount)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selContentDidChangeItemCount_Handle, (int) nContent, nItemCount);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selContentDidChangeItemCount_Handle, (int) nContent, nItemCount);
			}
		}

		/// <summary>
		/// Both the content and its state are enums, and both are cast to int.
		/// </summary>
		[Export ("content:didChangeState:")]
		public virtual void SetContentState (TransferContent nContent, TransferContentState nState)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selContentDidChangeState_Handle, (int) nContent, (int) nState);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selContentDidChangeState_Handle, (int) nContent, (int) nState);
			}
		}

		/// <summary>
		/// Sends the group ID and the finished item count as two ints, unlike
		/// AddGroupFinishItemCount, which sends only the group ID.
		/// </summary>
		[Export ("group:didChangeFinishItemCount:")]
		public virtual void SetGroupFinishItemCount (int nGroupID, int nFinishedItemCount)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selGroupDidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selGroupDidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
			}
		}

		/// <summary>
		/// The group ID is sent unchanged and the TransferGroupState is cast to int.
		/// </summary>
		[Export ("group:didChangeState:")]
		public virtual void SetGroupState (int nGroupID, TransferGroupState nState)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selGroupDidChangeState_Handle, nGroupID, (int) nState);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selGroupDidChangeState_Handle, nGroupID, (int) nState);
			}
		}

		/// <summary>
		/// The size is sent as a string, not a number, so any formatting is up to the caller. Null
		/// is rejected before the native string is created.
		/// </summary>
		[Export ("setiTunesMusicSelectSize:")]
		public virtual void SetiTunesMusicSelectSize (string size)
		{
			if (size == null)
				throw new ArgumentNullException ("size");
			var nsstring2 = NSString.CreateNative (size);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, Transface.selSetiTunesMusicSelectSize_Handle, nsstring2);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, Transface.selSetiTunesMusicSelectSize_Handle, nsstring2);
			}
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// The array is required here, unlike in InitializeTrialLimit, and its Handle is sent
		/// directly.
		/// </summary>
		[Export ("setRestoreData:")]
		public virtual void SetRestoreData (NSArray data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, Transface.selSetRestoreData_Handle, data.Handle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, Transface.selSetRestoreData_Handle, data.Handle);
			}
		}

		/// <summary>
		/// The task ID is sent as is and the error code enum is cast to int.
		/// </summary>
		[Export ("task:didFailWithErrorCode:")]
		public virtual void SetTaskFailErrorCode (int nTaskID, KnowedTaskErrorCode nErrorCode)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selTaskDidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selTaskDidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
			}
		}

		/// <summary>
		/// Required description string, released after the send, with the task ID sent first.
		/// </summary>
		[Export ("task:didFailWithErrorDescription:")]
		public virtual void SetTaskFailErrorDescription (int nTaskID, string errorDescription)
		{
			if (errorDescription == null)
				throw new ArgumentNullException ("errorDescription");
			var nsstring2 = NSString.CreateNative (errorDescription);
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, Transface.selTaskDidFailWithErrorDescription_Handle, nTaskID, nsstring2);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, Transface.selTaskDidFailWithErrorDescription_Handle, nTaskID, nsstring2);
			}
			NSString.ReleaseNative (nsstring2);
		}

		/// <summary>
		/// Sends the int task ID and the float progress through the int_float helper.
		/// </summary>
		[Export ("task:didChangeTransferProgress:")]
		public virtual void SetTaskProgress (int nTaskID, float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_float (this.Handle, Transface.selTaskDidChangeTransferProgress_Handle, nTaskID, fProgress);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, Transface.selTaskDidChangeTransferProgress_Handle, nTaskID, fProgress);
			}
		}

		/// <summary>
		/// Sends the task ID and the TransferTaskState, cast to int, through the int_int helper.
		/// </summary>
		[Export ("task:didChangeState:")]
		public virtual void SetTaskState (int nTaskID, TransferTaskState nState)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, Transface.selTaskDidChangeState_Handle, nTaskID, (int) nState);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, Transface.selTaskDidChangeState_Handle, nTaskID, (int) nState);
			}
		}

		/// <summary>
		/// Sends a single int, the TransferState cast to int.
		/// </summary>
		[Export ("transferStateDidChanged:")]
		public virtual void SetTranferState (TransferState nState)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, Transface.selTransferStateDidChanged_Handle, (int) nState);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, Transface.selTransferStateDidChanged_Handle, (int) nState);
			}
		}

		/// <summary>
		/// The only method here that sends a lone float, through the float helpers.
		/// </summary>
		[Export ("transferProgressDidChanged:")]
		public virtual void SetTransferProgress (float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_float (this.Handle, Transface.selTransferProgressDidChanged_Handle, fProgress);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_float (this.SuperHandle, Transface.selTransferProgressDidChanged_Handle, fProgress);
			}
		}

		/// <summary>
		/// Sends showAboutPanel with no arguments.
		/// </summary>
		[Export ("showAboutPanel")]
		public virtual void ShowAboutPanel ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selShowAboutPanelHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowAboutPanelHandle);
			}
		}

		/// <summary>
		/// Sends showBlackBerryGuide with no arguments.
		/// </summary>
		[Export ("showBlackBerryGuide")]
		public virtual void showBlackBerryGuide ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selShowBlackBerryGuideHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowBlackBerryGuideHandle);
			}
		}

		/// <summary>
		/// Sends transferDidStart with no arguments.
		/// </summary>
		[Export ("transferDidStart")]
		public virtual void TransferDidStart ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selTransferDidStartHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selTransferDidStartHandle);
			}
		}

		/// <summary>
		/// Returns the native int reply unchanged, using the same pattern as openRestoreWindow.
		/// </summary>
		[Export ("transferLimitTimes")]
		public virtual int TransferLimitTimes ()
		{
			if (IsDirectBinding) {
				return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selTransferLimitTimesHandle);
			}
			return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTransferLimitTimesHandle);
		}

		/// <summary>
		/// Four ints in selector order: cate, the WipeStatus cast to int, value for the progress
		/// slot, then the task ID. For example, transferTaskForSE(2, s, 50, 7) sends 2, (int)s, 50,
		/// 7.
		/// </summary>
		[Export ("transferTaskForSE:status:progress:taskID:")]
		public virtual void transferTaskForSE (int cate, WipeStatus status, int value, int nTaskID)
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend_int_int_int_int (this.Handle, Transface.selTransferTaskForSEStatusProgressTaskID_Handle, cate, (int) status, value, nTaskID);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper_int_int_int_int (this.SuperHandle, Transface.selTransferTaskForSEStatusProgressTaskID_Handle, cate, (int) status, value, nTaskID);
			}
		}

		/// <summary>
		/// Sends transferWillStart with no arguments.
		/// </summary>
		[Export ("transferWillStart")]
		public virtual void TransferWillStart ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selTransferWillStartHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selTransferWillStartHandle);
			}
		}

		/// <summary>
		/// The C# name differs from the selector trialLimitWindowReturnStatus. The int reply is
		/// returned unchanged.
		/// </summary>
		[Export ("trialLimitWindowReturnStatus")]
		public virtual int TrialLimitWindowStatusCode ()
		{
			if (IsDirectBinding) {
				return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selTrialLimitWindowReturnStatusHandle);
			}
			return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowReturnStatusHandle);
		}

		/// <summary>
		/// Sends wipeDeviceWillRestart with no arguments.
		/// </summary>
		[Export ("wipeDeviceWillRestart")]
		public virtual void wipeDeviceWillRestartForSE ()
		{
			if (IsDirectBinding) {
				Transface_Main.Messaging.void_objc_msgSend (this.Handle, selWipeDeviceWillRestartHandle);
			} else {
				Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selWipeDeviceWillRestartHandle);
			}
		}

		/// <summary>
		/// Read-only, with no setter. Each get sends the message again rather than reading the
		/// cached field, so it returns whatever window the native side reports at that moment.
		/// </summary>
		public virtual NSWindow AndroidAuthorizeTipWindow {
			[Export ("androidAuthorizeTipWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selAndroidAuthorizeTipWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selAndroidAuthorizeTipWindowHandle));
				}
				// Keeps a managed reference to the wrapper, so it stays reachable from this object
				// until Dispose clears the field. Each get overwrites the previous value.
				__mt_AndroidAuthorizeTipWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// Follows the same pattern as AndroidAuthorizeTipWindow: query natively on every get,
		/// cache the result in a field, and return it.
		/// </summary>
		public virtual NSWindow AndroidRecommendationWindow {
			[Export ("androidRecommendationWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selAndroidRecommendationWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selAndroidRecommendationWindowHandle));
				}
				__mt_AndroidRecommendationWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the reconnect tip window.
		/// </summary>
		public virtual NSWindow AndroidReconnectTipWindow {
			[Export ("androidReconnectTipWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selAndroidReconnectTipWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selAndroidReconnectTipWindowHandle));
				}
				__mt_AndroidReconnectTipWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// Write-only, with no getter, so managed code cannot read the delegate back through this
		/// property.
		/// </summary>
		public virtual TransfaceDataCollectDelegate CollectDelegate {
			[Export ("setCollectDelegate:")]
			set {
				// Null is rejected, so this setter cannot be used to clear the native delegate.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, Transface.selSetCollectDelegate_Handle, value.Handle);
				} else {
					Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, Transface.selSetCollectDelegate_Handle, value.Handle);
				}
				// Keeps the managed delegate reachable for as long as this object is. The native
				// side receives only the raw handle, so this field is what holds a managed
				// reference to it. Assigning again replaces the reference.
				__mt_CollectDelegate_var = value;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the connect window.
		/// </summary>
		public virtual NSWindow ConnectWindow {
			[Export ("connectWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selConnectWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selConnectWindowHandle));
				}
				__mt_ConnectWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// Same write-only, non-null, keep-alive pattern as CollectDelegate, using the setDelegate:
		/// selector.
		/// </summary>
		public virtual TransfaceDelegate Delegate {
			[Export ("setDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, Transface.selSetDelegate_Handle, value.Handle);
				} else {
					Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, Transface.selSetDelegate_Handle, value.Handle);
				}
				__mt_Delegate_var = value;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the feedback window.
		/// </summary>
		public virtual NSWindow FeedbackWindow {
			[Export ("feedbackWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selFeedbackWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selFeedbackWindowHandle));
				}
				__mt_FeedbackWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The selector spells the platform name in lower case, iosRecommendationWindow, while the
		/// property uses iOS.
		/// </summary>
		public virtual NSWindow iOSRecommendationWindow {
			[Export ("iosRecommendationWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selIosRecommendationWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selIosRecommendationWindowHandle));
				}
				__mt_iOSRecommendationWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the window named LGPTPWindow.
		/// </summary>
		public virtual NSWindow LGPTPWindow {
			[Export ("LGPTPWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selLGPTPWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selLGPTPWindowHandle));
				}
				__mt_LGPTPWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the transfer window.
		/// </summary>
		public virtual NSWindow TransferWindow {
			[Export ("transferWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selTransferWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selTransferWindowHandle));
				}
				__mt_TransferWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the trial limit window.
		/// </summary>
		public virtual NSWindow TrialLimitWindow {
			[Export ("trialLimitWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selTrialLimitWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selTrialLimitWindowHandle));
				}
				__mt_TrialLimitWindow_var = result;
				return result;
			}
		}

		/// <summary>
		/// The same query-and-cache getter, for the USB debug tip window.
		/// </summary>
		public virtual NSWindow USBDebugTipWindow {
			[Export ("usbDebugTipWindow")]
			get {
				NSWindow result;
				if (IsDirectBinding) {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, Transface.selUsbDebugTipWindowHandle));
				} else {
					result = Runtime.GetNSObject<NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Transface.selUsbDebugTipWindowHandle));
				}
				__mt_USBDebugTipWindow_var = result;
				return result;
			}
		}
		/// <summary>
		/// Selector handles are looked up once, when the type is initialised, and shared by all
		/// instances. Each string must match the native method name exactly, including the number
		/// of colons, which equals the number of arguments the matching wrapper sends.
		/// </summary>
		static readonly IntPtr selAddGroupFinishItemCount_Handle = Selector.GetHandle ("addGroupFinishItemCount:");
		static readonly IntPtr selAddTransferGroupForContentItemCount_Handle = Selector.GetHandle ("addTransferGroup:forContent:itemCount:");
		static readonly IntPtr selAddTransferTaskTitleInGroup_Handle = Selector.GetHandle ("addTransferTask:title:inGroup:");
		static readonly IntPtr selAndroidAuthorizeTipWindowHandle = Selector.GetHandle ("androidAuthorizeTipWindow");
		static readonly IntPtr selAndroidRecommendationWindowHandle = Selector.GetHandle ("androidRecommendationWindow");
		static readonly IntPtr selAndroidReconnectTipWindowHandle = Selector.GetHandle ("androidReconnectTipWindow");
		static readonly IntPtr selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle = Selector.GetHandle ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:");
		static readonly IntPtr selClearDataAlertWithPhone_Handle = Selector.GetHandle ("clearDataAlert:withPhone:");
		static readonly IntPtr selCloseTransferWindowHandle = Selector.GetHandle ("closeTransferWindow");
		static readonly IntPtr selCloseWipeWindowHandle = Selector.GetHandle ("closeWipeWindow");
		static readonly IntPtr selCommonAlert_Handle = Selector.GetHandle ("commonAlert:");
		static readonly IntPtr selCommonAlertWithString_Handle = Selector.GetHandle ("commonAlert:withString:");
		static readonly IntPtr selConfirmContentAlertDestinationPhone_Handle = Selector.GetHandle ("confirmContentAlert:destinationPhone:");
		static readonly IntPtr selConnectFailReasonAlert_Handle = Selector.GetHandle ("connectFailReasonAlert:");
		static readonly IntPtr selConnectWindowHandle = Selector.GetHandle ("connectWindow");
		static readonly IntPtr selContentDidChangeCheckState_Handle = Selector.GetHandle ("content:didChangeCheckState:");
		static readonly IntPtr selContentDidChangeEnable_Handle = Selector.GetHandle ("content:didChangeEnable:");
		static readonly IntPtr selContentDidChangeItemCount_Handle = Selector.GetHandle ("content:didChangeItemCount:");
		static readonly IntPtr selContentDidChangeState_Handle = Selector.GetHandle ("content:didChangeState:");
		static readonly IntPtr selDestionationDidChangeClearState_Handle = Selector.GetHandle ("destionationDidChangeClearState:");
		static readonly IntPtr selDeviceDisConnectHandle = Selector.GetHandle ("deviceDisConnect");
		static readonly IntPtr selDisplayChildItem_Handle = Selector.GetHandle ("displayChildItem:");
		static readonly IntPtr selFeedbackWindowHandle = Selector.GetHandle ("feedbackWindow");
		static readonly IntPtr selGetBlackBerryPasswordWithAccountWithPIN_Handle = Selector.GetHandle ("getBlackBerryPasswordWithAccount:withPIN:");
		static readonly IntPtr selGroupDidChangeFinishItemCount_Handle = Selector.GetHandle ("group:didChangeFinishItemCount:");
		static readonly IntPtr selGroupDidChangeState_Handle = Selector.GetHandle ("group:didChangeState:");
		static readonly IntPtr selHideAboutPanelHandle = Selector.GetHandle ("hideAboutPanel");
		static readonly IntPtr selInitializeFeedbackUserEmail_Handle = Selector.GetHandle ("initializeFeedback:userEmail:");
		static readonly IntPtr selInitializeTrialLimit_Handle = Selector.GetHandle ("initializeTrialLimit:");
		static readonly IntPtr selIosRecommendationWindowHandle = Selector.GetHandle ("iosRecommendationWindow");
		static readonly IntPtr selLGPTPWindowHandle = Selector.GetHandle ("LGPTPWindow");
		static readonly IntPtr selMobileDidChangeConnectProgress_Handle = Selector.GetHandle ("mobile:didChangeConnectProgress:");
		static readonly IntPtr selMobileDidChangeIcon_Handle = Selector.GetHandle ("mobile:didChangeIcon:");
		static readonly IntPtr selMobileDidChangeName_Handle = Selector.GetHandle ("mobile:didChangeName:");
		static readonly IntPtr selMobileDidChangeState_Handle = Selector.GetHandle ("mobile:didChangeState:");
		static readonly IntPtr selMobileDidChangeTotalCapacity_Handle = Selector.GetHandle ("mobile:didChangeTotalCapacity:");
		static readonly IntPtr selMobileDidChangeConnectCount_Handle = Selector.GetHandle ("mobileDidChangeConnectCount:");
		static readonly IntPtr selModeChangedRestore_Handle = Selector.GetHandle ("modeChanged:restore:");
		static readonly IntPtr selOpenConfirmWipeWindowHandle = Selector.GetHandle ("openConfirmWipeWindow");
		static readonly IntPtr selOpenRestoreWindowHandle = Selector.GetHandle ("openRestoreWindow");
		static readonly IntPtr selOpenWipeWindowForSEHandle = Selector.GetHandle ("openWipeWindowForSE");
		static readonly IntPtr selRegistVerifyThreadHandle = Selector.GetHandle ("registVerifyThread");
		static readonly IntPtr selSetCollectDelegate_Handle = Selector.GetHandle ("setCollectDelegate:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetFlipEnabled_Handle = Selector.GetHandle ("setFlipEnabled:");
		static readonly IntPtr selSetiTunesMusicSelectSize_Handle = Selector.GetHandle ("setiTunesMusicSelectSize:");
		static readonly IntPtr selSetRestoreData_Handle = Selector.GetHandle ("setRestoreData:");
		static readonly IntPtr selSetTransferEnabled_Handle = Selector.GetHandle ("setTransferEnabled:");
		static readonly IntPtr selShowAboutPanelHandle = Selector.GetHandle ("showAboutPanel");
		static readonly IntPtr selShowBlackBerryGuideHandle = Selector.GetHandle ("showBlackBerryGuide");
		static readonly IntPtr selTaskDidChangeState_Handle = Selector.GetHandle ("task:didChangeState:");
		static readonly IntPtr selTaskDidChangeTransferProgress_Handle = Selector.GetHandle ("task:didChangeTransferProgress:");
		static readonly IntPtr selTaskDidFailWithErrorCode_Handle = Selector.GetHandle ("task:didFailWithErrorCode:");
		static readonly IntPtr selTaskDidFailWithErrorDescription_Handle = Selector.GetHandle ("task:didFailWithErrorDescription:");
		static readonly IntPtr selTransferDidStartHandle = Selector.GetHandle ("transferDidStart");
		static readonly IntPtr selTransferLimitTimesHandle = Selector.GetHandle ("transferLimitTimes");
		static readonly IntPtr selTransferProgressDidChanged_Handle = Selector.GetHandle ("transferProgressDidChanged:");
		static readonly IntPtr selTransferStateDidChanged_Handle = Selector.GetHandle ("transferStateDidChanged:");
		static readonly IntPtr selTransferTaskForSEStatusProgressTaskID_Handle = Selector.GetHandle ("transferTaskForSE:status:progress:taskID:");
		static readonly IntPtr selTransferWillStartHandle = Selector.GetHandle ("transferWillStart");
		static readonly IntPtr selTransferWindowHandle = Selector.GetHandle ("transferWindow");
		static readonly IntPtr selTrialLimitWindowHandle = Selector.GetHandle ("trialLimitWindow");
		static readonly IntPtr selTrialLimitWindowReturnStatusHandle = Selector.GetHandle ("trialLimitWindowReturnStatus");
		static readonly IntPtr selUsbDebugTipWindowHandle = Selector.GetHandle ("usbDebugTipWindow");
		static readonly IntPtr selWipeDeviceWillRestartHandle = Selector.GetHandle ("wipeDeviceWillRestart");
		/// <summary>
		/// Holds a managed reference to the last value returned by the matching property or passed
		/// to the matching setter. These fields exist only to keep those objects reachable; nothing
		/// reads them except Dispose, which sets them to null.
		/// </summary>
		object __mt_AndroidAuthorizeTipWindow_var;
		object __mt_AndroidRecommendationWindow_var;
		object __mt_AndroidReconnectTipWindow_var;
		object __mt_CollectDelegate_var;
		object __mt_ConnectWindow_var;
		object __mt_Delegate_var;
		object __mt_FeedbackWindow_var;
		object __mt_iOSRecommendationWindow_var;
		object __mt_LGPTPWindow_var;
		object __mt_TransferWindow_var;
		object __mt_TrialLimitWindow_var;
		object __mt_USBDebugTipWindow_var;
		/// <summary>
		/// Runs the base disposal first, then drops the kept references once the native handle has
		/// been released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Must come first, because the check below depends on the base having already released
			// and zeroed Handle.
			base.Dispose (disposing);
			// The references are cleared only when the handle is actually zero after the base
			// call. This lets the cached windows and delegates be collected once the native object
			// is gone.
			if (this.Handle == IntPtr.Zero) {
				__mt_AndroidAuthorizeTipWindow_var = null;
				__mt_AndroidRecommendationWindow_var = null;
				__mt_AndroidReconnectTipWindow_var = null;
				__mt_CollectDelegate_var = null;
				__mt_ConnectWindow_var = null;
				__mt_Delegate_var = null;
				__mt_FeedbackWindow_var = null;
				__mt_iOSRecommendationWindow_var = null;
				__mt_LGPTPWindow_var = null;
				__mt_TransferWindow_var = null;
				__mt_TrialLimitWindow_var = null;
				__mt_USBDebugTipWindow_var = null;
			}
		}
	}
}
