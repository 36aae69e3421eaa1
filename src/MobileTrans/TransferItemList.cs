/*
 * Gathers per-category statistics for a connected mobile device and reports each category's
 * completion as one combined event. TransferItemList owns eight statistics items and forwards each
 * item's itemLoaded event as itemLoadedFinish, carrying the content type and the item's TotalCount
 * in a TransferItemInfoLoadFinishEventArgs. Loading runs on background tasks. On iOS devices with
 * major version 8, contacts, SMS, calendar and photos may be held back until an iTunes
 * backup-encryption check finishes, and isChecking stops a second check from starting meanwhile.
 * Music and video database errors are moved to the main thread, where they are shown as sheet
 * alerts.
 */
using System;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Timers;

using System.Threading.Tasks;
using System.Runtime.Remoting.Messaging;

namespace MobileTrans
{
	/// <summary>
	/// Payload for itemLoadedFinish: the list that raised it, its device, the content category that
	/// finished loading, and that category's TotalCount at the moment the event was built.
	/// </summary>
	public class TransferItemInfoLoadFinishEventArgs : EventArgs
	{
		object transferItemList;
		object device;
		UI.TransferContent kTransferContent_Type;
		int count;

		public TransferItemInfoLoadFinishEventArgs( object itemList,object mobileDevice,UI.TransferContent type,int totalCount )
		{
			transferItemList = itemList;
			device = mobileDevice;
			kTransferContent_Type = type;
			count = totalCount;
		}

		public object TransferItemList {
			get { return transferItemList; }
		}

		public object Device {
			get { return device; }
		}

		public UI.TransferContent KTransferContent_Type {
			get { return kTransferContent_Type; }
		}

		public int Count {
			get { return count; }
		}
	}


	/// <summary>
	/// Holds one statistics item per transfer category for a single device and exposes them, their
	/// combined loaded state and their checked state to the UI.
	/// </summary>
	public class TransferItemList:NSObject
	{
		/// <summary>
		/// Device whose statistics are loaded; LoadStatisticsInfo and LoadMusicStatisticsInfo copy
		/// it into a local before starting work.
		/// </summary>
		ZALRELIN.Device.IMobileDevice device;

		/// <summary>
		/// Raised once per item load completion, on whatever thread the item raises itemLoaded on;
		/// the sender is this list, not the item.
		/// </summary>
		public event EventHandler itemLoadedFinish;
		
		private ContactStatisticsItem stContact;		
		private SmsStatisticsItem	stSMS;
		private CalllogStatisticsItem stCallLog;
		private AppStatisticsItem stApp;
		private PhotoStatisticsItem stPhoto;
		private MusicStatisticsItem	stMusic;
		private VideoStatisticsItem	stVideo;
		private CalendarStatisticsItem stCalendar;
		
		private bool isLoaded;
		/// <summary>
		/// True from the moment an encryption check starts until the LoadContactCalendarSMS task
		/// finishes; while true, LoadStatisticsInfo skips the four held-back categories instead of
		/// starting another check.
		/// </summary>
		private bool isChecking;
		
		/// <summary>
		/// The alert that ShowiTunesDBError is currently running as a sheet, or null when no such
		/// alert is open.
		/// </summary>
		private NSAlert currAlert;
		
		public UI.Transface transUI;
		
		public TransferItemList( ZALRELIN.Device.IMobileDevice mobileDevice,UI.Transface ptransUI )
		{
			isLoaded = false;
			
			device = mobileDevice;
			transUI = ptransUI;
			
			InitStatControls();
		}

		/// <summary>
		/// Each handler reads TotalCount when the event fires, so the count in the event args
		/// matches that finished load. Only the music and video items are wired to dbErrored.
		/// </summary>
		private void InitStatControls()
		{
			stContact = new ContactStatisticsItem();
			stSMS = new SmsStatisticsItem();
			stCallLog = new CalllogStatisticsItem();
			stApp = new AppStatisticsItem();
			stPhoto = new PhotoStatisticsItem();
			stMusic = new MusicStatisticsItem();
			stVideo = new VideoStatisticsItem();
			stCalendar = new CalendarStatisticsItem();

			stVideo.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Video,stVideo.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stContact.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Contact,stContact.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stCalendar.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Calendar,stCalendar.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stSMS.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_SMS,stSMS.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stCallLog.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Calllog,stCallLog.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stApp.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Application,stApp.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stPhoto.itemLoaded += (sender, e) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Photo,stPhoto.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stMusic.itemLoaded += ( sender, e ) => {
				EventArgs ev = new TransferItemInfoLoadFinishEventArgs( this,device,UI.TransferContent.KTransferContent_Music,stMusic.TotalCount );
				if( itemLoadedFinish != null )
					itemLoadedFinish( this,ev );
			};
			
			stMusic.dbErrored += new iTunesDBErrorHandler( OniTunesDBError );
			
			stVideo.dbErrored += new iTunesDBErrorHandler( OniTunesDBError );
			
		}
		
