/*
 * Builds an encrypted BB10 backup in a per-test temporary folder and drives the backup manager
 * through scanning, the password and key checks, unpacking and reading the device data back. The
 * constructor points the app config, XDG_DATA_HOME and the ID service's accounts file at that
 * folder before WriteBackup packs the tree, and Dispose restores the variable and deletes the
 * folder. WriteBackup fills SQLite databases through Db, adds two media files, then zips them
 * behind a plain manifest. Each test starts from FindPacket, which rescans the backup folder and
 * picks this file by its path.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BlackBerryId;
using ICSharpCode.SharpZipLib.Zip;
using Mono.Data.Sqlite;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry10;

namespace Tests
{
	public class BlackBerry10Tests : IDisposable
	{
		/// <summary>
		/// The accounts file ties Account to the SHA-256 of Password and to Key; Key is also the
		/// zip password, and a successful decrypt is expected to report it as the secret key.
		/// </summary>
		const string Account = "me@bbid.test", Password = "secret", Key = "backup-key-1";
		/// <summary>
		/// Prefix inside the tree under which the contact, call and calendar databases are placed,
		/// each with its own file name appended.
		/// </summary>
		const string Pim = "S/settings/accounts/1000/_startup_data/sysdata/pim/db/";
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets its own folder, backup and
		/// accounts file.
		/// </summary>
		readonly string dir = Path.Combine (Path.GetTempPath (), "bb10-" + Guid.NewGuid ().ToString ("N"));
		// A video's bytes; the backup lists only media larger than 1 KB.
		static readonly byte[] Clip = Enumerable.Range (0, 3000).Select (i => (byte)i).ToArray ();
		/// <summary>
		/// dataHome keeps the variable's value from before the constructor overwrites it, so
		/// Dispose can put it back; if it was unset, setting it back to null removes it again.
		/// </summary>
		readonly string bbb, dataHome = Environment.GetEnvironmentVariable ("XDG_DATA_HOME");

		// A backup folder (the setting) holding one .bbb made here; the ID service stand-in knows
		// its account; backups unpack under the data folder, here in the test's folder.
		public BlackBerry10Tests ()
		{
			bbb = Path.Combine (dir, "backups", "phone.bbb");
			// The backups folder must exist before WriteBackup's File.Create writes phone.bbb into
			// it.
			Directory.CreateDirectory (Path.GetDirectoryName (bbb));
			Environment.SetEnvironmentVariable ("XDG_DATA_HOME", dir);
			ZalrelinConfig.AppConfig = new ZalrelinConfig (Path.Combine (dir, "setting.wapp"), MobilePlatformID.BlackBerry, 1, "Test", "1.0");
			ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath = Path.GetDirectoryName (bbb);
			BlackBerryIdService.AccountsFile = Path.Combine (dir, "accounts");
			var hash = SHA256.Create ().ComputeHash (Encoding.UTF8.GetBytes (Password));
			// Each line is account, tab, hash, tab, key; BitConverter gives "AB-CD-…", so removing
			// the dashes and lowering the case leaves 64 lowercase hex digits.
			File.WriteAllText (BlackBerryIdService.AccountsFile, Account + "\t" + BitConverter.ToString (hash).Replace ("-", "").ToLowerInvariant () + "\t" + Key + "\n");
			// Runs last because it needs dir and the backups folder made above.
			WriteBackup ();
		}

		public void Dispose ()
		{
			Environment.SetEnvironmentVariable ("XDG_DATA_HOME", dataHome);
			// The recursive delete also removes the tree, the databases and whatever was unpacked
			// under the data folder.
			Directory.Delete (dir, true);
		}

		// The restore screen's path: the scan finds the file as BB10, the password unpacks it, and
		// the device reads contacts, SMS threads, the call log and calendar events back (an account's
		// events once, though two of its calendars are listed).
		[Fact]
		public void BackupIsFoundUnpackedWithThePasswordAndRead ()
		{
			var info = FindPacket ();
			Assert.True (info.IsBB10Packet);
			Assert.Equal (Account, info.BlackBerryId);
			bool passwordAccepted = false;
			DecryptCompletedEventArgs done = null;
			// WaitDone blocks until the decrypt ends, so the asserts below read what the two
			// callbacks stored.
			BB10BackupManager.Instance.StartDecrypt (Password, info, (s, e) => passwordAccepted = true, (s, e) => done = e, null).WaitDone ();
			Assert.True (passwordAccepted);
			Assert.Equal (SyncResult.Success, done.Result);
			Assert.Equal (Key, done.SecretKey);
			Assert.True (info.Decompressed);

			// The device is taken from the packet only after it has been unpacked.
			var device = info.Device;
			Assert.True (device.Connect ());
			device.ContactManager.Load (null, null).WaitDone ();
			var contact = device.ContactManager.Contacts.Cast<IContact> ().Single ();
			Assert.Equal ("Ann Lee", contact.FullName);
			Assert.Equal ("+15550100", contact.PhoneNumbers.Cast<IContactNormalProperty> ().Single ().Value);
			device.SmsManager.Threads.Load (null, null).WaitDone ();
			// Both Messages rows carry conversation 7, so the one thread counts 2; the snippet is
			// message 2's attachment body, the row with the later timeStamp.
			Assert.Equal (2, device.SmsManager.Threads[0].MessageCount);
			Assert.Equal ("See you", device.SmsManager.Threads[0].Snippet);
			device.CallManager.CallLog.Load (null, null).WaitDone ();
			// The CallDetail rows' call_type values "incoming" and "missed" are expected as
			// InAccept and InMissed, in row order.
			Assert.Equal (new[] { CallType.InAccept, CallType.InMissed }, new[] { device.CallManager.CallLog[0].CallType, device.CallManager.CallLog[1].CallType });
			((IMobileReadSync)device.CalendarManager).Load (null, null).WaitDone ();
			Assert.Equal ("Lunch", device.CalendarManager.Events[0].Title);
			// The calendar database lists two calendars for account 1, yet the single
			// CalendarEvent row must come back once.
			Assert.Equal (1, device.CalendarManager.Events.Count);
		}

		// A video of the backup is copied into the stream it is read to, and a song is listed as music.
		[Fact]
		public void BackupVideoIsReadIntoAStream ()
		{
			var info = FindPacket ();
			// No callbacks here; only the unpacked device is needed.
			BB10BackupManager.Instance.StartDecrypt (Password, info, null, null, null).WaitDone ();
			var device = info.Device;
			Assert.True (device.Connect ());
			device.VideoManager.Load (null, null).WaitDone ();
			// The videos folder holds just clip.mp4, so the first item of the first folder is that
			// file.
			IMedia video = device.VideoManager.Folders[0].Items[0];
			var copy = new MemoryStream ();
			bool readDone = false;
			IAsyncTask read = video.Read (copy, (s, e) => readDone = true, null);
			// Waiting on a thread-pool task bounds the read at 10 seconds, so a read that never
			// finishes fails the test instead of hanging it.
			Assert.True (System.Threading.Tasks.Task.Run (() => read.WaitDone ()).Wait (10000));
			// All 3000 bytes must arrive in order.
			Assert.Equal (Clip, copy.ToArray ());
			Assert.True (readDone);
			// A song in the documents folder is music, though the backup has no music folder.
			device.MusicManager.Load (null, null).WaitDone ();
			IAudio song = device.MusicManager.Musics.Cast<IAudio> ().Single ();
			Assert.Equal ((MediaType.Audio, MediaCategoryType.Music), (song.MediaType, song.Category));
		}

		// The error codes the restore screen shows: a wrong password is refused by the ID service,
		// a wrong secret key by the backup itself; neither unpacks.
		[Fact]
		public void WrongPasswordOrKeyGivesItsErrorCode ()
		{
			var info = FindPacket ();
			DecryptCompletedEventArgs byPassword = null;
			// The completion callback is the fourth argument; the wrong password should end there
			// with the ID service's error.
			BB10BackupManager.Instance.StartDecrypt ("wrong", info, null, (s, e) => byPassword = e, null).WaitDone ();
			Assert.Equal ((int)BBDecryptErrorCode.UserNameOrPswError, byPassword.ErrorCode);
			SyncCompletedEventArgs byKey = null;
			// This overload takes the packet and a secret key directly, so the key is checked by
			// the backup's own encryption.
			BB10BackupManager.Instance.StartDecrypt (info, "wrong-key", (s, e) => byKey = e, null).WaitDone ();
			Assert.Equal ((int)BBDecryptErrorCode.SecretKeyError, byKey.ErrorCode);
			// Neither failed attempt may leave the packet marked as unpacked.
			Assert.False (info.Decompressed);
		}

		IBBBackupFileInfo FindPacket ()
		{
			// Rescans the backup folder each time; Single throws unless exactly one packet has
			// this file's path.
			BB10BackupManager.Instance.GetBackupPackets (null, null).WaitDone ();
			return BB10BackupManager.Instance.BackupFileArray.Single (f => f.FilePath == bbb);
		}

		// The A/S/M tree with the four databases and a video, packed as the program's container: a plain
		// manifest and the tree AES-encrypted with the secret key.
		void WriteBackup ()
		{
			// The tree is built on disk first, then packed entry by entry below.
			string tree = Path.Combine (dir, "tree");
			// After the schema, the arguments alternate a table name and that row's values; the
			// contact's name comes from two name attributes, given and surname.
			Db (tree, Pim + "2-pim.db", "CREATE TABLE Contact (id INTEGER, next_enhancement DATETIME, modification_date DATETIME);" +
				"CREATE TABLE ContactAttribute (contact_id INTEGER, kind TEXT, subkind TEXT, label TEXT, value TEXT, normalized_value TEXT);" +
				"CREATE TABLE ContactPostalAddress (contact_id INTEGER, country, region, city, line1, line2, subkind, post_code);" +
				"CREATE TABLE ContactPhoto (contact_id INTEGER, photo_path_small TEXT)",
				"Contact", new object[] { 1, DateTime.Now, DateTime.Now },
				"ContactAttribute", new object[] { 1, "name", "given", "", "Ann", "" },
				"ContactAttribute", new object[] { 1, "name", "surname", "", "Lee", "" },
				"ContactAttribute", new object[] { 1, "phone", "mobile", "Mobile", "+15550100", "" });
			// Message 1 is inbound from the contact and message 2 is outbound; their texts live in
			// Attachments and are linked by msgId.
			Db (tree, "S/settings/var/db/text_messaging/messages.db", "CREATE TABLE Conversations (conversationId INTEGER, accountId INTEGER, status INTEGER, subject TEXT, name TEXT, timeStamp INTEGER);" +
				"CREATE TABLE Messages (id INTEGER, type TEXT, accountId INTEGER, folderId INTEGER, conversationId INTEGER, subject TEXT, timeStamp INTEGER, status INTEGER, transmissionStatus INTEGER, inbound INTEGER, sourceId INTEGER, sendersName TEXT, sendersAddress TEXT, sendersId INTEGER);" +
				"CREATE TABLE Contacts (contactId INTEGER, conversationKey INTEGER, name TEXT, address TEXT);" +
				"CREATE TABLE Attachments (rowId INTEGER, name TEXT, type TEXT, path TEXT, iconPath TEXT, msgId INTEGER, encoding TEXT, body TEXT, attIndex INTEGER)",
				"Conversations", new object[] { 7, 1, 0, "", "", 1400000000000 },
				"Contacts", new object[] { 1, 7, "Ann Lee", "+15550100" },
				"Messages", new object[] { 1, "application/vnd.blackberry.sms", 1, 0, 7, "", 1400000000000, 1, 0, 1, 0, "Ann Lee", "+15550100", 1 },
				"Messages", new object[] { 2, "application/vnd.blackberry.sms", 1, 2, 7, "", 1400000060000, 1, 0, 0, 0, "", "", 0 },
				"Attachments", new object[] { 1, "", "text/plain", "", "", 1, "", "Lunch?", 0 },
				"Attachments", new object[] { 2, "", "text/plain", "", "", 2, "", "See you", 0 });
			// Each CallDetail row points at its Call by call_id; the answered call lasted 60 and
			// the missed one 0.
			Db (tree, Pim + "8-pim.db", "CREATE TABLE Call (id INTEGER);" +
				"CREATE TABLE CallDetail (id INTEGER, call_id INTEGER, phone_number TEXT, start_date DATETIME, duration INTEGER, call_type TEXT)",
				"Call", new object[] { 1 }, "Call", new object[] { 2 },
				"CallDetail", new object[] { 1, 1, "+15550100", DateTime.Now, 60, "incoming" },
				"CallDetail", new object[] { 2, 2, "+15550100", DateTime.Now, 0, "missed" });
			// The event's folder_id 1 points at the first calendar and runs from noon to one
			// o'clock today.
			Db (tree, Pim + "1-pim.db", "CREATE TABLE Calendar (id INTEGER, account_id INTEGER, name TEXT);" +
				"CREATE TABLE CalendarEvent (id INTEGER, account_id INTEGER, folder_id INTEGER, subject TEXT, start_time DATETIME, end_time DATETIME, all_day BOOLEAN, reminder INTEGER);" +
				"CREATE TABLE EventAttendee (id INTEGER, event_id INTEGER, email TEXT, name TEXT)",
				"Calendar", new object[] { 1, 1, "Calendar" }, "Calendar", new object[] { 2, 1, "Birthdays" },
				"CalendarEvent", new object[] { 1, 1, 1, "Lunch", DateTime.Today.AddHours (12), DateTime.Today.AddHours (13), false, 15 });
			Directory.CreateDirectory (Path.Combine (tree, "M/media/videos"));
			// 3000 bytes is above the 1 KB floor for listed media.
			File.WriteAllBytes (Path.Combine (tree, "M/media/videos/clip.mp4"), Clip);
			Directory.CreateDirectory (Path.Combine (tree, "M/media/documents"));
			// The same bytes are used for the song; only its folder and extension differ from the
			// video.
			File.WriteAllBytes (Path.Combine (tree, "M/media/documents/song.mp3"), Clip);

			// Disposing the stream at the end of the using block finishes the archive.
			using (var zip = new ZipOutputStream (File.Create (bbb))) {
				zip.PutNextEntry (new ZipEntry ("Manifest.xml"));
				var manifest = Encoding.UTF8.GetBytes ("<Backup BlackBerryId=\"" + Account + "\" Pin=\"2A1B3C4D\" OSVersion=\"10.3.1.2\"/>");
				zip.Write (manifest, 0, manifest.Length);
				// The manifest was written before the password was set, so it stays readable
				// without the key, while every entry after it is encrypted with Key.
				zip.Password = Key;
				foreach (var file in Directory.GetFiles (tree, "*", SearchOption.AllDirectories)) {
					// Entry names are relative to the tree: dropping tree and its separator turns
					// ".../tree/M/media/videos/clip.mp4" into "M/media/videos/clip.mp4".
					zip.PutNextEntry (new ZipEntry (file.Substring (tree.Length + 1)) { AESKeySize = 256 });
					var bytes = File.ReadAllBytes (file);
					zip.Write (bytes, 0, bytes.Length);
				}
			}
		}

		// Creates the database at root/path with the schema, then inserts each (table, row) pair.
		static void Db (string root, string path, string schema, params object[] rows)
		{
			path = Path.Combine (root, path);
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			using (var c = new SqliteConnection ("Data Source=" + path)) {
				c.Open ();
				// The whole schema runs as one command holding several statements.
				new SqliteCommand (schema, c).ExecuteNonQuery ();
				// Rows must come in pairs, so i steps by 2: the table name at i, its values at i +
				// 1.
				for (int i = 0; i < rows.Length; i += 2) {
					var row = (object[])rows[i + 1];
					// Three values give "INSERT INTO Contact VALUES (@p0,@p1,@p2)"; the values are
					// bound as parameters, and only the table name is put into the text.
					var cmd = new SqliteCommand ("INSERT INTO " + rows[i] + " VALUES (" + string.Join (",", row.Select ((v, n) => "@p" + n)) + ")", c);
					for (int n = 0; n < row.Length; n++)
						cmd.Parameters.Add (new SqliteParameter ("@p" + n, row[n]));
					cmd.ExecuteNonQuery ();
				}
			}
		}
	}
}
