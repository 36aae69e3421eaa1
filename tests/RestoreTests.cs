using System;
using System.IO;
using System.Linq;
using System.Threading;
using MobileTrans;
using MobileTrans.UI;
using MonoMac.AppKit;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.iTunesBackupDevice;

namespace Tests
{
	// The restore page as the program joins it: MainController and its RestoreControl behind the windows'
	// delegate (MobileTransController); the user's choices typed on the console stand-in, what the windows are
	// told read from the console. One test a kind of backup: listed, chosen, its contents counted (an iTunes
	// backup folder restored to a phone in the started program, CopyTests' runner).
	public class RestoreTests : IDisposable
	{
		readonly StringWriter text = new StringWriter ();
		readonly TextWriter output;
		readonly TextWriter stdout = Console.Out;
		string dir;
		int seen;

		public RestoreTests ()
		{
			Console.SetOut (output = TextWriter.Synchronized (text));
			var ui = new Transface ();
			var main = new MainController ();
			main.InitializeComponent (ui);
			ui.Delegate = new MobileTransController (main);
		}

		public void Dispose ()
		{
			MainLoop.Execute ("exit");
			Console.SetOut (stdout);
			if (dir != null)
				Directory.Delete (dir, true);
		}

		// Types a command, then waits for each text in what is printed after it.
		void Type (string command, params string [] texts)
		{
			lock (output)
				seen = text.GetStringBuilder ().Length;
			MainLoop.Execute (command);
			for (int i = 0; i < 300; i++, Thread.Sleep (100))
				lock (output)
					if (texts.All (t => text.ToString ().IndexOf (t, seen) >= 0))
						return;
			lock (output)
				Assert.True (false, "no \"" + string.Join ("\", \"", texts) + "\" in:\n" + text.ToString ().Substring (seen));
		}

		[Fact]
		public void OwnBackup ()
		{
			IMobileDevice backup = BackupTests.Backup (BackupTests.Source (Path.Combine (dir = BackupTests.UseBackupFolder ("key"), "phone.bak")));
			backup.ContactManager.Contacts.Add ("Ann", null, "Lee");
			Assert.True (backup.ContactManager.Contacts.Save (null, null).WaitDone ());
			backup.DisConnect ();
			Type ("mode Restore WSBackup", "ui: backup 1: {kRestoreDataItemTitle = Ann's phone;");
			Type ("backup 1", "content Contact: 1 items");
		}

		// An iOS 8 backup folder restored to a plugged phone in the started program: its text message arrives
		// as an SMS, its calls (the older call database's and CallHistory.storedata's) each in its own
		// direction, an unanswered outgoing one as an outgoing call, its calendar event under its calendar.
		[Fact]
		public void ItunesBackup ()
		{
			using (var run = new CopyTests ()) {
				string backup = ItunesBackupTests.MakeBackup (Path.Combine (run.dir, "Library", "Application Support", "MobileSync", "Backup"), "Ann's iPhone", false, "8.4");
				ItunesBackupTests.Db (Path.Combine (backup, "5a4935c78a5255723f707230a451d79c540d2741"),
					"CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, ZCALLTYPE, ZORIGINATED, ZDATE, ZDURATION, ZADDRESS)",
					"INSERT INTO ZCALLRECORD VALUES (1, 1, 0, 500000000, 30, '+15550101'), (2, 1, 1, 500000100, 0, '+15550102')");
				run.Phone ("R1", "");
				run.StartProgram ("Restore iTBackup");
				run.Type ("plug R1", "phone Destination: Ready");
				run.Type ("backup 1", "content Contact: 1 items", "content SMS: 2 items", "content CallLog: 3 items", "content Calendar: 1 items", "start button enabled");
				run.Type ("start", "trial window");
				run.Type ("trial try", "transfer: 100%", "window register shown");
				run.Type ("close register");

				AndroidDevice phone = run.Reconnect ("R1");
				Assert.True (phone.CalendarManager.Load (null, null).WaitDone ());
				Assert.Equal ("Dentist", phone.CalendarManager.Events.Cast<ICalendarEvent> ().Single ().Title);
				Assert.True (phone.SmsManager.Threads.Load (null, null).WaitDone ());
				foreach (ISmsThread thread in phone.SmsManager.Threads)
					Assert.True (thread.Items.Load (null, null).WaitDone ());
				ISmsItem hi = phone.SmsManager.Threads.Cast<ISmsThread> ().SelectMany (t => t.Items.Cast<ISmsItem> ()).Single (m => m.Body == "Hi");
				Assert.Equal ((SmsType.Sms, 0), (hi.SmsType, hi.Attachments.Count));
				Assert.True (phone.CallManager.CallLog.Load (null, null).WaitDone ());
				var calls = phone.CallManager.CallLog.Cast<ICallItem> ().OrderBy (c => c.Number);
				Assert.Equal (new [] { CallType.OutAccept, CallType.InAccept, CallType.OutAccept }, calls.Select (c => c.CallType).ToArray ());
			}
		}

		// The library's playlists are listed, "All" chosen at first; choosing one gives its songs' size, and
		// restored to a plugged phone in the started program it arrives with both of its songs.
		[Fact]
		public void ItunesMusic ()
		{
			using (var run = new CopyTests ()) {
				ItunesBackupTests.MakeLibrary (Path.Combine (run.dir, "Music", "iTunes"));
				run.Phone ("R2", "");
				run.StartProgram ("Restore iTMusic");
				run.Type ("plug R2", "phone Destination: Ready", "ui: backup 3: {kRestoreDataItemTitle = Mix;", "content Music: 2 items");
				run.Type ("music 3", "music selected: 20 B");
				run.Type ("start", "trial window");
				run.Type ("trial try", "transfer: 100%", "window register shown");
				run.Type ("close register");

				AndroidDevice phone = run.Reconnect ("R2");
				Assert.True (phone.MusicManager.Playlists.Load (null, null).WaitDone ());
				Assert.Equal (2, phone.MusicManager.Playlists.Cast<IPlaylist> ().Single (p => p.Title == "Mix").Items.Count);
			}
		}

		// An iCloud backup is not listed: the windows name its downloaded folder.
		[Fact]
		public void ICloudBackup ()
		{
			Type ("mode Restore iCloud", "ui: no backups");
			Type ("icloud " + (dir = iCloudBackupTests.MakeBackup ()) + " DisplayName=Ann Version=7.1.2 force", "content Photo: 3 items", "content Calendar: 1 items");
		}

		// Choosing a BlackBerry 10 backup asks for its BlackBerry ID's password, which unpacks it.
		[Fact]
		public void BlackBerry10Backup ()
		{
			using (new BlackBerry10Tests ()) {
				Type ("mode Restore BBBackup", "ui: backup 1: {kRestoreDataItemTitle = phone;");
				Type ("backup 1", "BlackBerry ID password asked for me@bbid.test");
				Type ("bbkey me@bbid.test secret", "password accepted", "content Contact: 1 items", "content SMS: 2 items");
			}
		}
	}
}