		/// <summary>
		/// Returns at once; results arrive through itemLoadedFinish per category. If the device is
		/// null or offline, nothing is loaded and no event fires.
		/// </summary>
		public void LoadStatisticsInfo( bool forceReload)
		{
			Console.WriteLine("Begin LoadStatisticsInfo ");
			
			using( NSAutoreleasePool pool = new NSAutoreleasePool() )
			{
				ZALRELIN.Device.IMobileDevice sourceDevice = device;
			if( sourceDevice != null && sourceDevice.IsOnline )
			{
				var taskFactory = new TaskFactory();
				taskFactory.StartNew( () => {	
					// Only iOS with major version 8 goes through the encryption gate; every other
					// platform or version loads the four categories directly in the else branch.
					if( sourceDevice.DeviceInfo.OSPlatform == ZALRELIN.Device.MobilePlatformID.kMobilePlatformID_iOS && sourceDevice.DeviceInfo.OSVersionCode.Major == 8 )
						{
							var iosInfo = device.DeviceInfo as ZALRELIN.Device.IOS.IIOSDeviceInfo;
							// The direct path needs a cached flag of 0 and no forced reload. A
							// forced reload, or a nonzero flag, sends the four categories through
							// CheckBackupEnryption, which loads them itself once the check ends.
							if( iosInfo.EncryiTunesBackupFlag == 0 && !forceReload )
							{
								stContact.LoadStat( sourceDevice,forceReload );
								stSMS.LoadStat( sourceDevice,forceReload );
								stCalendar.LoadStat( sourceDevice,forceReload );
								stPhoto.LoadStat( sourceDevice,forceReload );
							}
							else
							{
								// If a check is already pending, this call leaves contacts, SMS,
								// calendar and photos to that check and loads only the remaining
								// four.
								if( !isChecking )
								{
									isChecking = true;
									CheckBackupEnryption( forceReload );
								}
							}
						}
						else
						{
							stContact.LoadStat( sourceDevice,forceReload );
							stSMS.LoadStat( sourceDevice,forceReload );
							stCalendar.LoadStat( sourceDevice,forceReload );
							stPhoto.LoadStat( sourceDevice,forceReload );
						}
					
					// These four load on every platform, one after another on this task. The check
					// above runs asynchronously, so they do not wait for it.
					stCallLog.LoadStat( sourceDevice,forceReload );
					stApp.LoadStat( sourceDevice,forceReload );
					stMusic.LoadStat( sourceDevice,forceReload );
					stVideo.LoadStat( sourceDevice,forceReload );
					} );
			}
			}
		}

		/// <summary>
		/// Reloads only the music item on a background task; it has the same null and offline guard
		/// as the full load.
		/// </summary>
		public void LoadMusicStatisticsInfo( bool forceReload )
		{
			using( NSAutoreleasePool pool = new NSAutoreleasePool() )
			{
				ZALRELIN.Device.IMobileDevice sourceDevice = device;
				if( sourceDevice != null && sourceDevice.IsOnline )
				{
					var taskFactory = new TaskFactory();
					taskFactory.StartNew( () => {
						stMusic.LoadStat( sourceDevice,forceReload );
					} );
				}
			}
		}

		/// <summary>
		/// Prefixes name with "0" when the item is not loaded or is empty, "1" when it is loaded
		/// with items but unchecked, and "2" when it is also checked. For example, a loaded item
		/// with 5 entries that is checked, named "Contact", gives "2Contact".
		/// </summary>
		private string GARNOVODataCollectCheckStatue( string name,TransferStatisticsItem item )
		{
			string statue = "0";
			if( item.IsLoaded && item.TotalCount > 0 )
				statue = item.SaveChecked ? "2" : "1";
			return string.Format( "{0}{1}",statue,name );
		}
		
