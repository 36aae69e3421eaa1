/*
 * Builds iTunes-style backup folders and an iTunes library on disk, then checks that the backup
 * code lists them and reads them back as devices. MakeBackup writes three plists and several
 * SQLite databases, which are filled through Db and Plist. The tests then point the static
 * BackupDiretoryManager.BackupRoot or ITunesFolder at the temporary folder before listing.
 * MakeBackup, Db and MakeLibrary are internal so that RestoreTests can build the same data for its
 * restore runs. Because the settings they change are static, the tests depend on the assembly-wide
 * setting that runs tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Syromex.iTunes;
using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice;
using Xunit;

namespace Tests
{
	public class ItunesBackupTests
	{
		/// <summary>
		/// Wraps the given key/value elements in a plist root dict, so body must hold whole key and
		/// value pairs.
		/// </summary>
		static string Plist (string body)
		{
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" + body + "</dict></plist>";
		}

		/// <summary>
		/// Runs each statement in the order given, each in its own command on one connection, so
		/// CREATE TABLE must come before the INSERTs that use it; with no transaction, a failing
		/// statement leaves the earlier ones applied.
		/// </summary>
		internal static void Db (string path, params string [] sqls)
		{
			// Disposing the connection closes the database file before the code under test opens
			// it.
			using (var c = new SqliteConnection ("Data Source=" + path)) {
				c.Open ();
				foreach (var sql in sqls)
					using (var cmd = new SqliteCommand (sql, c))
						cmd.ExecuteNonQuery ();
			}
		}

		// A backup folder as iTunes leaves it (iOS 9 by default, flat layout): its plists, and the phone's
		// databases named by the SHA-1 of their domain path, a few rows each.
		internal static string MakeBackup (string root, string name, bool encrypted, string version = "9.3")
		{
			string dir = Path.Combine (root, name);
			Directory.CreateDirectory (dir);
			// IsEncrypted becomes a <true/> or <false/> element, which the listing reports as
			// IsEncryption; the Lockdown dict carries the device name and the given
			// ProductVersion.
			File.WriteAllText (Path.Combine (dir, "Manifest.plist"), Plist ("<key>IsEncrypted</key><" + (encrypted ? "true" : "false") + "/><key>Lockdown</key><dict>"
				+ "<key>DeviceName</key><string>" + name + "</string><key>ProductVersion</key><string>" + version + "</string></dict>"));
			// The Date value is written in UTC, and the listing is expected to show it converted
			// to local time as CreationTime.
			File.WriteAllText (Path.Combine (dir, "Status.plist"), Plist ("<key>UUID</key><string>U1</string><key>Date</key><date>2020-05-06T07:08:09Z</date>"));
			// Product Type is what the connected device reports as DeviceInfo.Model.
			File.WriteAllText (Path.Combine (dir, "Info.plist"), Plist ("<key>Device Name</key><string>" + name + "</string><key>Product Type</key><string>iPhone8,1</string>"));
			// Maps a hashed file name to its path directly inside the backup folder, with no
			// subfolders.
			Func<string, string> f = hash => Path.Combine (dir, hash);
			// Person 1 has one multivalue row whose label column points at ABMultiValueLabel row
			// 1, and the test expects its value back as the contact's only phone number.
			Db (f ("31bb7ba8914766d4ba40d6dfb6113c8b614be442"),
				"CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, Type, ConstraintsPath, ExternalModificationTag, ExternalSyncTag)",
				"CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First, Last, Middle, FirstPhonetic, MiddlePhonetic, LastPhonetic, Organization, Department, Note, Kind, Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate, ModificationDate, ExternalIdentifier, StoreID, DisplayName, ExternalModificationTag, ExternalUUID, FirstSortSection, LastSortSection, FirstSortLanguageIndex, LastSortLanguageIndex, PersonLink, ImageURI, IsPreferredName)",
				"CREATE TABLE ABGroup (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, StoreID, ExternalUUID, ExternalModificationTag)",
				"CREATE TABLE ABGroupMembers (UID INTEGER PRIMARY KEY, group_id, member_id)",
				"CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id, property, identifier, label, value)",
				"CREATE TABLE ABMultiValueLabel (value)",
				"CREATE TABLE ABMultiValueEntry (parent_id, key, value)",
				"CREATE TABLE ABMultiValueEntryKey (value)",
				"INSERT INTO ABStore (ROWID, Name, Type) VALUES (1, 'Local', 0)",
				"INSERT INTO ABPerson (ROWID, First, Last, StoreID, CreationDate) VALUES (1, 'Ann', 'Lee', 1, 600000000)",
				"INSERT INTO ABMultiValueLabel (rowid, value) VALUES (1, '_$!<Mobile>!$_')",
				"INSERT INTO ABMultiValue (record_id, property, identifier, label, value) VALUES (1, 3, 0, 1, '+1 555 0100')");
			// The image tables are created empty, so the contact has no picture but the tables
			// exist.
			Db (f ("cd6702cea29fe89cf280a76794405adb17f9a0ee"),
				"CREATE TABLE ABThumbnailImage (record_id, data)", "CREATE TABLE ABFullSizeImage (record_id, data)");
			// Chat 1 joins handle 1 and both messages; message 2 has cache_has_attachments set and
			// is joined to attachment 1, and its text starts with U+FFFC ahead of "Look".
			Db (f ("3d0d7e5fb2ce288813306e4d4636395e047a3d28"),
				"CREATE TABLE chat (ROWID INTEGER PRIMARY KEY, properties, service_name)",
				"CREATE TABLE handle (ROWID INTEGER PRIMARY KEY, id, uncanonicalized_id, service)",
				"CREATE TABLE chat_handle_join (chat_id, handle_id)",
				"CREATE TABLE chat_message_join (chat_id, message_id)",
				"CREATE TABLE message (ROWID INTEGER PRIMARY KEY, text, date, attributedBody, cache_has_attachments, subject, account, service, error, is_delivered, is_finished, is_from_me, is_sent, is_read, handle_id)",
				"CREATE TABLE attachment (ROWID INTEGER PRIMARY KEY, guid, filename, mime_type)",
				"CREATE TABLE message_attachment_join (message_id, attachment_id)",
				"INSERT INTO chat VALUES (1, NULL, 'SMS')",
				"INSERT INTO handle VALUES (1, '+15550100', NULL, 'SMS')",
				"INSERT INTO chat_handle_join VALUES (1, 1)",
				"INSERT INTO message VALUES (1, 'Hi', 500000000, NULL, 0, NULL, NULL, 'SMS', 0, 1, 1, 0, 0, 1, 1)",
				"INSERT INTO message VALUES (2, '\uFFFCLook', 500000100, NULL, 1, NULL, NULL, 'SMS', 0, 1, 1, 1, 1, 1, 1)",
				"INSERT INTO chat_message_join VALUES (1, 1), (1, 2)",
				"INSERT INTO attachment VALUES (1, 'c3d0e1f2-0000-4000-8000-000000000001', '~/Library/SMS/Attachments/0a/10/IMG_0001.JPG', 'image/jpeg')",
				"INSERT INTO message_attachment_join VALUES (2, 1)");
			// The attachment content read back at the assertion on copy must equal these five
			// bytes exactly.
			File.WriteAllBytes (f ("c2114ddf8c3a82f98eeecbc97dcd66482af599bd"), new byte [] { 0xFF, 0xD8, 7, 0xFF, 0xD9 });
			Db (f ("2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca"),
				"CREATE TABLE call (ROWID INTEGER PRIMARY KEY, address, date, duration, flags)",
				"INSERT INTO call VALUES (1, '+15550100', 1600000000, 65, 1)");
			// The event's calendar_id points at calendar 1, "Home", so the test expects that name
			// as CalendarName; the event ends 3600 seconds after it starts.
			Db (f ("2041457d5fe04d39d0ab481178355df6781e6858"),
				"CREATE TABLE Store (ROWID INTEGER PRIMARY KEY, name)",
				"CREATE TABLE Calendar (ROWID INTEGER PRIMARY KEY, title, flags, supported_entity_types, store_id)",
				"CREATE TABLE CalendarItem (ROWID INTEGER PRIMARY KEY, summary, description, start_tz, start_date, end_date, all_day, calendar_id, url, birthday_id, hidden, availability, has_recurrences, has_attendees, priority, due_date, due_all_day, completion_date, orig_item_id, orig_date)",
				"CREATE TABLE Location (ROWID INTEGER PRIMARY KEY, title, address, item_owner_id)",
				"CREATE TABLE Recurrence (owner_id, frequency, interval, end_date, cached_end_date, cached_end_date_tz, count, week_start, specifier)",
				"CREATE TABLE Alarm (ROWID INTEGER PRIMARY KEY, trigger_date, trigger_interval, type, owner_id, proximity, disabled)",
				"INSERT INTO Store VALUES (1, 'Default')",
				"INSERT INTO Calendar VALUES (1, 'Home', 0, 4, 1)",
				"INSERT INTO CalendarItem (ROWID, summary, start_date, end_date, all_day, calendar_id) VALUES (1, 'Dentist', 600000000, 600003600, 0, 1)");
			// The folder is returned so callers can add tables or rows to its databases
			// afterwards.
			return dir;
		}

		// The restore job on an iTunes backup folder: the backups under the backup root are listed
		// with their phone's name and date (an encrypted one marked, for the restore to refuse),
		// and the chosen one, connected as a device, reads back its contacts, SMS threads with an
		// attachment, call log and calendar events.
		[Fact]
		public void BackupFolderIsReadAsADevice ()
		{
			// A fresh GUID folder keeps each run's backups apart from other runs and other tests.
			string root = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
			MakeBackup (root, "Ann's iPhone", false);
			MakeBackup (root, "Locked iPhone", true);
			// The root is static and shared, so it is set again by every test that lists backups.
			BackupDiretoryManager.BackupRoot = root;

			// Sorting by name makes the assertions independent of the order in which folders are
			// enumerated.
			var backups = BackupDiretoryManager.GetAllBackupDiretoryInfo ().OrderBy (b => b.Name).ToArray ();
			Assert.Equal (new [] { "Ann's iPhone", "Locked iPhone" }, backups.Select (b => b.Name));
			Assert.Equal (new [] { false, true }, backups.Select (b => b.IsEncryption));
			Assert.Equal (new DateTime (2020, 5, 6, 7, 8, 9, DateTimeKind.Utc).ToLocalTime (), backups [0].CreationTime);

			IMobileDevice device = backups [0].Device;
			// Connect must succeed before the managers below read any database.
			Assert.True (device.Connect ());
			Assert.Equal ("iPhone8,1", device.DeviceInfo.Model);

			// Load with null arguments followed by WaitDone blocks until loading ends and yields
			// true on success.
			Assert.True (device.ContactManager.Load (null, null).WaitDone ());
			IContact ann = device.ContactManager.Contacts.Single ();
			Assert.Equal (("Ann", "Lee"), (ann.GivenName, ann.FamilyName));
			Assert.Equal ("+1 555 0100", ann.PhoneNumbers.Single ().Value);

			Assert.True (device.SmsManager.Threads.Load (null, null).WaitDone ());
			ISmsThread thread = device.SmsManager.Threads [0];
			Assert.Equal (new [] { "+15550100" }, thread.Numbers);
			// Message 2 is the one joined to the attachment; its first attachment is the picture
			// file, and its last carries the text after the placeholder, "Look".
			ISmsItem mms = thread.Items.Cast<ISmsItem> ().Single (i => i.Id == 2);
			var picture = mms.Attachments.Cast<IAttachment> ().First ();
			Assert.Equal (MediaType.Image, picture.MediaType);
			var copy = new MemoryStream ();
			picture.Open (FileStreamAccess.Read, FileOptions.SequentialScan).CopyTo (copy);
			Assert.Equal (new byte [] { 0xFF, 0xD8, 7, 0xFF, 0xD9 }, copy.ToArray ());
			Assert.Equal ("Look", mms.Attachments.Cast<IAttachment> ().Last ().Title);

			Assert.True (device.CallManager.CallLog.Load (null, null).WaitDone ());
			ICallItem call = device.CallManager.CallLog.Cast<ICallItem> ().Single ();
			// The single call row, with flags 1 and duration 65, is expected to read as
			// CallType.OutAccept lasting 65 seconds.
			Assert.Equal (("+15550100", CallType.OutAccept, TimeSpan.FromSeconds (65)), (call.Number, call.CallType, call.Duration));

			Assert.True (device.CalendarManager.Load (null, null).WaitDone ());
			ICalendarEvent dentist = device.CalendarManager.Events.Single ();
			Assert.Equal (("Dentist", "Home"), (dentist.Title, dentist.CalendarName));
			// The stored start value is taken as a count of seconds from the reference date built
			// in the assertion.
			Assert.Equal (new DateTime (2001, 1, 1).AddSeconds (600000000), dentist.StartTime);
			Directory.Delete (root, true);
		}

		// On an iOS 5 backup, a store whose identifier holds no address is taken as Other, and the
		// stores after it are still read, with their contacts.
		[Fact]
		public void Ios5StoreWithoutAddressKeepsTheLaterStores ()
		{
			string root = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
			// Passing "5.1" puts that ProductVersion in Manifest.plist, so the contacts are read
			// along the older path.
			string dir = MakeBackup (root, "Old iPhone", false, "5.1");
			// Reopens the contacts database written above and adds stores 2 and 3 with one person
			// each; only store 3's identifier holds an address before its host.
			Db (Path.Combine (dir, "31bb7ba8914766d4ba40d6dfb6113c8b614be442"),
				"INSERT INTO ABStore (ROWID, Name, ExternalIdentifier, Type) VALUES (2, 'Work', 'https://contacts.example.com/carddav/', 2), (3, 'Mail', 'https://jane%40yahoo.com@contacts.example.com/home/', 2)",
				"INSERT INTO ABPerson (ROWID, First, Last, StoreID) VALUES (2, 'Bob', 'Ray', 2), (3, 'Cy', 'Day', 3)");
			BackupDiretoryManager.BackupRoot = root;
			IMobileDevice device = BackupDiretoryManager.GetAllBackupDiretoryInfo ().Single ().Device;
			Assert.True (device.Connect ());
			Assert.True (device.ContactManager.Load (null, null).WaitDone ());
			// All three people must come back, which shows that store 2, taken as Other, does not
			// stop store 3 from being read.
			Assert.Equal (new [] { "Ann", "Bob", "Cy" }, device.ContactManager.Contacts.Select (c => c.GivenName).OrderBy (n => n));
			Directory.Delete (root, true);
		}

		// An iTunes folder (a new one unless given) whose library holds three songs (one file missing) in
		// playlists "Mix" (all three) and "Music".
		internal static string MakeLibrary (string dir = null)
		{
			// With no folder given, a new GUID folder under the temp path is used.
			dir = dir ?? Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
			Directory.CreateDirectory (dir);
			// Only one.mp3 and two.mp3 are written; gone.mp3 is added as a track but never created
			// on disk.
			File.WriteAllBytes (Path.Combine (dir, "one.mp3"), new byte [10]);
			File.WriteAllBytes (Path.Combine (dir, "two.mp3"), new byte [10]);
			// Starts from the smallest little-endian library built in ItunesTests, then adds
			// tracks and playlists to it in memory.
			var lib = iTunesLibrary.FromStream (ItunesTests.EmptyLibrary (Endian.Little));
			var one = lib.Tracks.Add ("One", Path.Combine (dir, "one.mp3"), 10, 60000, 128, 44100, 2020, 1);
			var gone = lib.Tracks.Add ("Gone", Path.Combine (dir, "gone.mp3"), 10, 60000, 128, 44100, 2020, 1);
			var two = lib.Tracks.Add ("Two", Path.Combine (dir, "two.mp3"), 10, 60000, 128, 44100, 2020, 1);
			var mix = lib.Playlists.Add ("Mix");
			// Mix holds all three track ids, including the missing one, while Music below holds
			// only track one.
			mix.Items.Add (one.Id);
			mix.Items.Add (gone.Id);
			mix.Items.Add (two.Id);
			var music = lib.Playlists.Add ("Music");
			music.DistinguishedKind = 4;
			music.Items.Add (one.Id);
			// The file name and folder are where the music device looks for the library through
			// ITunesFolder.
			using (var file = File.Create (Path.Combine (dir, "iTunes Library.itl")))
				lib.Save (file);
			return dir;
		}

		// Music mode: the iTunes library of this computer, opened as a device, lists "All" and then
		// its playlists with the songs whose files exist (the last playlist of the library first),
		// and a reload lists them again once.
		[Fact]
		public void ItunesLibraryListsItsPlaylists ()
		{
			string dir = MakeLibrary ();
			BackupDiretoryManager.ITunesFolder = dir;

			MusicDevice device = BackupDiretoryManager.GetMusicDevice ();
			// "All" counts the two songs whose files exist; Mix drops the missing one and shows 2,
			// Music shows 1, and the library's last playlist is listed first.
			Assert.Equal (new [] { "All 2", "Music 1", "Mix 2" }, device.PlayLists.Select (p => p.Name + " " + p.MusicCount));
			// Only the library's two playlists are counted here, without "All"; the same count
			// after Load shows that a reload does not add them twice.
			Assert.Equal (2, device.Device.MusicManager.Playlists.Count);
			Assert.True (device.Device.MusicManager.Load (null, null).WaitDone ());
			Assert.Equal (2, device.Device.MusicManager.Playlists.Count);
			// Disconnecting before deleting releases the library folder the device was using.
			device.Device.DisConnect ();
			Directory.Delete (dir, true);
		}
	}
}
