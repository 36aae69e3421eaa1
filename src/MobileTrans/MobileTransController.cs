/*
 * Answers the transfer screen's delegate callbacks by passing each one to the MainController given
 * to the constructor. Connect and retry calls turn the UI's MobileIdentifier into DeviceTypes,
 * while GetDeviceType passes the identifier through as is. Registration sheets and the copy-button
 * flag go to the AppDelegate, fetched from the shared NSApplication on each call. Registration
 * status comes from an IMRegisterMgr that is set later through the write-only RegisterManager
 * property.
 */
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System;
using System.Linq.Expressions;


using MobileTrans;
using MobileTrans.UI;
using Product.Registration.Manager;

namespace MobileTrans
{
	/// <summary>
	/// Forwards transfer screen requests to MainController; most members assume the controller is
	/// not null and only a few check it.
	/// </summary>
	public class MobileTransController : TransfaceDelegate
	{
        /// <summary>
        /// The controller that the callbacks forward to; set once in the constructor and not
        /// reassigned anywhere in this class.
        /// </summary>
        MainController _mainController;
        /// <summary>
        /// Assigned only through RegisterManager; the constructor leaves it null.
        /// </summary>
        IMRegisterMgr _registerManager;

        public MobileTransController(MainController controller)
        {
            // A null controller is stored as given; the members that test it then do nothing.
            _mainController = controller;
        }

        #region Controller Options
        public override void CancelTransfer()
        {
            // Cancelling the transfer maps to StopTransfer on the controller.
            _mainController.StopTransfer();
        }

        public override bool ClearDestination
        {
            // The export exposes the setter to Objective-C under the setter selector; with no
            // getter, the property can only be written.
            [Export("setClearDestination:")]
            set
            {
                if (_mainController != null)
                    _mainController.SetClearDestination(value);
            }
        }

        public override void RandomReplaceMobile()
        {
			// Runs the double-click handler of the more-than-two-phones list with a null sender,
			// so the replacement takes the same path as that double-click.
			_mainController.lbMorethanTwoPhone_DoubleClick (null, EventArgs.Empty);
        }
        
        public override void ReadSupportedList()
        {
            // A URL, not one of the Info.plist keys that AppDelegate.OpenProductURL looks up.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl("http://www.mobiletrans.syromex.com/specs/#transfer"));
        }

        public override void StartTransfer()
        {
            // The cast requires the application delegate to be an AppDelegate; any other delegate
            // type makes it throw InvalidCastException.
            AppDelegate appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
            // The flag is raised before the copy handler runs so that code reading it during the
            // click sees the button press.
            appDelegate.IsCopyBtnClicked = true;

			// This delegate is passed as the sender in place of the copy button.
			_mainController.btnCopy_Click (this, EventArgs.Empty);
        }

        public override void SwapSourceAndDestination()
        {
			// The swap runs through the exchange button's click handler, with this delegate as the
			// sender.
			_mainController.btnExchange_Click (this, EventArgs.Empty);
        }

        public override void SetContentTransfering(TransferContent nContent, bool bTransfer)
        {
            if (_mainController != null)
                _mainController.SetTransContentEnabled(nContent, bTransfer);
        }

        public override void RetryConnectDevice(MobileIdentifier nMobileID)
        {
            // Any identifier other than eSource is treated as the destination.
            if (nMobileID == MobileIdentifier.eSource)
			    _mainController.ReConnectDevice (DeviceTypes.Source);
            else
			    _mainController.ReConnectDevice (DeviceTypes.Destination);

        }

        public override void StopConnectDevice(MobileIdentifier nMobileID)
        {
            // Any identifier other than eSource is treated as the destination.
            if (nMobileID == MobileIdentifier.eSource)
			    _mainController.CancelConnectDevice (DeviceTypes.Source);
            else
			    _mainController.CancelConnectDevice (DeviceTypes.Destination);

        }
        #endregion

        #region SimpleMode Options
        public override MobileTrans.UI.MobileSystemType GetDeviceType(MobileIdentifier nMobileID)
        {
			// The UI identifier goes to the controller unchanged, unlike the connect methods,
			// which map it to DeviceTypes first.
			return _mainController.GetDeviceType(nMobileID);
        }

