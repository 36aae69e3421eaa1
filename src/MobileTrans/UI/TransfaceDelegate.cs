/*
 * Gives the native transfer UI an object to send its user actions and queries to: each exported
 * selector lands on a virtual method that the application's subclass overrides. Construction makes
 * the same direct or super init choice as the other bound delegate, keyed on whether the runtime
 * type lives in the binding's assembly. Several queries return values to the native caller: the
 * devices array, a system type per mobile and two int answers.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MobileTrans.UI {
	/// <summary>
	/// The native UI's callbacks: the windows send these messages when the user acts. As a Model, each is an
	/// optional protocol method: the application's subclass overrides the ones it answers, and calling base throws.
	/// </summary>
	[Model]
	[Register ("TransfaceDelegate", true)]
	public class TransfaceDelegate : NSObject {

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDelegate () : base (NSObjectFlag.Empty)
		{
			// False for a subclass defined in another assembly, which steers init through
			// SuperHandle below.
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::Transface_Main.Messaging.IntPtr_objc_msgSend (Handle, Selector.Init), "init");
			} else {
				InitializeHandle (global::Transface_Main.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDelegate (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Creating this object from an archive fails here with InvalidOperationException.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public TransfaceDelegate (NSObjectFlag t) : base (t)
		{
			// Sends no init; only the binding flag is recorded, and the native handle is left for
			// the caller to set up.
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public TransfaceDelegate (IntPtr handle) : base (handle)
		{
			// Wraps an existing native object given by its handle; no init is sent.
			IsDirectBinding = GetType ().Assembly == global::Transface_Main.Messaging.this_assembly;
		}

		/// <summary>
		/// Set from the destination's "clear before copy" box; there is no getter.
		/// </summary>
		public virtual bool ClearDestination {
			// Write-only: the native side only sends setClearDestination:, so a subclass must keep
			// the value itself if it needs to read it later.
			[Export ("setClearDestination:")]
			set {
				throw new You_Should_Not_Call_base_In_This_Method ();
			}
		}

		[Export ("startTransfer")]
		public virtual void StartTransfer ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("cancelTransfer")]
		public virtual void CancelTransfer ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("swapSourceAndDestination")]
		public virtual void SwapSourceAndDestination ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("randomReplaceMobile")]
		public virtual void RandomReplaceMobile ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("readSupportedList")]
		public virtual void ReadSupportedList ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// In several methods here the C# name differs from the selector. The native side matches
		/// on the Export string alone, so renaming a method is harmless, but changing the string
		/// cuts the call off. TransferContent arrives as its int value.
		/// </summary>
		[Export ("content:setTransfering:")]
		public virtual void SetContentTransfering (TransferContent nContent, bool bTransfer)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("retryConnectMobile:")]
		public virtual void RetryConnectDevice (MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("stopConnectMobile:")]
		public virtual void StopConnectDevice (MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The MobileSystemType that an override returns is handed back to the native caller of
		/// systemTypeOfMobile:.
		/// </summary>
		[Export ("systemTypeOfMobile:")]
		public virtual MobileSystemType GetDeviceType (MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("trialRegist")]
		public virtual void TrialRegist ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("showRegisterSheet")]
		public virtual void ShowRegisteSheet ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("enterTransferPage:restore:")]
		public virtual void EnterTransferPage (TransMode modeType, RestoreMode restoreType)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("exitTransferPage")]
		public virtual void ExitTranferPage ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeRestoreMode:")]
		public virtual void ChangeRestoreMode (RestoreMode restoreType)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The NSArray returned is what the native UI receives for its devices query.
		/// </summary>
		[Export ("devices")]
		public virtual NSArray GetDevices ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeConnectDevice:forMobile:")]
		public virtual void ChangeConnectDevice (NSDictionary deviceInfo, MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeSelectRestore:")]
		public virtual void ChangeSelectRestore (NSDictionary restoreInfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("addBlackBerryBackupSearchPath:")]
		public virtual void AddBlackBerryBackupSearchPath (NSString searchPath)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("deleteBackupFile:")]
		public virtual void DeleteBackupFile (NSDictionary deleteFile)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeiTunesMusicSelects:")]
		public virtual void ChangeiTunesMusicSelects (NSArray selects)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The three arguments come in selector order: the backup path, the device's dictionary and
		/// the forceLoad flag.
		/// </summary>
		[Export ("changeiCloudBackup:deviceInfo:forceLoad:")]
		public virtual void ChangeiCloudBackup (NSString backupPath, NSDictionary deviceInfo, bool forceLoad)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// Selector parts name positions only: the third argument, orSecrectKey, fills the
		/// secretKey: slot.
		/// </summary>
		[Export ("sendBlackBerry10KeyWithAccount:password:secretKey:")]
		public virtual void SendBlackBerry10KeyWithAccount (string account, string password, string orSecrectKey)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("cancelBB10BackupDecrypt")]
		public virtual void CancelBB10BackupDecrypt ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("prepareSEWipeData:")]
		public virtual void prepareSEWipeData (int nTaskID)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("startSEWipeData")]
		public virtual void startSEWipeData ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("stopSEWipeData")]
		public virtual void stopSEWipeData ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The answer is an int, not a bool, and goes back to the native caller unchanged.
		/// </summary>
		[Export ("isRegistered")]
		public virtual int IsRegistered ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// Exported as isDeviceLimit; like IsRegistered, it answers with an int.
		/// </summary>
		[Export ("isDeviceLimit")]
		public virtual int getIsDeviceLimit ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("clickShowAgainButton")]
		public virtual void ClickShowAgainButton ()
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
