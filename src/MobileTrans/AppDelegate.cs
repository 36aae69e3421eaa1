/*
 * Acts as the Cocoa application delegate that boots, runs and shuts down the phone transfer app.
 * At launch, FinishedLaunching clears stale caches, loads the settings file into the shared
 * AppConfig, localizes the main menu and starts logging. It then builds the UI and its
 * controllers, followed by the registration manager, the Sparkle updater and the data-collect
 * helper in that order, because each later step reads fields the earlier ones fill. Registration
 * state drives the window title and an asynchronous online check whose outcome is handled in
 * RegistVerifyDidFinish. Menu actions go to the registration control, the UI or Info.plist URLs,
 * and WillTerminate shuts the product client down first, clears transfer caches and saves the
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Product.Helper;
using MobileTrans.UI;
using Product.Sparkle;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using AssemblyLoader;

namespace MobileTrans
{
	/// <summary>
	/// Registered under the Objective-C name AppDelegate so the Objective-C runtime can find it;
	/// the Export and Action attributes below expose the selectors that menus and Sparkle call.
	/// </summary>
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
        #region logic component
        /// <summary>
        /// Null until InitializeRegister runs, which IsRegistered and RegEmmail treat as
        /// unregistered; ResetRegister swaps in a new instance and repoints Reg.Delegate and
        /// AppController.RegisterManager to it.
        /// </summary>
        private Product.Registration.Manager.IMRegisterMgr RegisterManager;
        /// <summary>
        /// Created once in InitializeRegister and kept across ResetRegister, where only its
        /// Delegate is replaced.
        /// </summary>
        private Product.Registration.RegisterCtl Reg;
        /// <summary>
        /// Built in InitializeSparkle; the check-update menu action does nothing while it is null.
        /// </summary>
        private Product.Sparkle.SUUpdater standardUpdater;
        /// <summary>
        /// Created in InitializeDataCollect, which runs after InitializeRegister, and stopped in
        /// WillTerminate when present.
        /// </summary>
        private Product.Helper.WSHPHelper m_WSHPHelper;
        #endregion

        #region user interface component
        /// <summary>
        /// These three are built together in SetupUserInterface: AppController is the UI's delegate
        /// and wraps controller, while DataCollect is the UI's collect delegate and holds the buy
        /// and register place values.
        /// </summary>
        private Transface UserInterface;
        private MobileTransController AppController;
        private MobileTransDataCollect DataCollect;
        #endregion

        /// <summary>
        /// Set by InitializeAppConfig, which also stores it as the shared AppConfig;
        /// InitializeTracer reads its Logger flags, so it must be set first.
        /// </summary>
        public static ZalrelinConfig Config;

        private MainController controller;
        /// <summary>
        /// Guards InitializeDeviceUI so controller.InitializeComponent runs at most once, whether
        /// launch or a register window closing gets there first.
        /// </summary>
        private bool initializeFinish;
        /// <summary>
        /// Chooses between the ManualMenu and StoreMenu place values in the order and register menu
        /// actions; launch resets it to false.
        /// </summary>
        private bool m_isCopyBtnClicked;

        public AppDelegate()
        {

        }

        public bool IsCopyBtnClicked
        {
            get{ return m_isCopyBtnClicked; }
            set{ m_isCopyBtnClicked = value; }
        }

        /// <summary>
        /// Null until InitializeRegister has run during launch.
        /// </summary>
        public Product.Registration.RegisterCtl Register
        {
            get{ return Reg; }
        }

        public override void WillFinishLaunching(NSNotification notification)
        {
            // this method is invoked on the earliest stage at App launch
            // avoid running the App more than once
            TransUtils.RunOneInstance();
         }

		public override void FinishedLaunching (NSObject notification)
		{
            // this method is invoked after the WillFinishLaunching
            TimeZoneConvert.InitializeConverter(new OCTimeZoneConverter());
            CocoaBag.InitializeURLCoder(new OCURLCoder());

            //check the cache folders
            String dataPath = ZalrelinConfig.MyAppDataPath;
            // These two cache folders under the app data path are deleted on each launch;
            // ClearAppStore ignores a missing folder.
            String wscachePath = Path.Combine(dataPath,"wscache");
            String devicecachePath = Path.Combine(dataPath, "devicecache");
            ClearAppStore(wscachePath);
            ClearAppStore(devicecachePath);
            // ValidateFolder returns false only when wsappcache has subfolders and measuring it
            // with du fails or throws. Only then is wsappcache deleted, so an absent, empty or
            // measurable cache is kept.
            if (!ValidateFolder(dataPath))
            {
                String appPath1 = Path.Combine(dataPath,"wsappcache");
                ClearAppStore(appPath1);
            }
            // Same rule for the RTF folder inside the temp wsconerterCache folder, but on failure
            // the folder removed is the separate WSConvertTmp folder in the temp directory.
            if (!ValidateFolder(Path.Combine(System.IO.Path.GetTempPath(), "wsconerterCache"),"RTF"))
            {
                String tmpPath = Path.Combine(System.IO.Path.GetTempPath(), "WSConvertTmp");
                ClearAppStore(tmpPath);
            }

            // get the current message from Info.Plist
            InitializeAppConfig();

            // Cleared before the register flow so the device UI initialization is still pending
            // for the code below or for RegisterWindowWillClose.
            initializeFinish = false;

            // Only touches the main menu and Info.plist, so it can run before the UI and
            // registration objects exist.
            InitializeTools();
            TunesUtils.CloseiTunesAutoSync();
            // Copies or refreshes setting.wapp in the shared WSTransfer folder by comparing MD5
            // hashes with the bundled copy.
            InitializeAppResource();
            choice();

            // open the tracer for local log
            InitializeTracer();

            // note:
            // deploy the resource into ~/Library/Container/
            // MonoMac.Foundation.NSBundle.MainBundle.ResourcePath
            RestoreAppResource();

            // Must precede InitializeRegister, which writes AppController.RegisterManager, and the
            // window calls below, which use UserInterface.
            SetupUserInterface();

            // register the Registration
            InitializeRegister();

            // register the Sparkle
            InitializeSparkle();

            // register the WSHPHelper
            InitializeDataCollect();

            // initialize last, avoid the UI run too early, must after the event dispatch has been initialized
            UserInterface.ConnectWindow.Center();
            // Reg.FirstWindow is set to the connect window only after it is on screen, and before
            // the register sheet below can open.
            UserInterface.ConnectWindow.MakeKeyAndOrderFront(this);
            Reg.FirstWindow = UserInterface.ConnectWindow;

            CheckUp.runCrashReporter();

            // Needs RegisterManager, so it must follow InitializeRegister; an unregistered copy
            // gets the suffixed title.
            UpdateMainWindowTitle();

            #region AUP
            // On an unregistered launch, both place values are marked as app launch and either
            // register window closing runs RegisterWindowWillClose. A registered launch starts the
            // CheckFirst online verification instead.
            if (!IsRegistered())
            {
                // premise: the register window is none order front
                SetRegisterPlace(FunctionOrderFrontPlace.RegisterAppLaunch);
                SetBuyPlace(FunctionOrderFrontPlace.RegisterAppLaunch);
                Reg.RegWnd.WillClose += RegisterWindowWillClose;
                Reg.LaunchWnd.WillClose += RegisterWindowWillClose;
                Reg.IsForlaunch = true;
                Reg.ShowRegisterSheet(this);
            }
            else
            {
                RegistVerifyThreadStart(GARNOVORegCheckType.CheckFirst);
            }
            #endregion

            // If RegisterWindowWillClose already ran, the flag is set and this is skipped.
            // Otherwise the device UI is initialized now, and a later window close only refreshes
            // the title and clears IsForlaunch.
            if (!initializeFinish)
            {
                InitializeDeviceUI();
            }
            IsCopyBtnClicked = false;

        }

        #region AUP
        /// <summary>
        /// False while RegisterManager is null, which is the case until InitializeRegister runs.
        /// </summary>
        public bool IsRegistered()
        {
            if (RegisterManager != null)
            {
                return RegisterManager.IsRegistered();
            }
            return false;
        }

        /// <summary>
        /// Returns null when no manager exists yet; otherwise returns whatever the manager reports.
        /// </summary>
        public String RegEmmail()
        {
            if (RegisterManager != null)
            {
                return RegisterManager.RegEmail();
            }
            return null;
        }

        /// <summary>
        /// Hooked to the WillClose of both the register and launch windows during an unregistered
        /// launch. Clearing IsForlaunch means later register sheet openings are not treated as the
        /// launch one.
        /// </summary>
        public void RegisterWindowWillClose(Object sender, System.EventArgs e)
        {
            if (!initializeFinish)
            {
                InitializeDeviceUI();
            }
            UpdateMainWindowTitle();
            Reg.IsForlaunch = false;
        }

        /// <summary>
        /// Observer for the RegistrationDidChanged notification added in InitializeRegister. The
        /// title is refreshed either way, but only a registered state triggers the
        /// CheckAfterRegister verification.
        /// </summary>
        public void RegistrationDidChanged(NSNotification notification)
        {
            UpdateMainWindowTitle();

            if (this.IsRegistered())
            {
                RegistVerifyThreadStart(GARNOVORegCheckType.CheckAfterRegister);
            }
        }

        /// <summary>
        /// PerformSelector with waitUntilDone false queues _VerifyInItOwnThread on the thread that
        /// UserInterface.RegistVerifyThread returns, then returns at once. The check type travels
        /// boxed in an NSNumber because the selector argument must be an object.
        /// </summary>
        private void RegistVerifyThreadStart(GARNOVORegCheckType checkType)
        {
            this.PerformSelector(new Selector("_VerifyInItOwnThread:"), UserInterface.RegistVerifyThread() , new NSNumber((int)checkType), false);
        }

        [Export ("_VerifyInItOwnThread:")]
        void _VerifyInItOwnThread(NSNumber argNumber)
        {
            // Unboxes the enum value packed by RegistVerifyThreadStart.
            GARNOVORegCheckType ct = (GARNOVORegCheckType)(argNumber.IntValue);
            String productVersion = ((NSString)(NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion"))).ToString();
            String productGuid = ((NSString)(NSBundle.MainBundle.ObjectForInfoDictionary("ProductUserVisibleVersion"))).ToString();
            String regEmail = null;
            // The email comes from the manager when it is registered, or when it at least holds
            // both an email and a serial number.
            if (RegisterManager != null)
            {
                if (RegisterManager.IsRegistered() || (RegisterManager.RegEmail() != null && RegisterManager.RegSN() != null))
                {
                    regEmail = RegisterManager.RegEmail();
                }
            }

            // Falls back to the email saved in user defaults, but keeps it only when non-empty
            // registration number data is also saved; a saved email with zero-length number data
            // is discarded.
            if (regEmail == null)
            {
                regEmail = NSUserDefaults.StandardUserDefaults.StringForKey("LocalRegistedEmail");
                NSData sndata = NSUserDefaults.StandardUserDefaults.DataForKey("LocalRegistedRegNumber");
                if (sndata == null || sndata.Length == 0)
                {
                    regEmail = null;
                }
            }

            // The helper always receives a string: when no email is found anywhere, an empty
            // string is passed.
            if (regEmail == null)
            {
                regEmail = String.Empty;
            }
            
            // The returned flag is not read here.
            Boolean bRet = m_WSHPHelper.RegCheck(productVersion, productGuid, regEmail, "Syromex.PhoneTransfer", ct);
        }

        /// <summary>
        /// A successful check only re-records the email when registration is valid locally. A
        /// GARNOVOCheckRealtimeNetShut result wipes the saved email and number, rebuilds the register
        /// manager and records an empty email before warning the user.
        /// </summary>
        public void RegistVerifyDidFinish(GARNOVORegCheckResult result, String message)
        {
            if (result == GARNOVORegCheckResult.GARNOVOCheckRegistedSucc)
            {
                if (this.IsRegistered())
                {
                    m_WSHPHelper.LocalRegisterEmail(RegisterManager.RegEmail());
                }
            }
            else if (result == GARNOVORegCheckResult.GARNOVOCheckRegistFail)
            {
                // A registration-failure result only warns; the saved email and number stay in the
                // defaults.
                TransUtils.WarnRegistration(message, false);
            }
            else if (result == GARNOVORegCheckResult.GARNOVOCheckRealtimeNetShut)
            {
                // Removing both keys and resetting the shared defaults leaves nothing for the
                // fallback in _VerifyInItOwnThread on the next check.
                NSUserDefaults.StandardUserDefaults.RemoveObject("LocalRegistedEmail");
                NSUserDefaults.StandardUserDefaults.RemoveObject("LocalRegistedRegNumber");
                NSUserDefaults.ResetStandardUserDefaults();

                // re-create the register manager
                ResetRegister();

                // The empty email is recorded after the manager is rebuilt, so the helper no
                // longer holds the old address.
                m_WSHPHelper.LocalRegisterEmail(string.Empty);
                TransUtils.WarnRegistration(message, true);
            }
            // Runs for every result, including ones not listed above, so the title follows any
            // change in registration state.
            UpdateMainWindowTitle();
        }
        #endregion

        #region user interface
        // update windows title with mobiletrans version
        // update initial device UI state
        public void UpdateMainWindowTitle()
        {
            // UserInterface is null before SetupUserInterface, and the title is left alone then.
            if (UserInterface != null)
            {
                if (!IsRegistered())
                {
                    // Builds the bundle name, a dash and the localized Unregistered text; when the
                    // strings table has no entry, Cocoa returns the key, giving for example X -
                    // Unregistered for an app named X.
                    UserInterface.ConnectWindow.Title = String.Format("{0} - {1}",
                        (NSString)NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName"), 
                        NSBundle.MainBundle.LocalizedString("Unregistered",String.Empty));
                }
                else
                {
                    UserInterface.ConnectWindow.Title = (NSString)NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName");
                }
            }
        }

        private void InitializeDeviceUI()
        {
            if (!initializeFinish)
            {
                controller.InitializeComponent(UserInterface);
            }
            // The flag is set even when the guard skipped the call, so any repeat call does
            // nothing.
            initializeFinish = true;
        }
        #endregion

        /// <summary>
        /// Objective-C sheet-end callback; it only ends the application's modal session, whatever
        /// return code the sheet ended with.
        /// </summary>
        [Export("RegistWndDidEndSheet:returnCode:contextInfo:")]
        public void RegistWndDidEndSheet(NSWindow sheet, int retCode, nint contextInfo)
        {
            NSApplication.SharedApplication.StopModal();
        }

        // application will teminate
        public override void WillTerminate (NSNotification notification)
		{
            //must call first the method
            //if not the dynamic library will crash.
            Syromex.GARNOVO.ProductClient.Unitialize();

            //删除转移过程中产生的文件
            ClearAppStore(ZalrelinConfig.AppConfig.Converter.OutputDir);
            ClearAppStore(ZalrelinConfig.AppConfig.WorkingDirectory.TransferCachePath);
            ClearAppStore(ZalrelinConfig.AppConfig.WorkingDirectory.iOSCachePath);
            // Same du-based check as at launch, here on the configured data path; wsappcache is
            // deleted only when measuring it fails.
            if (!ValidateFolder(ZalrelinConfig.MyAppDataPath))
            {
                String appPath1 = Path.Combine(ZalrelinConfig.MyAppDataPath, "wsappcache");
                ClearAppStore(appPath1);
            }
            if (!ValidateFolder(Path.Combine(System.IO.Path.GetTempPath(), "wsconerterCache"),"RTF"))
            {
                String tmpPath = Path.Combine(System.IO.Path.GetTempPath(), "WSConvertTmp");
                ClearAppStore(tmpPath);
            }

            // The ini configuration is saved after the caches are gone and before AfterQuitApp and
            // the helper stop.
            IniConfig.saveConfigFile();

            //down the transface Wnd
            AppUtilities.AfterQuitApp(true);

            // Null when the app quits before InitializeDataCollect has run.
            if(m_WSHPHelper != null)
            {
                m_WSHPHelper.StopHelper();
            }
        }

        // test transfer windows
        public void ProcessTrialRegistWndSheet()
        {
            // special case for trial user
            Register.UpdateState();
            // Register state is refreshed before the controller is handed the register window.
            controller.ShowTrialRegistWindow(Register.RegWnd);
        }

        #region register and update
        private void InitializeRegister()
        {
            // The Info.plist value under this key is passed to LoadKey as text; the returned flag
            // is not checked.
            RegisterManager = new Product.Registration.Manager.IMRegisterMgr();
            NSObject regRuleKey = NSBundle.MainBundle.ObjectForInfoDictionary("NSCloudFileSynchronizationRivalApps");
            bool bloadkey = RegisterManager.LoadKey(regRuleKey.ToString(), String.Empty);

            Reg = new Product.Registration.RegisterCtl();
            Reg.Delegate = RegisterManager;
            AppController.RegisterManager = RegisterManager;

            // Subscribes by notification name, so RegistrationDidChanged runs whenever that
            // notification is posted to the default center.
            NSNotificationCenter.DefaultCenter.AddObserver("RegistrationDidChanged", new Action<NSNotification>(this.RegistrationDidChanged));
        }

        /// <summary>
        /// Requires InitializeRegister to have run, since it reuses Reg and the existing
        /// notification observer and only replaces the manager.
        /// </summary>
        private void ResetRegister()
        {
            RegisterManager = null;
            RegisterManager = new Product.Registration.Manager.IMRegisterMgr();
            NSObject regRuleKey = NSBundle.MainBundle.ObjectForInfoDictionary("NSCloudFileSynchronizationRivalApps");
            RegisterManager.LoadKey(regRuleKey.ToString(), String.Empty) ;

            Reg.Delegate = RegisterManager;
            AppController.RegisterManager = RegisterManager;
        }

        /// <summary>
        /// Automatic checks follow the SUEnableAutomaticChecks Info.plist string: exactly 1 enables
        /// them, and any other text disables them.
        /// </summary>
        private void InitializeSparkle()
        {
            standardUpdater = new Product.Sparkle.SUUpdater();
            standardUpdater.Delegate = this;
            NSObject chkInterval = NSBundle.MainBundle.ObjectForInfoDictionary("SUEnableAutomaticChecks");
            if (String.Compare(((NSString)chkInterval).ToString(), "1") == 0)
            {
                standardUpdater.AutomaticallyChecksForUpdates = true;
            }
            else
            {
                standardUpdater.AutomaticallyChecksForUpdates = false;
            }
            // Sparkle's interval is in seconds: 24 * 60 * 60 = 86400, one day.
            standardUpdater.UpdateCheckInterval = 24 * 60 * 60;
        }

        /// <summary>
        /// Sparkle delegate callbacks: both save the update reserve data before an install or
        /// relaunch, and ignore the returned flag.
        /// </summary>
        [Export("updater:willInstallUpdate:")]
        void updater_willInstallUpdate(Product.Sparkle.SUUpdater updater, NSObject item)
        {
            bool b = TransUtils.AutoSaveUpdateReserve();
        }
        [Export("updaterWillRelaunchApplication:")]
        void updater_willRelaunchApplication(Product.Sparkle.SUUpdater updater)
        {
            bool b = TransUtils.AutoSaveUpdateReserve();
        }
        #endregion

        #region datacollect
        /// <summary>
        /// Order matters here. The helper is configured, handed to ProductClient, given its check
        /// delegate and started before any email is recorded or runtime data is collected through
        /// ProductClient.
        /// </summary>
        private void InitializeDataCollect()
        {
            m_WSHPHelper = new Product.Helper.WSHPHelper();
            // DataCollectPID comes from CFBundleVersion, with a fixed fallback when that key is
            // absent.
            String guidStr = (String)(NSString)NSBundle.MainBundle.InfoDictionary.ObjectForKey((NSString)"CFBundleVersion");
            if (guidStr == null)
            {
                guidStr = "Syromex.PhoneTransfer";
            }
            m_WSHPHelper.DataCollectPID = guidStr;

            Syromex.GARNOVO.ProductClient.InitializeWithHelper(m_WSHPHelper);

            m_WSHPHelper.RegCheckDelegate = new HelperDelegate();
            m_WSHPHelper.StartHelper();
            // A registered user's email is recorded; anyone else gets an empty string.
            if (RegisterManager != null && RegisterManager.IsRegistered())
            {
                m_WSHPHelper.LocalRegisterEmail(RegisterManager.RegEmail());
            }
            else
            {
                m_WSHPHelper.LocalRegisterEmail(string.Empty);
            }

            CollectAppRuntimeData();
        }

        private void CollectAppData()
        {
            m_WSHPHelper.CommIncreaseDataCollect("PhoneMode", "PhoneRunCount");
            m_WSHPHelper.AutoCreatedIncreaseDataCollect("DateTime", "TimeStamp");
            m_WSHPHelper.CustomStringDataCollect("guidStr", "");
        }
        #endregion

        #region user interface functional
        /// <summary>
        /// Creates the UI and wires its delegates; it must run before anything touches
        /// UserInterface, AppController or DataCollect.
        /// </summary>
        public void SetupUserInterface()
        {
            UserInterface = new Transface();
            controller = new MainController();
            AppController = new MobileTransController(controller);
            DataCollect = new MobileTransDataCollect();
            UserInterface.Delegate = AppController;
            UserInterface.CollectDelegate = DataCollect;
        }

        /// <summary>
        /// Stores on DataCollect, the UI's collect delegate, the place the buy flow was opened
        /// from.
        /// </summary>
        public void SetBuyPlace(FunctionOrderFrontPlace place)
        {
            DataCollect.BuyPlace = place;
        }

        /// <summary>
        /// Stores on DataCollect the place the register flow was opened from.
        /// </summary>
        public void SetRegisterPlace(FunctionOrderFrontPlace place)
        {
            DataCollect.RegisterPlace = place;
        }
        #endregion

        #region generate log
        /// <summary>
        /// Deletes the folder and everything in it. A missing folder is skipped and any exception,
        /// such as a locked file, is swallowed, so this cleanup never aborts launch or quit.
        /// </summary>
        private static void ClearAppStore(String path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when folder/subFolder is absent or has no subdirectories, since files alone
        /// count as empty. Otherwise it runs du -sk on it and returns true only for exit code 0,
        /// and any exception returns false. Callers delete a cache only on false.
        /// </summary>
        private Boolean ValidateFolder(String folder, String subFolder)
        {
            String folderPath = Path.Combine(folder, subFolder);
            if (!Directory.Exists(folderPath))
            {
                return true;
            }
            if (Directory.GetDirectories(folderPath).Length == 0)
            {
                return true;
            }

            // /usr/bin/du
            String exePath = "/usr/bin/du";
            // A WSAppCache folder is created next to the measured one for the duration of the run,
            // and is removed in both the catch and the finally blocks.
            String tmpPath = Path.Combine(folder, "WSAppCache") ;
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            
            // The argument is relative: du runs with folder as its working directory, so a
            // subFolder of RTF becomes du -sk RTF inside it.
            String arugument = string.Format("-sk {0}", subFolder);
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(exePath, arugument);
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = folder;
                startInfo.UseShellExecute = true;
                Process extProcess = Process.Start(startInfo);
                extProcess.WaitForExit();
                int exitCode = extProcess.ExitCode;
                Loger.WriteLine("'du' exit with code = " + exitCode, LogLevel.Verbose);

                return exitCode == 0;
            }
            catch (System.Exception ex)
            {
                if (Directory.Exists(tmpPath))
                {
                    Directory.Delete(tmpPath);
                }
                Loger.WriteLine("calculate the cached size has exception: " + ex.Message, LogLevel.Verbose);
                return false;
            }
            finally
            {
                if (Directory.Exists(tmpPath))
                {
                    Directory.Delete(tmpPath);
                }
            }

        }

        /// <summary>
        /// Same du-based check as the two-argument overload, fixed to the wsappcache subfolder of
        /// folder.
        /// </summary>
        private Boolean ValidateFolder(String folder)
        {
            String folderPath = Path.Combine(folder, "wsappcache");
            if (!Directory.Exists(folderPath))
            {
                return true;
            }
            if (Directory.GetDirectories(folderPath).Length == 0)
            {
                return true;
            }

            // /usr/bin/du
            String exePath = "/usr/bin/du";
            String tmpPath = Path.Combine(folder, "WSAppCache") ;
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }

            // -s Display sum only for each argument.
            // -k Display block usage in kilobytes. (also use for BSD)
            String arugument = string.Format("-sk {0}", "wsappcache");
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(exePath, arugument);
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = folder;
                startInfo.UseShellExecute = true;
                Process extProcess = Process.Start(startInfo);
                extProcess.WaitForExit();
                int exitCode = extProcess.ExitCode;
                Loger.WriteLine("'du' exit with code = " + exitCode, LogLevel.Verbose);

                return exitCode == 0;
            }
            catch (System.Exception ex)
            {
                Loger.WriteLine("calculate the cached size has exception: " + ex.Message, LogLevel.Verbose);
                return false;
            }
        }

        /// <summary>
        /// Reports launch statistics through ProductClient and updates the run count and last start
        /// time in AppConfig, so it must run once per launch, after the config is loaded.
        /// </summary>
        private void CollectAppRuntimeData()
        {
            DateTime current = DateTime.Now;
            // Time uses the current culture's long time pattern (T), and the month entry uses the
            // month-day pattern (M).
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("RunTime-Time", current.ToString("T"));

            DateTime curdate = DateTime.Today;
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("RunTime-DayOfWeek", curdate.DayOfWeek.ToString());
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("RunTime-Month", DateTime.Now.ToString("M"));

            // write timestamp
            DateTime lastStart = ZalrelinConfig.AppConfig.System.LastStartTime;
            DateTime nowStart = ZalrelinConfig.AppConfig.System.CurrentStartTime;
            // Counts whole days between the previous and current start; TimeSpan.Days truncates,
            // so 1.9 days reports 1.
            int distance = (nowStart - lastStart).Days;
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("RunTime-Timestamp", distance.ToString());
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("LastUseTime", lastStart.ToString("T", System.Globalization.CultureInfo.InvariantCulture));

            // record YYYY-MM-DD-day
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("Comupter Date", string.Format("{0}-{1}",DateTime.Today.ToString("yyyy-M-d"), GetWeekIndex(DateTime.Today)));

            if (!ZalrelinConfig.AppConfig.System.IsFirstStart)
            {
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("First Start", string.Format("{0}-{1}", DateTime.Today.ToString("yyyy-M-d"), GetWeekIndex(DateTime.Today)));
            }

            // record run times
            int runTimeCount = ZalrelinConfig.AppConfig.System.RunTimeCount;
            // Each launch adds one, and a first launch (count 1) falls in no bucket below. The
            // buckets are 2, 3-5, 6-10, 11-20, 21-30 and over 30; for example, a count of 7
            // reports Launch Times<11,>5.
            runTimeCount = runTimeCount + 1;
            ZalrelinConfig.AppConfig.System.RunTimeCount = runTimeCount;
            if (runTimeCount == 2)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times=2");
            }
            else if (runTimeCount > 2 && runTimeCount < 6)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times<6,>2");
            }
            else if (runTimeCount > 5 && runTimeCount < 11)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times<11,>5");
            }
            else if (runTimeCount > 10 && runTimeCount < 21)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times<21,>10");
            }
            else if (runTimeCount > 20 && runTimeCount < 31)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times<31,>20");
            }
            else if (runTimeCount > 30)
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Launch Total Count", "Launch Times>30");
            }
            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("Total launch times", runTimeCount.ToString());
            // Moving the current start into LastStartTime makes the next launch measure its day
            // distance from this one.
            ZalrelinConfig.AppConfig.System.LastStartTime = ZalrelinConfig.AppConfig.System.CurrentStartTime;

            // system version
            NSDictionary sysPList = new NSDictionary("/System/Library/CoreServices/SystemVersion.plist");
            // The OS version string comes from SystemVersion.plist and is recorded only when
            // non-empty.
            String memSize = (String)(NSString)sysPList.ObjectForKey((NSString)"ProductUserVisibleVersion");

            if (!string.IsNullOrEmpty(memSize))
            {
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("OS NAME", memSize);
            }
        }

        /// <summary>
        /// Week index within the year, offset by the weekday of the same year's first day (Sunday =
        /// 0). Example: day of year 10 in a year starting on a Wednesday (3) gives (10 + 3 - 2) / 7
        /// = 1, plus 1 = 2. The year start is parsed from text using the current culture.
        /// </summary>
        private int GetWeekIndex(DateTime curDate)
        {
            String nextYear = curDate.Year.ToString() + "-1-1";
            int yearOfDay = (int)Convert.ToDateTime(nextYear).DayOfWeek;
            return ((curDate.DayOfYear + yearOfDay - 2) / 7) + 1;
        }

        #endregion

        #region test
        /// <summary>
        /// Shows the transfer window and fills it with sample groups and tasks, so the UI can be
        /// checked by hand.
        /// </summary>
        public void RunUITester()
        {
            UserInterface.TransferWindow.MakeKeyAndOrderFront(this);
            TestTaskProgress();
        }

        /// <summary>
        /// Feeds the connect window sample names, an icon, several states for each side, a 0.3
        /// progress on the destination and a connect count of 3.
        /// </summary>
        public void TestDeviceConnect()
        {
            UserInterface.ChangeMobileName(MobileIdentifier.Source, "Michael's iPhone 4sadf asjjhgjhwsadf dsf sdf ");
            UserInterface.ChangeMobileName(MobileIdentifier.Destination, "Jackson Pennys Blackberry Bold Q10");

            UserInterface.ChangeMobileIcon(MobileIdentifier.Source, NSImage.ImageNamed("WSdeviceiOS"));

            UserInterface.ChangeMobileState(MobileIdentifier.Source, MobileState.ConnectionOK);
            UserInterface.ChangeMobileState(MobileIdentifier.Destination, MobileState.Loading);

            UserInterface.ChangeMobileConnectProgress(MobileIdentifier.Destination,0.3f);
            UserInterface.ChangeMobileState(MobileIdentifier.Source, MobileState.Connecting);
            UserInterface.ChangeMobileState(MobileIdentifier.Destination, MobileState.InFailure);

            UserInterface.ChangeMobieConnectCount(3);
        }

        /// <summary>
        /// Puts sample content rows into each TransferContentState, and sets item counts and the
        /// enabled and checked flags.
        /// </summary>
        public void TestTransferContent()
        {
            UserInterface.SetContentState(TransferContent.SMS, TransferContentState.CanTransfer);
            UserInterface.SetContentState(TransferContent.Video, TransferContentState.Downloading);
            UserInterface.SetContentState(TransferContent.Ringtone, TransferContentState.Downloaded);
            UserInterface.SetContentState(TransferContent.System,TransferContentState.Transfering);
            UserInterface.SetContentState(TransferContent.Music,TransferContentState.Transfered);
            UserInterface.SetContentItemCount(TransferContent.Music,31);

            UserInterface.SetContentState(TransferContent.Message, TransferContentState.Transfering);
            UserInterface.SetContentState(TransferContent.App,TransferContentState.Transfering);
            UserInterface.SetContentItemCount(TransferContent.Message,25);
            UserInterface.SetContentItemCount(TransferContent.App,15);

            UserInterface.SetContentEnable(TransferContent.Message,false);
            UserInterface.SetContentEnable(TransferContent.App,true);
            UserInterface.SetContentChecked(TransferContent.App,true);
        }

        /// <summary>
        /// Tasks are added between TransferWillStart and TransferDidStart. The last argument of
        /// each task is the id of the group it joins (1, 16 or 2), and task ids are numbered per
        /// group from 1000, 2000 and 3000.
        /// </summary>
        public void TestTaskProgress()
        {
            UserInterface.TransferWillStart();
            {
                // Transfer Call/Contact/Calendar/Memo/Bookmark/Message
                UserInterface.AddTransferGroup(1, TransferContent.SMS,1);
                UserInterface.AddTransferTask(1000, "Reading Call Logs",1);
                UserInterface.AddTransferTask(1001, "Reading Contacts",1);
                UserInterface.AddTransferTask(1002, "Reading Calendars",1);
                UserInterface.AddTransferTask(1003, "Reading Memos",1);
                UserInterface.AddTransferTask(1004, "Reading Bookmarks",1);
                UserInterface.AddTransferTask(1005, "Reading Messages",1);
            }

            {
                //  Transfer Music
                UserInterface.AddTransferGroup(16, TransferContent.Music,2);
                UserInterface.AddTransferTask(2000, "Transfering Musics",16);
                UserInterface.AddTransferTask(2001, "Transfering Ringtones",16);
            }

            {
                // 	Transfer Video
                UserInterface.AddTransferGroup(2, TransferContent.Video,2);
                UserInterface.AddTransferTask(3000, "Preparing Videos",2);
                UserInterface.AddTransferTask(3001, "Transfering Videos",2);
                UserInterface.AddTransferTask(3002, "Transfering Movies",2);
                UserInterface.AddTransferTask(3003, "Transfering Podcasts",2);
                UserInterface.AddTransferTask(3004, "Transfering iTunes U",2);
                UserInterface.AddTransferTask(3005, "Transfering Television Shows",2);
                UserInterface.AddTransferTask(3006, "Transfering Music Videos",2);
                UserInterface.AddTransferTask(3007, "Transfering Video Rentals",2);
                UserInterface.AddTransferTask(3008, "Transfering Other Videos", 2);
            }

            UserInterface.TransferDidStart();

            UserInterface.TransferWindow.MakeKeyAndOrderFront(this);
            UserInterface.SetTransferProgress(0.5f);

            UserInterface.SetTaskState(1000, TransferTaskState.Finished);
            UserInterface.SetTaskState(2000, TransferTaskState.Failed);
            UserInterface.SetTaskState(2001,TransferTaskState.Skipped);
            UserInterface.SetTaskState(3000,TransferTaskState.Transfering);

            // Task 2000 goes to Failed, then gets 0.32 progress, then becomes Skipped, which
            // exercises a state change after progress.
            UserInterface.SetTaskProgress(2000, 0.32f);
            UserInterface.SetTaskState(2000, TransferTaskState.Skipped);

            // Group 16, the music group, is flagged as an exception.
            UserInterface.SetGroupState(16, TransferGroupState.Exception);
        }
        #endregion

        #region simulate itunes autosync
        private void opentunesAutoSync()
        {
            bool isOpen = TunesUtils.IsiTunesAutoSyncOpened();
            Console.WriteLine(String.Format("is ituenssyncis open = {0}",isOpen));
            if (isOpen)
            {
                TunesUtils.CloseiTunesAutoSync();
                isOpen = TunesUtils.IsiTunesAutoSyncOpened();
                Console.WriteLine(String.Format("is ituenssyncis open = {0}", isOpen));

                TunesUtils.OpeniTunesAutoSync();
                isOpen = TunesUtils.IsiTunesAutoSyncOpened();
                Console.WriteLine(String.Format("is ituenssyncis open = {0}", isOpen));
            }
            else
            {
                TunesUtils.OpeniTunesAutoSync();
                isOpen = TunesUtils.IsiTunesAutoSyncOpened();
                Console.WriteLine(String.Format("is ituenssyncis open = {0}", isOpen));

                TunesUtils.CloseiTunesAutoSync();
                isOpen = TunesUtils.IsiTunesAutoSyncOpened();
                Console.WriteLine(String.Format("is ituenssyncis open = {0}", isOpen));
            }
        }
        #endregion

        #region trace log

        /// <summary>
        /// Returning true makes closing the last window quit the app, which then calls
        /// WillTerminate; the crash reporter is stopped first.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            CheckUp.stopCrashReporter();
            return true;
        }
        // avoid the lastest log file occurrence
        private static void CheckForLogLength(String path, long maxLength)
        {
            // An empty path is ignored. A file larger than maxLength bytes is deleted outright
            // rather than trimmed, and any IO error is swallowed.
            if (path.Length > 0)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        FileInfo info = new FileInfo(path);
                        long fileLength = info.Length;
                        if (fileLength > maxLength)
                        {
                            File.Delete(path);
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Climbs three directory levels from the app's base directory and places LogApp.log there;
        /// if the base directory ends with a separator, the first step only strips that separator.
        /// </summary>
        public static String CocoaLogPath()
        {
            String exePath = System.AppDomain.CurrentDomain.BaseDirectory;
            for (Int32 i = 0; i < 3; ++i)
            {
                exePath = System.IO.Path.GetDirectoryName(exePath);
            }
            String cocoaLogPath = System.IO.Path.Combine(exePath, "LogApp.log");

            return cocoaLogPath;
        }

        /// <summary>
        /// The log is named after the data folder itself: a data path ending in X gives X.log
        /// inside that folder.
        /// </summary>
        public static String TransLowLogPath()
        {
            String appPath = Path.GetFileNameWithoutExtension(ZalrelinConfig.MyAppDataPath);
            String transLogPath = Path.Combine(ZalrelinConfig.MyAppDataPath, appPath + ".log");

            return transLogPath;
        }

        /// <summary>
        /// Same folder and base name as TransLowLogPath, with a .db.log extension.
        /// </summary>
        public static String DeviceDbLogPath()
        {
            String appPath = Path.GetFileNameWithoutExtension(ZalrelinConfig.MyAppDataPath);
            String deviceDbLogPath = Path.Combine(ZalrelinConfig.MyAppDataPath, appPath + ".db.log");

            return deviceDbLogPath;
        }

        /// <summary>
        /// The controller exists only after SetupUserInterface has run.
        /// </summary>
        public void ForceReload()
        {
            controller.ForceReloadDevice();
        }

        /// <summary>
        /// Needs Config, so it runs after InitializeAppConfig. The log file is first deleted if it
        /// exceeds 3 MiB (3,145,728 bytes), then a timestamped file listener writes to it.
        /// </summary>
        private static void InitializeTracer()
        {
            String transLowLog = TransLowLogPath();

            CheckForLogLength(transLowLog, 3 * 1024 * 1024);

            // Clearing a collection also removes its default listener. The file listener below is
            // added to Trace either way, so file logging stays on even when TraceView is false.
            if (!Config.Logger.DebugView)
            {
                Debug.Listeners.Clear();
            }
            if (!Config.Logger.TraceView)
            {
                Trace.Listeners.Clear();
            }
            // AutoFlush writes each trace line to the file immediately.
            Trace.AutoFlush = true;
            TextWriterTraceListener appListener = new TextWriterTraceListener(transLowLog);
            appListener.TraceOutputOptions |= TraceOptions.DateTime;
            int res3 = Trace.Listeners.Add(appListener);
            PhoneTransferTrace.Log(String.Format("{0} Initialize, Enter \"{1}\"", MyApp.ProductName, TransLowLogPath()));
        }
        #endregion

        #region App Resource
        /// <summary>
        /// Returns the file's MD5 as 32 lowercase hex characters (16 bytes, two per byte), or an
        /// empty string when the file cannot be opened or read; the exception text goes to the
        /// console.
        /// </summary>
        private string ComputeFileMD5(String path)
        {
            try
            {
                System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
            return String.Empty;
        }

        // MonoMac.Foundation.NSBundle.MainBundle.BundlePath is ../MobileTrans/WSTransfer.app/Contents/Resources
        private void RestoreAppResource()
        {
            // The shared copy lives in a WSTransfer folder under the parent of
            // LocalApplicationData. It is refreshed only when it already exists there, and never
            // created here.
            String apPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            apPath = System.IO.Path.GetDirectoryName(apPath);
            String volFilePath = System.IO.Path.Combine(new string[] { System.IO.Path.Combine(apPath, "WSTransfer/currentversion.ws")});
            if (NSFileManager.DefaultManager.FileExists(volFilePath))
            {
                String volMD5 = ComputeFileMD5(volFilePath);
                System.Console.WriteLine("MD5 1:" + volMD5);
                String newFilePath = Path.Combine(ZalrelinConfig.AppPath, "currentversion.ws");
                String newMD5 = ComputeFileMD5(newFilePath);
                System.Console.WriteLine("MD5 2:" + newMD5);

                // Different hashes replace the shared copy with the bundled one. If both hashes
                // are empty because of failed reads, they compare equal and nothing is copied.
                if (!volMD5.Equals(newMD5))
                {
                    NSError err;
                    // Results of the remove and copy are not checked; the copy needs the target
                    // gone first, since NSFileManager does not overwrite.
                    bool bExistRemove = NSFileManager.DefaultManager.Remove(volFilePath, out err);
                    bool bExistCopy = NSFileManager.DefaultManager.Copy(newFilePath, volFilePath, out err);
                }
            }
        }

        // extract the resource setting.xml
        private void InitializeAppResource()
        {
            // Unlike RestoreAppResource, a missing shared setting.wapp is created from the bundled
            // copy, and an existing one is replaced only when its MD5 differs from the bundled
            // file.
            String apPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            apPath = System.IO.Path.GetDirectoryName(apPath);

            String volFilePath = System.IO.Path.Combine(new string[] { System.IO.Path.Combine(apPath, "WSTransfer/setting.wapp")});
            String internalResPath = System.IO.Path.Combine(NSBundle.MainBundle.ResourcePath, "setting.wapp");
            if (NSFileManager.DefaultManager.FileExists(volFilePath))
            {
                String volMD5 = ComputeFileMD5(volFilePath);
                System.Console.WriteLine("MD5 1:" + volMD5);
                String newMD5 = ComputeFileMD5(internalResPath);
                System.Console.WriteLine("MD5 2:" + newMD5);

                if (!volMD5.Equals(newMD5))
                {
                    NSError err;
                    bool bExistRemove = NSFileManager.DefaultManager.Remove(volFilePath, out err);
                    bool bExistCopy = NSFileManager.DefaultManager.Copy(internalResPath, volFilePath, out err);
                }
            }
            else
            {
                NSError err3;
                NSFileManager.DefaultManager.Copy(internalResPath, volFilePath,out err3);
            }
        }
        #endregion

        #region app config
        /// <summary>
        /// Must run before anything reading ZalrelinConfig.AppConfig or Config. The user's setting.wapp
        /// is copied from the bundle only when it is absent, so existing user settings are never
        /// overwritten here.
        /// </summary>
        private void InitializeAppConfig()
        {
            // Mac PlatformID: 0x003F(Hex)=63(Dec), Build:1125
            ZalrelinConfig.AppPath = NSBundle.MainBundle.ResourcePath;
            // Creates the data folder and any missing parents; an existing folder is left as it
            // is.
            NSFileManager.DefaultManager.CreateDirectory(ZalrelinConfig.MyAppDataPath, true, null);

            string resourceR = NSBundle.MainBundle.PathForResource("setting", "wapp");

            string fileDestR = ZalrelinConfig.MyAppDataPath + "/" + "setting.wapp";

            if (!NSFileManager.DefaultManager.FileExists(fileDestR))
            {
                NSError err3;
                NSFileManager.DefaultManager.Copy(resourceR, fileDestR, out err3);
            }

            // The bundled copy backs the resource config and the user copy backs Config, which
            // takes the app version as its last argument.
            ZalrelinConfigAppResource.AppConfigAppResource = new ZalrelinConfigAppResource(resourceR, MobilePlatformID.Mac, 1125, MyApp.ProductName, MyApp.ProductName);
            Config = new ZalrelinConfig(fileDestR, MobilePlatformID.Mac, 1125, MyApp.ProductName, MyApp.Version.ToString());
            ZalrelinConfig.AppConfig = Config;
        }
        #endregion

        #region AUP
        /// <summary>
        /// On macOS 10.7 or later, this stores YES for NSFullScreenMenuItemEverywhere in the app's
        /// defaults. The minor check applies to any major of 10 or more, so 10.6 skips it and 10.9
        /// sets it.
        /// </summary>
        private void choice()
        {
            int majorVersion = TransUtils.MacOSXVersionMajor();
            int minorVersion = TransUtils.MacOSXVersionMinor();

            if(majorVersion >= 10 )
            {
                if (minorVersion >= 7 )
                {
                    NSUserDefaults.StandardUserDefaults.SetString("YES", "NSFullScreenMenuItemEverywhere");
                }
            }
        }

        /// <summary>
        /// Searches the menu tree depth-first. Items with a submenu are searched but never matched
        /// themselves, a null target matches any target, and the first item with the action is
        /// returned, or null if none matches.
        /// </summary>
        private NSMenuItem findMenuItemByTargetAction(NSMenu menu, NSObject target, Selector action)
        {
            foreach (NSMenuItem item in menu.ItemArray())
            {
                if (!item.HasSubmenu)
                {
                    if (item.Target == target || target == null)
                    {
                        if (item.Action == action)
                        {
                            return item;
                        }
                    }
                }
                else
                {
                    NSMenuItem res = findMenuItemByTargetAction(item.Submenu, target, action);
                    if (res != null)
                    {
                        return res;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each title is used as its own lookup key; when the strings table has no entry, Cocoa
        /// returns the key, so untranslated titles stay unchanged. Submenus are walked recursively.
        /// </summary>
        private void localizeMenu(NSMenu menu)
        {
            if (menu.Title != null)
            {
                menu.Title = NSBundle.MainBundle.LocalizedString(menu.Title,String.Empty);
            }
            for (int i = 0; i < menu.Count; ++i )
            {
                NSMenuItem item = menu.ItemAt(i);
                item.Title = NSBundle.MainBundle.LocalizedString(item.Title,String.Empty);
                if (item.HasSubmenu)
                {
                    localizeMenu(item.Submenu);
                }
            }
        }

        private void InitializeTools()
        {
            // update the Menu IBOutlet item according to the version
            NSString appName = (NSString)NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName");
            NSBundle mainBundle = NSBundle.MainBundle;

            // The about and twitter items must target this delegate, the quit item the shared
            // application, and the support item may have any target.
            NSMenuItem aboutItem = findMenuItemByTargetAction(NSApplication.SharedApplication.MainMenu, this, new Selector("clickAboutMenuItem:"));
            NSMenuItem supportItem = findMenuItemByTargetAction(NSApplication.SharedApplication.MainMenu, null, new Selector("clickSupportMenuItem:"));
            NSMenuItem quitItem = findMenuItemByTargetAction(NSApplication.SharedApplication.MainMenu, NSApplication.SharedApplication, new Selector("terminate:"));
            NSMenuItem twitterItem = findMenuItemByTargetAction(NSApplication.SharedApplication.MainMenu, this, new Selector("clickBecomeTwitterFansMenuItem:"));
            // Each localized format string takes the app name as {0}.
            aboutItem.Title = String.Format(NSBundle.MainBundle.LocalizedString("MenuItemAboutAppName", String.Empty), appName);
            supportItem.Title = String.Format(NSBundle.MainBundle.LocalizedString("MenuItemSupportAppName", String.Empty), appName);
            quitItem.Title = String.Format(NSBundle.MainBundle.LocalizedString("MenuItemQuitAppName", String.Empty), appName);

            NSObject customIdent = NSBundle.MainBundle.ObjectForInfoDictionary("SUEnableAutomaticChecks");
            // The twitter item shares the automatic-update switch and is shown only when
            // SUEnableAutomaticChecks is exactly 1.
            if (String.Compare(((NSString)customIdent).ToString(), "1") == 0)
            {
                twitterItem.Hidden = false;
            }
            else
            {
                twitterItem.Hidden = true;
            }
            // Runs after the three titles above are formatted, so those titles are themselves
            // looked up as keys and stay unchanged unless the strings table has them.
            localizeMenu(NSApplication.SharedApplication.MainMenu);
            #region AUP
            NSMenuItem feedBackItem = findMenuItemByTargetAction(NSApplication.SharedApplication.MainMenu, this, new Selector("clickFAQMenuItem:"));
            String currentLang = ((NSString)NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion")).ToString();
            String langName = "abeLead";
            // The FAQ item is hidden unless CFBundleVersion equals the fixed string; if the item
            // is not found, nothing is hidden.
            if (currentLang != null && feedBackItem != null)
            {
                if (!currentLang.Equals(langName))
                {
                    feedBackItem.Hidden = true;
                }
            }
            #endregion
            // check the enabled selection
            NSApplication.SharedApplication.MainMenu.ItemAt(0).Title = (string)appName;
            // The first menu's title and its submenu title are both set to the app name last,
            // after localization, so localizeMenu cannot replace them.
            NSApplication.SharedApplication.MainMenu.ItemAt(0).Submenu.Title = (string)appName;
        }

        #region Event Action
        /// <summary>
        /// Opens the URL stored in Info.plist under strKey with the default handler. A missing key
        /// does nothing, and the open result is ignored.
        /// </summary>
        public void OpenProductURL(String strKey)
        {
            NSString suplURLstring = (NSString)NSBundle.MainBundle.ObjectForInfoDictionary(strKey);
            if (suplURLstring != (NSString)null)
            {
                NSUrl suphupURL = new NSUrl((string)suplURLstring);
                if (suphupURL != null)
                {
                    bool success = NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl((string)suplURLstring));
                }
            }
        }
        #endregion

        #region AUP
        /// <summary>
        /// Exported so Objective-C code can ask for it; this build answers NO.
        /// </summary>
        [Export("isAppstoreProduct")]
        public bool isAppstoreProduct()
        {
            return false;
        }

		[Export("commIncreaseDataCollect:key:")]
        public void commIncreaseDataCollect(nint val, nint key)
        {
        }

        [Export("autoCreatedIncreaseDataCollect:key:")]
        public void autoCreatedIncreaseDataCollect(nint val, nint key)
        {
        }
        #endregion

        #region Menu Action
        [Action("clickAboutMenuItem:")]
        void clickAboutMenuItem(NSObject sender)
        {
            if (UserInterface != null)
            {
                UserInterface.ShowAboutPanel();
            }
        }

        [Action("clickBecomeTwitterFansMenuItem:")]
        void clickBecomeTwitterFansMenuItem(NSObject sender)
        {
            OpenProductURL("VTAPP_TWITTER");
        }

        /// <summary>
        /// Saves the update reserve data before Sparkle's manual check; without an updater, the
        /// item does nothing.
        /// </summary>
        [Action("clickCheckUpdateMenuItem:")]
        void clickCheckUpdateMenuItem(NSObject sender)
        {
            if (standardUpdater != null)
            {
                bool b = TransUtils.AutoSaveUpdateReserve();
                standardUpdater.CheckForUpdates(sender);
            }
        }

        [Action("clickFAQMenuItem:")]
        void clickFAQMenuItem(NSObject sender)
        {
            if (Reg != null)
            {
                Reg.ClickSupportURL(sender);
            }
        }

        // The Help menu's support item, which InitializeTools titles "Support <app>", opens the
        // support page as the FAQ item does.
        [Action("clickSupportMenuItem:")]
        void clickSupportMenuItem(NSObject sender)
        {
            if (Reg != null)
            {
                Reg.ClickSupportURL(sender);
            }
        }

        /// <summary>
        /// Gathers the transfer log, the LogApp log and every iOS.db.log found one level inside the
        /// data folder, in folders whose names are at least 36 characters long. It then opens the
        /// feedback window with these files and the registered email, or null when unregistered.
        /// </summary>
        [Action("clickFeedbackMenuItem:")]
        void clickFeedbackMenuItem(NSObject sender)
        {
            // Operation the reserved data to feedback
            if (UserInterface != null)
            {
                // LogApp and Transfer.log and deviceDb.log
                NSMutableArray attachments = new NSMutableArray();
                String transLogPath = TransLowLogPath();
                if (transLogPath != null)
                {
                    attachments.Add(new NSString(transLogPath));
                }
                String cocoaLogPath = CocoaLogPath();
                if (cocoaLogPath != null)
                {
                    attachments.Add(new NSString(cocoaLogPath));
                }
                // %UserAppRoot%/Container/Data/Library/Application Support/<appname>/%Id%/<appname>.db.log
                foreach (DirectoryInfo dir in new DirectoryInfo(ZalrelinConfig.MyAppDataPath).GetDirectories())
                {
                    if (dir.Name.Length < 36)
                    {
                        continue;
                    }
                    String dbLogPath = Path.Combine(dir.FullName, "iOS.db.log");
                    if (NSFileManager.DefaultManager.FileExists(dbLogPath))
                    {
                        attachments.Add(new NSString(dbLogPath));
                    }
                }

                String registeredEmail = null;
                if (RegisterManager != null && RegisterManager.IsRegistered())
                {
                    registeredEmail = RegisterManager.RegEmail();
                }
                UserInterface.InitializeFeedback(attachments, registeredEmail);
                UserInterface.FeedbackWindow.MakeKeyAndOrderFront(sender);
            }
        }

        /// <summary>
        /// Counts the click through ProductClient before opening the live chat URL from Info.plist.
        /// </summary>
        [Action("clickLiveChatMenuItem:")]
        void clickLiveChatMenuItem(NSObject sender)
        {
            Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("helpBtnClk", "helpBtnClick=Mac");

            OpenProductURL("VT_AppLiveTimeURL");
        }

        [Action("clickOnlineHelpMenuItem:")]
        void clickOnlineHelpMenuItem(NSObject sender)
        {
            if (Reg != null)
            {
                Reg.ClickHelpOnlineURL(sender);
            }
        }

        /// <summary>
        /// Records ManualMenu as the buy place when IsCopyBtnClicked is set, and StoreMenu
        /// otherwise, before opening the buy URL; nothing happens while Reg is null.
        /// </summary>
        [Action("clickOrderMenuItem:")]
        void clickOrderMenuItem(NSObject sender)
        {
            if (Reg != null)
            {
                if (IsCopyBtnClicked)
                {
                    SetBuyPlace(FunctionOrderFrontPlace.ManualMenu);
                }
                else
                {
                    SetBuyPlace(FunctionOrderFrontPlace.StoreMenu);
                }
                Reg.ClickBuyURL(sender);
            }
        }

        [Action("clickPreferencesMenuItem:")]
        void clickPreferencesMenuItem(NSObject sender)
        {
        }

        /// <summary>
        /// Sets both place values the same way as the order action, then shows the sheet. There is
        /// no Reg null check here, so it relies on launch having finished InitializeRegister.
        /// </summary>
        [Action("clickRegisterMenuItem:")]
        void clickRegisterMenuItem(NSObject sender)
        {
            if (IsCopyBtnClicked)
            {
                SetBuyPlace(FunctionOrderFrontPlace.ManualMenu);
                SetRegisterPlace(FunctionOrderFrontPlace.ManualMenu);
            }
            else
            {
                SetBuyPlace(FunctionOrderFrontPlace.StoreMenu);
                SetRegisterPlace(FunctionOrderFrontPlace.StoreMenu);
            }
            Reg.ShowRegisterSheet(this);
        }

        /// <summary>
        /// Shows the register sheet without touching the place values, so DataCollect keeps
        /// whatever was set last.
        /// </summary>
        public void showReegisterSheet()
        {
            Reg.ShowRegisterSheet(this);
        }

        [Action("clickReviewMenuItem:")]
        void clickReviewMenuItem(NSObject sender)
        {
            OpenProductURL("BendiTransfer_ReviewURL");
        }

        [Action("clickViewFacebookMenuItem:")]
        void clickViewFacebookMenuItem(NSObject sender)
        {
            OpenProductURL("VTAPP_FACEBOOK");
        }
        #endregion
        #endregion
    }
}
