using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Backup;

namespace Tests
{
	// The copy as the user runs it: the program (Program.exe beside the tests) started on its own data folder,
	// stand-in Android phones (AndroidPhone.exe) plugged in by typed commands, the job typed on its console.
	public class CopyTests : IDisposable
	{
		internal readonly string dir = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "copy-" + Guid.NewGuid ().ToString ("N"))).FullName;
		readonly List<Process> processes = new List<Process> ();
		readonly StringBuilder output = new StringBuilder ();
		Process program;
		int seen;

		static string Bin (string file) => Path.Combine (AppDomain.CurrentDomain.BaseDirectory, file);

		Process Start (string exe, string args, bool input = false)
		{
			var info = new ProcessStartInfo ("mono", "\"" + Bin (exe) + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = input };
			info.EnvironmentVariables ["HOME"] = dir;
			info.EnvironmentVariables ["XDG_DATA_HOME"] = Path.Combine (dir, "data");
			info.EnvironmentVariables ["ANDROID_PHONES"] = Path.Combine (dir, "registry");
			Process p = Process.Start (info);
			processes.Add (p);
			p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine (e.Data); };
			p.BeginOutputReadLine ();
			return p;
		}

		// What the phone's helper app answers (stubs/AndroidPhone/phone.xml), its records cut to the first
		// contact group and the contacts, events... added.
		internal void Phone (string serial, string records)
		{
			string xml;
			using (var reader = new StreamReader (Assembly.LoadFrom (Bin ("AndroidPhone.exe")).GetManifestResourceStream ("phone.xml")))
				xml = reader.ReadToEnd ();
			File.WriteAllText (Path.Combine (dir, serial + ".xml"), xml.Substring (0, xml.IndexOf ("<contactgroup")) + records + "</phone>");
			Start ("AndroidPhone.exe", "--serial " + serial + " --data \"" + Path.Combine (dir, serial + ".xml") + "\" --dir \"" + Path.Combine (dir, serial) + "\"");
			lock (output)
				seen = output.Length;
			Wait ("phone " + serial);
		}

		// Waits for each text in what has been printed since the last command.
		void Wait (params string [] texts)
		{
			for (int i = 0; i < 600; i++, Thread.Sleep (100))
				lock (output)
					if (texts.All (t => output.ToString ().IndexOf (t, seen) >= 0))
						return;
			lock (output)
				Assert.True (false, "no \"" + string.Join ("\", \"", texts) + "\" in:\n" + output.ToString ().Substring (seen));
		}

		internal void Type (string command, params string [] waitFor)
		{
			lock (output)
				seen = output.Length;
			program.StandardInput.WriteLine (command);
			Wait (waitFor);
		}

		internal void StartProgram (string mode)
		{
			program = Start ("Program.exe", "", true);
			Wait ("window registerAtLaunch shown");
			Type ("close registerAtLaunch");
			Type ("mode " + mode);
		}

		// Seven contacts with a number and an email, a message, a call, an event, a photo, a track and an app.
		static readonly string records = string.Concat (Enumerable.Range (1, 7).Select (i =>
				"<contact id=\"" + i + "\"><accountname>Phone</accountname><accounttype>com.android.localphone</accounttype><name>Person " + i + "</name>"
				+ "<givenname>Person</givenname><familyname>P" + i + "</familyname><number><item id=\"" + (10 + i) + "\" name=\"Mobile\" primary=\"1\">555 010" + i + "</item></number>"
				+ "<email><item id=\"" + (30 + i) + "\" name=\"Home\" primary=\"0\">p" + i + "@example.com</item></email></contact>"))
			+ "<thread id=\"20\"><number>5550101</number></thread><sms id=\"21\"><number>5550101</number><threadid>20</threadid><time>1714986000000</time><content>See you</content><type>1</type><read>1</read></sms>"
			+ "<calllog id=\"22\"><number>5550101</number><duration>65</duration><time>1714982400000</time><type>1</type></calllog>"
			+ "<calendar id=\"23\"><calendarname>Home</calendarname><accountname>Phone</accountname><accounttype>LOCAL</accounttype><visible>1</visible></calendar>"
			+ "<event id=\"24\"><name>Dentist</name><starttime>1714986000000</starttime><endtime>1714989600000</endtime><timezone>UTC</timezone><repeat>once</repeat><calendarid>23</calendarid><calendarname>Home</calendarname><allday>0</allday><hasalarm>0</hasalarm><status>1</status></event>"
			+ "<image id=\"25\"><path>/sdcard/DCIM/Camera/IMG_1.jpg</path><name>IMG_1</name><addtime>1714986000000</addtime><mimetype>image/jpeg</mimetype></image>"
			+ "<audio id=\"26\"><name>Morning</name><path>/sdcard/Music/Morning.mp3</path><duration>3000</duration><addtime>1714986000000</addtime><mimetype>audio/mpeg</mimetype></audio>"
			+ "<installedappinfo><packagename>com.example.notes</packagename><versionname>1.2</versionname><appname>Notes</appname><issystem>0</issystem><sourcedir>/data/app/com.example.notes-1.apk</sourcedir><versioncode>12</versioncode><installdate>1714986000000</installdate><uid>10080</uid><isbootapp>0</isbootapp></installedappinfo>";

		static readonly string [] contents = { "Contact", "SMS", "CallLog", "Calendar", "Photo", "Music" };

		void ChooseContents ()
		{
			Type ("content App off");
			Type ("content Video off");
			foreach (string content in contents)
				Type ("content " + content + " on");
		}

		// Start copy between two phones, unregistered: the trial window offers five of the seven contacts, and
		// the copy takes those and all the rest to the destination, which then shows them as a source.
		[Fact]
		public void StartCopyCopiesThePhoneWithTheTrialsContactLimit ()
		{
			Phone ("DST", "");
			Phone ("SRC", records);
			StartProgram ("OneClick");
			Type ("plug DST", "phone Destination: Ready");
			Type ("plug SRC", "content Contact: 7 items", "start button enabled");
			ChooseContents ();
			Type ("start", "trial window: 5 contacts would be copied");
			Type ("trial try", "transfer: 100%", "window register shown");

			Type ("close register");
			Type ("swap", "content Contact: 5 items", "content SMS: 1 items", "content CallLog: 1 items", "content Calendar: 1 items",
				"content Photo: 1 items", "content Music: 1 items");
		}

		// Back up a phone: the copy to a new backup in the backup folder (its contacts keep their numbers and
		// emails), which the restore lists with the phone's name and contents.
		[Fact]
		public void StartCopyBacksUpAPhoneThatTheRestoreLists ()
		{
			Phone ("SRC", records);
			StartProgram ("Backup");
			Type ("plug SRC", "content Contact: 7 items", "start button enabled");
			ChooseContents ();
			Type ("content App on");
			Type ("start", "transfer: 100%", "window register shown");
			string bak = Assert.Single (Directory.GetFiles (Path.Combine (dir, "data", "Program", "Backup"), "*.bak"));

			Type ("close register");
			Type ("exit");
			Type ("mode Restore", "ui: backup 1: {kRestoreDataItemTitle = Android;");
			Type ("backup 1", "content Contact: 7 items", "content SMS: 1 items", "content CallLog: 1 items", "content Calendar: 1 items",
				"content Photo: 1 items", "content Music: 1 items", "content App: 1 items");
			var backup = new BackupDevice (bak, "", BackupRestoreMode.Restore);
			Assert.True (backup.Connect () && backup.ContactManager.Load (null, null).WaitDone ());
			IContact p1 = backup.ContactManager.Contacts.Single (c => c.FamilyName == "P1");
			Assert.Equal ("555 0101", p1.PhoneNumbers.Single ().Value);
			Assert.Equal ("p1@example.com", p1.Emails.Single ().Value);
			backup.DisConnect ();
		}

		// The phone as the program's own Android device reads it once the program has quit and let it go.
		internal AndroidDevice Reconnect (string serial)
		{
			Type ("quit", serial + " session closed");
			AndroidPhoneTests.UsePhones (Path.Combine (dir, "registry"));
			AndroidDevice phone = AndroidPhoneTests.Usb (serial, "340787200", true);
			Assert.True (phone.Connect ());
			return phone;
		}

		public void Dispose ()
		{
			AndroidPhoneTests.UnplugAll ();
			if (program != null && !program.HasExited)
				Type ("quit");
			foreach (Process p in processes) {
				if (!p.WaitForExit (p == program ? 10000 : 0))
					p.Kill ();
				p.WaitForExit ();
			}
			Directory.Delete (dir, true);
		}
	}
}