		public override void TrialRegist()
        {
            AppDelegate appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
            // Trial registration is handled by the app delegate rather than the controller.
            appDelegate.ProcessTrialRegistWndSheet();
        }

        public override void ShowRegisteSheet()
        {
            AppDelegate appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
            appDelegate.showReegisterSheet();
        }
        #endregion

        #region EntryPointer Options
		public override void EnterTransferPage (TransMode modeType, RestoreMode restoreType)
        {   
            // UNKNOWN is the signal to leave the transfer page instead of entering a mode.
            if (modeType == TransMode.UNKNOWN) // Exit Transfer page
            {
				// restoreType is not used on this path.
				_mainController.ExitTranferPage ();
            }
            else
            {
				// The restore mode is set before the work mode so that ChangeWorkMode sees it.
				_mainController.setRestoreMode (restoreType);
				_mainController.ChangeWorkMode (modeType);
            }
        }

        public override void ExitTranferPage()
        {
			_mainController.ExitTranferPage ();
        }

        public override void ChangeRestoreMode(RestoreMode restoreType)
        {
			_mainController.ChangeRestoreMode (restoreType);
        }
        #endregion

        #region Common Options

        public override NSArray GetDevices()
        {
			// The controller's array is handed back to the UI as it is returned.
			return _mainController.getOtherDevice();
        }

        public override void ChangeConnectDevice(NSDictionary deviceInfo, MobileIdentifier nMobileID)
        {
			// The selected device's dictionary and the source or destination side are passed
			// through together.
			_mainController.DeviceSelectChanged (deviceInfo, nMobileID);
        }

        public override void ChangeSelectRestore(NSDictionary restoreInfo)
        {
			_mainController.ChangeSelectRestore(restoreInfo);
        }

		public override void AddBlackBerryBackupSearchPath(NSString searchPath)
		{
			_mainController.AddBlackBerryBackupSearchPath (searchPath);
		}

        public override void DeleteBackupFile(NSDictionary deleteFile)
        {
			_mainController.DeleteBackupFile (deleteFile);
        }

        public override void ChangeiTunesMusicSelects(NSArray selects)
        {
            _mainController.ChangeiTunesMusicSelects(selects);
        }

        public override void SendBlackBerry10KeyWithAccount(string account, string password, string orSecrectKey)
        {
            _mainController.SendBlackBerry10KeyWithAccount(account, password, orSecrectKey);
        }

        public override void CancelBB10BackupDecrypt()
        {
            _mainController.CancelBB10BackupDecrypt();
        }
        #endregion

        #region wipe Options

        public override void prepareSEWipeData(int nTaskID)
        {
            // The task ID is the only extra argument; the sender and empty event args match the
            // other wipe button handlers.
            _mainController.btnWipeData_prepare(this, EventArgs.Empty,nTaskID);
        }

        public override void startSEWipeData()
        {
            _mainController.btnWipeData_start(this, EventArgs.Empty);
        }

        public override void stopSEWipeData()
        {
            _mainController.btnWipeData_stop(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// For example, a set manager that reports true gives 1, false gives 0, and no manager
        /// gives 0 without any call.
        /// </summary>
        public override int IsRegistered()
        {
            // Reports 0 until RegisterManager has been assigned.
            if (_registerManager != null)
            {
                // Returned as 1 or 0 because the delegate contract uses int instead of bool.
                return _registerManager.IsRegistered() ? 1 : 0;
            }

            return 0;
        }

        public override int getIsDeviceLimit()
        {
            // The controller's int result is returned directly, with no mapping to 0 or 1 as in
            // IsRegistered.
            return _mainController.getDeviceLimit();
        }

        public override void ChangeiCloudBackup(NSString backupPath, NSDictionary deviceInfo, bool forceLoad)
        {
            // When no controller is set, the iCloud backup change is dropped.
            if (_mainController != null)
			    _mainController.ChangeiCloudBackup (backupPath, deviceInfo, forceLoad);
        }

        public override void ClickShowAgainButton ()
        {
			// The show-again click goes to the controller's Android USB debugging handler.
			_mainController.androidUSBDebugShowAgain();
        }

		// Register Manager Setting
		public IMRegisterMgr RegisterManager
		{
			// Assigning null makes IsRegistered report 0 again; a new manager replaces the old
			// one.
			set { _registerManager = value; }
		}
	}
}
