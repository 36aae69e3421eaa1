// Stand-in for the native Transface class: the program's windows (the MobileTrans.UI.Transface binding sends
// it its messages). The windows are a console: each message is printed as one readable line ("ui: ...").
// What the user would do in the windows is typed (the commands below, listed by "help"); each becomes the
// delegate's callback (TransfaceDelegate) with its arguments, sent through the runtime stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("Transface")]
	class Transface : NativeObject
	{
		static readonly string [] windowNames = { "connect", "transfer", "trialLimit", "feedback", "usbDebugTip", "androidAuthorizeTip",
			"androidRecommendation", "androidReconnectTip", "iosRecommendation", "LGPTP" };
		readonly Dictionary<string, NSWindow> windows = windowNames.ToDictionary (n => n, n => new NSWindow (n));
		IntPtr uiDelegate;
		NSArray devices;
		NSArray restoreData;
		int trialStatus;

		public Transface ()
		{
			Command ("start", "", a => Call ("startTransfer"));
			Command ("cancel", "", a => Call ("cancelTransfer"));
			Command ("swap", "", a => Call ("swapSourceAndDestination"));
			Command ("replace", "", a => Call ("randomReplaceMobile"));
			Command ("supported", "", a => Call ("readSupportedList"));
			Command ("clear", "on|off", a => Call ("setClearDestination:", On (a [0])));
			Command ("content", "<content> on|off", a => Call ("content:setTransfering:", UIEnum.Parse ("TransferContent", a [0]), On (a [1])));
			Command ("retry", "source|destination", a => Call ("retryConnectMobile:", Mobile (a [0])));
			Command ("stopconnect", "source|destination", a => Call ("stopConnectMobile:", Mobile (a [0])));
			Command ("system", "source|destination", a => Print (Phone (Mobile (a [0])) + " system: " + UIEnum.Name ("MobileSystemType", (int) Call ("systemTypeOfMobile:", Mobile (a [0])))));
			Command ("trialregister", "", a => Call ("trialRegist"));
			Command ("register", "", a => Call ("showRegisterSheet"));
			Command ("mode", "<mode> [<restore mode>]", a => Call ("enterTransferPage:restore:", UIEnum.Parse ("TransMode", a [0]), UIEnum.Parse ("RestoreMode", a.Length > 1 ? a [1] : "0")));
			Command ("exit", "", a => Call ("exitTransferPage"));
			Command ("restoremode", "<restore mode>", a => Call ("changeRestoreMode:", UIEnum.Parse ("RestoreMode", a [0])));
			Command ("devices", "", a => {
				devices = Runtime.GetNSObject<NSArray> ((IntPtr) (Call ("devices") ?? IntPtr.Zero));
				List ("device", devices);
			});
			Command ("pick", "<device number> source|destination", a => Call ("changeConnectDevice:forMobile:", Item (devices, a [0]), Mobile (a [1])));
			Command ("backups", "", a => List ("backup", restoreData));
			Command ("backup", "<backup number>", a => Call ("changeSelectRestore:", Item (restoreData, a [0])));
			Command ("delete", "<backup number>", a => Call ("deleteBackupFile:", Item (restoreData, a [0])));
			Command ("music", "<playlist number>...", a => Call ("changeiTunesMusicSelects:", NSArray.FromNSObjects (a.Select (n => Item (restoreData, n)).ToArray ())));
			Command ("bbpath", "<folder>", a => Call ("addBlackBerryBackupSearchPath:", new NSString (string.Join (" ", a))));
			Command ("icloud", "<folder> [<key>=<value>...] [force]", a => Call ("changeiCloudBackup:deviceInfo:forceLoad:", new NSString (a [0]),
				NSDictionary.FromObjectsAndKeys (a.Skip (1).Where (p => p.Contains ("=")).Select (p => (object) p.Substring (p.IndexOf ('=') + 1)).ToArray (),
					a.Skip (1).Where (p => p.Contains ("=")).Select (p => (object) p.Substring (0, p.IndexOf ('='))).ToArray ()), a.Contains ("force")));
			Command ("bbkey", "<account> <password> [<key>]", a => Call ("sendBlackBerry10KeyWithAccount:password:secretKey:", a [0], a [1], a.Length > 2 ? (object) a [2] : IntPtr.Zero));
			Command ("bbcancel", "", a => Call ("cancelBB10BackupDecrypt"));
			Command ("erase", "prepare <task>|start|stop", a => {
				if (a [0] == "prepare")
					Call ("prepareSEWipeData:", int.Parse (a [1]));
				else
					Call (a [0] == "start" ? "startSEWipeData" : "stopSEWipeData");
			});
			Command ("registered", "", a => Print ("registered: " + Call ("isRegistered")));
			Command ("devicelimit", "", a => Print ("device limit reached: " + Call ("isDeviceLimit")));
			Command ("showagain", "", a => Call ("clickShowAgainButton"));
			Command ("trial", "try|cancel", a => {
				trialStatus = a [0] == "try" ? (int) NSAlertType.DefaultReturn : (int) NSAlertType.AlternateReturn;
				windows ["trialLimit"].Close ();
			});
		}

		static void Command (string name, string usage, Action<string []> run)
		{
			int needed = usage.Split (' ').Count (w => w.StartsWith ("<") || w.Contains ("|"));
			MainLoop.AddCommand (name, usage, a => {
				if (a.Length < needed)
					Print ("usage: " + name + " " + usage);
				else
					run (a);
			});
		}

		// A message to the delegate, if it answers it (respondsToSelector:).
		object Call (string selector, params object [] args)
		{
			if (uiDelegate == IntPtr.Zero || !Runtime.RespondsToSelector (uiDelegate, selector)) {
				Print ("the delegate does not answer " + selector);
				return null;
			}
			return Runtime.Send (uiDelegate, Selector.GetHandle (selector), args.Select (x => x is NSObject ? ((NSObject) x).Handle : x is string ? NSString.CreateNative ((string) x) : x).ToArray ());
		}

		static bool On (string typed)
		{
			return typed == "on" || typed == "yes" || typed == "1" || typed == "true";
		}

		static int Mobile (string typed)
		{
			return UIEnum.Parse ("MobileIdentifier", typed);
		}

		static NSObject Item (NSArray list, string typed)
		{
			int n = int.Parse (typed);
			if (list == null || n < 1 || n > list.Count)
				throw new ArgumentException ("no number " + typed + " in the list");
			return Runtime.GetNSObject (list.ValueAt ((uint) n - 1));
		}

		static void List (string what, NSArray list)
		{
			if (list == null || list.Count == 0)
				Print ("no " + what + "s");
			for (uint i = 0; list != null && i < list.Count; i++)
				Print (what + " " + (i + 1) + ": " + Runtime.GetNSObject (list.ValueAt (i)).Description);
		}

		static void Print (string line)
		{
			MainLoop.Print ("ui: " + line);
		}

		static string Phone (int mobile)
		{
			return "phone " + UIEnum.Name ("MobileIdentifier", mobile);
		}

		static string Content (int content)
		{
			return "content " + UIEnum.Name ("TransferContent", content);
		}

		static string Percent (float progress)
		{
			return Math.Round (progress * 100) + "%";
		}

		static NSAlert Alert (string message, string text)
		{
			return NSAlert.WithMessage (message, "OK", "Cancel", null, text);
		}

		[Export ("setDelegate:")]
		void SetDelegate (IntPtr value) { uiDelegate = value; }

		[Export ("setCollectDelegate:")]
		void SetCollectDelegate (IntPtr value) { }

		[Export ("connectWindow")]
		NSWindow ConnectWindow () { return windows ["connect"]; }

		[Export ("transferWindow")]
		NSWindow TransferWindow () { return windows ["transfer"]; }

		[Export ("trialLimitWindow")]
		NSWindow TrialLimitWindow () { return windows ["trialLimit"]; }

		[Export ("feedbackWindow")]
		NSWindow FeedbackWindow () { return windows ["feedback"]; }

		[Export ("usbDebugTipWindow")]
		NSWindow UsbDebugTipWindow () { return windows ["usbDebugTip"]; }

		[Export ("androidAuthorizeTipWindow")]
		NSWindow AndroidAuthorizeTipWindow () { return windows ["androidAuthorizeTip"]; }

		[Export ("androidRecommendationWindow")]
		NSWindow AndroidRecommendationWindow () { return windows ["androidRecommendation"]; }

		[Export ("androidReconnectTipWindow")]
		NSWindow AndroidReconnectTipWindow () { return windows ["androidReconnectTip"]; }

		[Export ("iosRecommendationWindow")]
		NSWindow IosRecommendationWindow () { return windows ["iosRecommendation"]; }

		[Export ("LGPTPWindow")]
		NSWindow LGPTPWindow () { return windows ["LGPTP"]; }

		[Export ("mobile:didChangeName:")]
		void MobileName (int mobile, string name) { Print (Phone (mobile) + ": name \"" + name + "\""); }

		[Export ("mobile:didChangeIcon:")]
		void MobileIcon (int mobile, NSImage icon) { Print (Phone (mobile) + ": icon " + icon.Description); }

		[Export ("mobile:didChangeState:")]
		void MobileState (int mobile, int state) { Print (Phone (mobile) + ": " + UIEnum.Name ("MobileState", state)); }

		[Export ("mobile:didChangeConnectProgress:")]
		void MobileProgress (int mobile, float progress) { Print (Phone (mobile) + ": connecting " + Percent (progress)); }

		[Export ("mobile:didChangeTotalCapacity:")]
		void MobileCapacity (int mobile, long capacity) { Print (Phone (mobile) + ": capacity " + capacity + " bytes"); }

		[Export ("mobileDidChangeConnectCount:")]
		void ConnectCount (int count) { Print ("phones connected: " + count); }

		[Export ("destionationDidChangeClearState:")]
		void ClearState (bool clear) { Print ("destination: clear before copy " + (clear ? "on" : "off")); }

		[Export ("setFlipEnabled:")]
		void FlipEnabled (bool enabled) { Print ("swap button " + (enabled ? "enabled" : "disabled")); }

		[Export ("setTransferEnabled:")]
		void TransferEnabled (bool enabled) { Print ("start button " + (enabled ? "enabled" : "disabled")); }

		[Export ("content:didChangeState:")]
		void ContentState (int content, int state) { Print (Content (content) + ": " + UIEnum.Name ("TransferContentState", state)); }

		[Export ("content:didChangeCheckState:")]
		void ContentChecked (int content, bool check) { Print (Content (content) + ": " + (check ? "checked" : "unchecked")); }

		[Export ("content:didChangeEnable:")]
		void ContentEnabled (int content, bool enable) { Print (Content (content) + ": " + (enable ? "enabled" : "disabled")); }

		[Export ("content:didChangeItemCount:")]
		void ContentCount (int content, int count) { Print (Content (content) + ": " + count + " items"); }

		[Export ("transferWillStart")]
		void TransferWillStart () { Print ("transfer: will start"); }

		[Export ("transferDidStart")]
		void TransferDidStart () { Print ("transfer: started"); }

		[Export ("addTransferGroup:forContent:itemCount:")]
		void AddGroup (int group, int content, int count) { Print ("transfer group " + group + " (" + UIEnum.Name ("TransferContent", content) + "): " + count + " tasks"); }

		[Export ("addTransferTask:title:inGroup:")]
		void AddTask (int task, string title, int group) { Print ("transfer task " + task + " in group " + group + ": " + title); }

		[Export ("task:didChangeState:")]
		void TaskState (int task, int state) { Print ("transfer task " + task + ": " + UIEnum.Name ("TransferTaskState", state)); }

		[Export ("task:didChangeTransferProgress:")]
		void TaskProgress (int task, float progress) { Print ("transfer task " + task + ": " + Percent (progress)); }

		[Export ("group:didChangeFinishItemCount:")]
		void GroupFinished (int group, int count) { Print ("transfer group " + group + ": " + count + " done"); }

		[Export ("group:didChangeState:")]
		void GroupState (int group, int state) { Print ("transfer group " + group + ": " + UIEnum.Name ("TransferGroupState", state)); }

		[Export ("transferProgressDidChanged:")]
		void TransferProgress (float progress) { Print ("transfer: " + Percent (progress)); }

		[Export ("transferStateDidChanged:")]
		void TransferState (int state) { Print ("transfer: " + UIEnum.Name ("TransferState", state)); }

		[Export ("modeChanged:restore:")]
		void ModeChanged (int mode, int restore) { Print ("mode " + UIEnum.Name ("TransMode", mode) + ", restore " + UIEnum.Name ("RestoreMode", restore)); }

		[Export ("setRestoreData:")]
		void SetRestoreData (NSArray data)
		{
			restoreData = data;
			List ("backup", data);
		}

		[Export ("setiTunesMusicSelectSize:")]
		void MusicSelectSize (string size) { Print ("music selected: " + size); }

		[Export ("commonAlert:")]
		NSAlert CommonAlert (int alert) { return Alert (UIEnum.Name ("TransferAlertID", alert), null); }

		[Export ("commonAlert:withString:")]
		NSAlert CommonAlertWithString (int alert, string text) { return Alert (UIEnum.Name ("TransferAlertID", alert), text); }

		[Export ("clearDataAlert:withPhone:")]
		NSAlert ClearDataAlert (NSArray contents, string phone) { return Alert ("clear the data on " + phone + " first", contents.Description); }

		[Export ("confirmContentAlert:destinationPhone:")]
		NSAlert ConfirmContentAlert (string source, string destination) { return Alert ("copy from " + source + " to " + destination, null); }

		[Export ("initializeTrialLimit:")]
		void InitializeTrialLimit (NSArray contacts) { Print ("trial window: " + (contacts == null ? 0 : contacts.Count) + " contacts would be copied; type trial try|cancel"); }

		[Export ("trialLimitWindowReturnStatus")]
		int TrialStatus () { return trialStatus; }

		// The number of phones the licence lets the program copy to.
		[Export ("transferLimitTimes")]
		int TransferLimitTimes () { return 5; }

		[Export ("initializeFeedback:userEmail:")]
		void InitializeFeedback (NSArray logs, string email) { Print ("feedback: " + (logs == null ? 0 : logs.Count) + " logs attached, from " + (email ?? "(no email)")); }

		[Export ("showAboutPanel")]
		void ShowAboutPanel () { Print ("about panel shown"); }

		[Export ("registVerifyThread")]
		NSThread RegistVerifyThread () { return new NSThread (); }

		[Export ("showBlackBerryGuide")]
		void ShowBlackBerryGuide () { Print ("BlackBerry backup guide shown"); }

		[Export ("getBlackBerryPasswordWithAccount:withPIN:")]
		void AskBlackBerryPassword (string account, string pin) { Print ("BlackBerry ID password asked for " + account + " (PIN " + pin + "); type bbkey or bbcancel"); }

		[Export ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
		void BlackBerryDecrypted (int error, bool valid, string key) { Print ("BlackBerry backup: " + (valid ? "password accepted" : "decrypt ended, error " + error)); }

		[Export ("openWipeWindowForSE")]
		void OpenWipeWindow () { Print ("erase window shown"); }

		[Export ("openConfirmWipeWindow")]
		void OpenConfirmWipeWindow () { Print ("erase confirmation shown"); }

		[Export ("transferTaskForSE:status:progress:taskID:")]
		void EraseTask (int category, int status, int progress, int task) { Print ("erase step " + category + " (task " + task + "): " + UIEnum.Name ("WipeStatus", status) + " " + progress + "%"); }

		[Export ("wipeDeviceWillRestart")]
		void WipeDeviceWillRestart () { Print ("erase: the phone restarts"); }

		// The restore window asks whether to reset the phone to its factory settings again (0).
		[Export ("openRestoreWindow")]
		int OpenRestoreWindow () { return NSAlert.WithMessage ("reset the phone to factory settings", "Done", "Reset again", null, null).RunModal (); }
	}
}