		public void Reset()
		{
			stApp.Reset();
			stContact.Reset();
			stCalendar.Reset();
			stSMS.Reset();
			stCallLog.Reset();
			stPhoto.Reset();
			stMusic.Reset();
			stVideo.Reset();
		}
		
		/// <summary>
		/// Content values not matched by any branch are ignored.
		/// </summary>
		public void SetTransferContentChecked( UI.TransferContent content,bool bChecked )
		{
			if( content == UI.TransferContent.KTransferContent_Contact )
				stContact.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Calendar )
				stCalendar.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_SMS )
				stSMS.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Calllog )
				stCallLog.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Application )
				stApp.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Photo )
				stPhoto.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Music )
				stMusic.SaveChecked = bChecked;
			else if( content == UI.TransferContent.KTransferContent_Video )
				stVideo.SaveChecked = bChecked;
		}


		public ZALRELIN.Device.IMobileDevice Device {
			get { return device; }
		}

		/// <summary>
		/// False while any one of the eight items is still loading, so a single slow category keeps
		/// the whole list unloaded.
		/// </summary>
		public bool IsLoaded {
			get { return ( stContact.IsLoaded && stCalendar.IsLoaded && stSMS.IsLoaded && stCallLog.IsLoaded && stApp.IsLoaded && stPhoto.IsLoaded && stMusic.IsLoaded && stVideo.IsLoaded ); }
		}

		public ContactStatisticsItem StContact {
			get { return stContact; }
		}
		

		public CalendarStatisticsItem StCalendar {
			get { return stCalendar; }
		}
		
		public SmsStatisticsItem StSMS {
			get { return stSMS; }
		}

		public CalllogStatisticsItem StCallLog {
			get { return stCallLog; }
		}

		public AppStatisticsItem StApp {
			get { return stApp; }
		}

		public PhotoStatisticsItem StPhoto {
			get { return stPhoto; }
		}

		public MusicStatisticsItem StMusic {
			get { return stMusic; }
		}

		public VideoStatisticsItem StVideo
		{
			get { return stVideo; }
		}

		[Browsable( false )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanCopyContacts {
			get { return stContact.IsLoaded && stContact.SaveChecked && stContact.TotalCount > 0; }
		}
		
		private delegate int EncryiTunesBackupFlagMethod();
		
		/// <summary>
		/// Called through BeginInvoke on a thread-pool thread. The lock serializes concurrent
		/// queries, and the result is cached in the device info's flag. Any exception, including a
		/// failed cast that leaves a null, yields 0.
		/// </summary>
		private int GetEncryiTunesBackupFlag()
		{
			try{
				lock(this)
				{
				var iosInfo = device.DeviceInfo as ZALRELIN.Device.IOS.IIOSDeviceInfo;
				var iosDev = device as ZALRELIN.Device.IiOSManagers;
				int value = iosDev.ITunesManager.IsEncryBeforeBackup();
				iosInfo.EncryiTunesBackupFlag = value;
				return iosInfo.EncryiTunesBackupFlag;
				}
			}
			catch
			{
				return 0;
			}
		}
		
		/// <summary>
		/// With a cached flag of 0, the flag is refreshed in the background and the four categories
		/// load afterwards whatever the result. With a nonzero flag, the fresh result decides
		/// between loading at once and asking the user first.
		/// </summary>
		private void CheckBackupEnryption( bool forceReload )
		{
		try{
			var iosInfo = device.DeviceInfo as ZALRELIN.Device.IOS.IIOSDeviceInfo;
			EncryiTunesBackupFlagMethod GetFlagEntry = new EncryiTunesBackupFlagMethod( GetEncryiTunesBackupFlag );
			if( iosInfo.EncryiTunesBackupFlag == 0 )
			{				
				GetFlagEntry.BeginInvoke( (ar) => {
					LoadContactCalendarSMS( forceReload );
				}, GetFlagEntry );
			}
			else
			{
				GetFlagEntry.BeginInvoke( (ar) => {
					var method = ((AsyncResult)ar).AsyncDelegate as EncryiTunesBackupFlagMethod;
					int ret = method.EndInvoke( ar );
					
					NSAlert alert=null;
					bool canRetry = false;
					bool hasError = false;
					// A fresh result of 0 needs no prompt, so loading goes ahead through the
					// hasError path.
					if( ret == 0 )
					{
						hasError = true;
					}
					else
					{
						// A result of -35 selects the password alert, which names the device; any
						// other nonzero value selects the open-iTunes alert.
						if( ret == -35 )
						{
							alert = transUI.CommonAlertWithString(UI.TransferAlertID.KTransferErrorAlert_checkPasswd_code35, device.DeviceInfo.DisplayName );
						}
						else
						{
							alert = transUI.CommonAlert( UI.TransferAlertID.KTransferAlertView_Open_iTunes );
						}
						
						// The alert must run on the main thread. If the device has gone offline or
						// is no longer iOS 8, the prompt is skipped and canRetry stays false.
						InvokeOnMainThread(()=>{
						if( device == null || !device.IsOnline || device.DeviceInfo.OSPlatform != ZALRELIN.Device.MobilePlatformID.kMobilePlatformID_iOS || device.DeviceInfo.OSVersionCode.Major != 8 )
							return;
						canRetry = alert.RunModal() == 1;
					});
						
						// canRetry is read after InvokeOnMainThread returns, so this depends on
						// that call waiting for the modal. A retry starts a new check with
						// isChecking still true; declining or losing the device falls through to
						// loading anyway.
						if( canRetry && device != null && device.IsOnline )
							CheckBackupEnryption( forceReload );
						else
							hasError = true;
					}
					
					if( hasError )
					{
						LoadContactCalendarSMS( forceReload );
					}
				}, GetFlagEntry );
			}
			}
			catch{}
		}
		
		/// <summary>
		/// The single place where isChecking is cleared, at the end of the task, even when the
		/// device is null. This lets a later LoadStatisticsInfo call start a new check.
		/// </summary>
		private void LoadContactCalendarSMS( bool forceReload )
		{
			try{
				var sourceDevice = device as ZALRELIN.Device.IMobileDevice;
				var taskFactory = new TaskFactory();
				taskFactory.StartNew( () => {
					if( sourceDevice != null )
					{
						stContact.LoadStat( sourceDevice,forceReload );
						stSMS.LoadStat( sourceDevice,forceReload );
						stCalendar.LoadStat( sourceDevice,forceReload );
						stPhoto.LoadStat( sourceDevice,forceReload );
					}
					isChecking = false;
				} );
			}
			catch{}
		}
		
		/// <summary>
		/// dbErrored can fire from a background load, so the alert is handed to the main thread.
		/// </summary>
		private void OniTunesDBError( object sender, iTunesDBErrorEventArgs e )
		{
			InvokeOnMainThread( ()=>{
				ShowiTunesDBError( sender, e );
			});
		}
		
		/// <summary>
		/// rc stays 0 unless a sheet was actually shown, so iTunes is launched only when the user
		/// answers a shown sheet with 1. The password-required bit is tested first, so if both bits
		/// are set only the password alert appears.
		/// </summary>
		private void ShowiTunesDBError( object sender, iTunesDBErrorEventArgs e )
		{
			int rc = 0;
			string deviceName = e.DestDevice.DeviceInfo.DisplayName;
			int errorCode = e.ErrorCode;
			bool showError = e.ShowErrorForm;
			
			currAlert = null;
			// A bit test rather than equality, so the match holds even when other error bits are
			// set alongside this one.
			if( (errorCode & (int)ZALRELIN.Device.IOS.ITunesErrors.kITunesError_BackupPasswordRequired) == (int)ZALRELIN.Device.IOS.ITunesErrors.kITunesError_BackupPasswordRequired )
			{
				if( showError )
				{
					currAlert = transUI.CommonAlertWithString(UI.TransferAlertID.KTransferErrorAlert_InputEncryPasswd_code16,deviceName);
					rc = currAlert.RunSheetModal( transUI.ConnectWindow );						
				}
			}
			else if( (errorCode & (int)ZALRELIN.Device.IOS.ITunesErrors.kITunesError_ItunesNeedTrustDeviceButNone) == (int)ZALRELIN.Device.IOS.ITunesErrors.kITunesError_ItunesNeedTrustDeviceButNone )
			{
				if( showError )
				{
					currAlert = transUI.CommonAlertWithString(UI.TransferAlertID.KTransferErrorAlert_iTunesBackupFileCorrupt,deviceName);
					rc = currAlert.RunSheetModal( transUI.ConnectWindow );
				}
			}
			
			if( rc == 1 )
			{
				NSWorkspace.SharedWorkspace.LaunchApplication( "iTunes" );
			}
			
			currAlert = null;
		}
	}
}
