using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;

namespace Tests
{
	public class BackupTests
	{
		// Settings whose backups go to a new folder, encrypted with key; the folder.
		internal static string UseBackupFolder (string key)
		{
			string dir = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ()), file = Path.Combine (dir, "setting.wapp");
			Directory.CreateDirectory (Path.Combine (dir, "bak"));
			File.WriteAllText (file, "<Settings><Backup><BackupDirectories><Directory>" + Path.Combine (dir, "bak") + "</Directory></BackupDirectories>"
				+ "<IsEncryptBackupFile>true</IsEncryptBackupFile></Backup><System><DefaultEncryptKey>" + key + "</DefaultEncryptKey></System></Settings>");
			ZalrelinConfig.AppConfig = new ZalrelinConfig (file, MobilePlatformID.Unknown, 1, "Test", "1.0");
			return dir;
		}

		// A source to back up: an earlier backup of a phone, opened for restore.
		internal static IMobileDevice Source (string path)
		{
			var phone = new BackupDevice (path, "", BackupRestoreMode.Backup);
			Assert.True (phone.Connect ());
			IBackupDeviceInfo info = phone.DeviceInfo;
			info.DisplayName = "Ann's phone";
			info.OSVersionCode = "4.2";
			Assert.True (info.Save (null, null).WaitDone ());
			phone.DisConnect ();
			var source = BackupFileManager.CreateDevice (path, "", BackupRestoreMode.Restore);
			Assert.True (source.Connect ());
			return source;
		}

		// A new backup of source, holding its device info as a copy to it leaves it.
		internal static IMobileDevice Backup (IMobileDevice source)
		{
			IMobileDevice dst = BackupFileManager.CreateDevice (source);
			var info = (IBackupDeviceInfo) dst.DeviceInfo;
			info.Assign (source.DeviceInfo);
			Assert.True (info.Save (null, null).WaitDone ());
			return dst;
		}

		// The "back up to computer" job: the backup device made for a source takes its items, and
		// the backup it leaves is found among the backup files and restores the same items.
		[Fact]
		public void BackupOfASourceRestoresItsItems ()
		{
			string dir = UseBackupFolder ("key");
			IMobileDevice dst = Backup (Source (Path.Combine (dir, "phone.bak")));
			IContact ann = dst.ContactManager.Contacts.Add ("Ann", null, "Lee");
			ann.PhoneNumbers.Add (2, "555 0100");
			ISmsItem sms = dst.SmsManager.Threads.Add (0, new [] { "555 0100" }, DateTime.Now).Items.Add (SmsType.MMS, "555 0100", "hi");
			IAttachment picture = sms.Attachments.Add ("pic", "a.jpg", "image/jpeg", MediaType.Image);
			Assert.True (picture.Write (new MemoryStream (new byte [] { 1, 2, 3 }), null, null).WaitDone ());
			dst.CallManager.CallLog.Add ("555 0100", new DateTime (2020, 1, 2, 3, 4, 5), TimeSpan.FromSeconds (61), CallType.InAccept);
			dst.CalendarManager.Calendars.Add ().Title = "Home";
			dst.CalendarManager.Events.Add ().Title = "Dentist";
			foreach (IMobileWriteSync list in new IMobileWriteSync [] { dst.ContactManager.Contacts, dst.SmsManager.Threads, dst.CallManager.CallLog, dst.CalendarManager })
				Assert.True (list.Save (null, null).WaitDone ());
			// A package file installed twice is listed once.
			string apk = Path.Combine (dir, "com.example.notes.apk");
			File.WriteAllBytes (apk, new byte [] { 1, 2 });
			for (int i = 0; i < 2; i++) {
				IAsyncTask install;
				dst.AppManager.Applications.Install (apk, AppInstallMedia.File, true, null, null, out install);
				Assert.True (install.WaitDone ());
			}
			Assert.Single (dst.AppManager.Applications);
			// A reset of the backup's videos runs and ends.
			Assert.True (dst.VideoManager.PrepareSave (PurposeOfPrepareSave.ForReset, null, null).WaitDone (10000));
			dst.DisConnect ();

			IMobileDevice back = BackupFileManager.GetFiles ().Single ().Device;
			Assert.True (back.Connect ());
			Assert.Equal ("Ann's phone", back.DeviceInfo.DisplayName);
			Assert.True (back.ContactManager.Load (null, null).WaitDone ());
			Assert.True (back.SmsManager.Threads.Load (null, null).WaitDone ());
			Assert.True (back.CallManager.CallLog.Load (null, null).WaitDone ());
			Assert.True (back.CalendarManager.Load (null, null).WaitDone ());
			IContact contact = back.ContactManager.Contacts.Single ();
			Assert.Equal ("Ann Lee", contact.GivenName + " " + contact.FamilyName);
			Assert.Equal ("555 0100", contact.PhoneNumbers.Single ().Value);
			ISmsItem message = ((ISmsThread)back.SmsManager.Threads.Cast<ISmsThread> ().Single ()).Items.Cast<ISmsItem> ().Single ();
			Assert.Equal ("hi", message.Body);
			var bytes = new MemoryStream ();
			Assert.True (message.Attachments.Cast<IAttachment> ().Single ().Read (bytes, null, null).WaitDone ());
			Assert.Equal (new byte [] { 1, 2, 3 }, bytes.ToArray ());
			ICallItem call = back.CallManager.CallLog.Cast<ICallItem> ().Single ();
			Assert.Equal (new DateTime (2020, 1, 2, 3, 4, 5), call.Time);
			Assert.Equal (TimeSpan.FromSeconds (61), call.Duration);
			Assert.Equal ("Home", back.CalendarManager.Calendars.Single ().Title);
			Assert.Equal ("Dentist", back.CalendarManager.Events.Single ().Title);
			// A contact added after the load does not take a loaded contact's id.
			Assert.NotEqual (contact.Id, back.ContactManager.Contacts.Add ("Bob", null, "Ray").Id);
		}

		// A backup opened with another password than the one it was written with does not connect.
		[Fact]
		public void WrongArchivePasswordIsRefused ()
		{
			string dir = UseBackupFolder ("right");
			Backup (Source (Path.Combine (dir, "phone.bak"))).DisConnect ();
			string path = BackupFileManager.GetFiles ().Single ().FilePath;
			Assert.False (BackupFileManager.CreateDevice (path, "wrong", BackupRestoreMode.Restore).Connect ());
			Assert.True (BackupFileManager.CreateDevice (path, "right", BackupRestoreMode.Restore).Connect ());
		}
	}
}
