/*
 * Builds a downloaded iCloud backup folder on disk and checks that iCloudManager opens it as a
 * device whose photo, video and calendar managers load its contents back. MakeBackup lays out the
 * folder through iCloudBackupInfo's paths: SQLite photo and calendar databases written with Sql,
 * media files written with Write, and a length-prefixed protobuf file list. MakeBackup is internal
 * so that RestoreTests can reuse it. Each test makes its own folder under the temp directory and
 * deletes it once its checks pass.
 */
using System;
using System.IO;
using System.Linq;
using Google.ProtoBuf;
using MobileTrans;
using ProtoBuf;
using Syromex.IOSDatabase.Photos;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
using ZALRELIN.Device.iCloudBackup;

namespace Tests
{
	public class iCloudBackupTests
	{
		/// <summary>
		/// Runs the given statements against the database file at path, through the program's own
		/// SqliteHelper.
		/// </summary>
		static void Sql (string path, params string [] sqls)
		{
			using (var db = new SqliteHelper (path))
				db.ExecuteNonQuery (sqls, null);
		}

		static void Write (string path, string text)
		{
			// The backup paths nest folders that don't exist yet in a fresh backup directory, so
			// they are created first.
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			File.WriteAllText (path, text);
		}

		// A downloaded backup folder: a photo database with the camera roll (a photo and a video), an
		// app's photo and video, a camera video in the file list, a calendar event.
		internal static string MakeBackup ()
		{
			// A new Guid names the folder, so every call gets a directory of its own.
			string dir = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
			// Supplies every location used below, so each database and file lands where the layout
			// puts it.
			var paths = new iCloudBackupInfo (dir);
			Directory.CreateDirectory (dir);
			// One Camera Roll album (kind 1000, count 2) holds a photo (ZKIND 0) and a video
			// (ZKIND 1), both joined to album 1 through Z_16ASSETS. Unlike the iOS 9 fixture,
			// Z_PRIMARYKEY has no rows here.
			Sql (paths.PhotoDBFullPath,
				"CREATE TABLE ZGENERICALBUM (Z_PK INTEGER PRIMARY KEY, ZKIND INTEGER, ZCACHEDCOUNT INTEGER, ZTITLE TEXT, ZKEYASSET INTEGER, ZUUID BLOB)",
				"CREATE TABLE ZGENERICASSET (Z_PK INTEGER PRIMARY KEY, ZKIND INTEGER, ZDIRECTORY TEXT, ZFILENAME TEXT, ZTHUMBNAILINDEX INTEGER, ZDATECREATED REAL, ZMODIFICATIONDATE REAL, ZSAVEDASSETTYPE INTEGER, ZUUID BLOB, ZCOMPLETE INTEGER, ZSORTTOKEN REAL)",
				"CREATE TABLE ZADDITIONALASSETATTRIBUTES (ZASSET INTEGER, ZORIGINALFILESIZE INTEGER)",
				"CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER, Z_NAME TEXT, Z_MAX INTEGER, Z_SUPER INTEGER)",
				"CREATE TABLE Z_16ASSETS (Z_16ALBUMS INTEGER, Z_23ASSETS INTEGER)",
				"INSERT INTO ZGENERICALBUM VALUES (1, 1000, 2, 'Camera Roll', 1, NULL)",
				"INSERT INTO ZGENERICASSET VALUES (1, 0, 'DCIM/100APPLE', 'IMG_0001.JPG', 0, 600000000, 600000000, 3, NULL, 1, 1)",
				"INSERT INTO ZGENERICASSET VALUES (2, 1, 'DCIM/100APPLE', 'IMG_0002.MOV', 1, 600000100, 600000100, 3, NULL, 1, 2)",
				"INSERT INTO Z_16ASSETS VALUES (1, 1), (1, 2)");
			// Each media file gets short text as content, so a read can be checked against it, as
			// "jpeg" is below.
			Write (paths.GetPhotoPath ("DCIM/100APPLE/IMG_0001.JPG"), "jpeg");
			Write (paths.GetPhotoPath ("DCIM/100APPLE/IMG_0002.MOV"), "movie");
			// The app photo appears in a folder titled from the device info's BackupTime, not in
			// Camera Roll.
			Write (Path.Combine (paths.AppPhotoPath, "Notes", "drawing.png"), "png");
			Write (Path.Combine (paths.AppVideoPath, "Clips", "clip.mp4"), "mp4");

			// The camera roll's file list: a video downloaded under its file id, and a folder.
			string video = "Media/DCIM/100APPLE/IMG_0003.MOV";
			// The record's PostSHA1 is the hex SHA-1 of "CameraRollDomain-" plus the path, the
			// same naming the IOSDatabaseTests check.
			var record = new FileList { DomainName = "CameraRollDomain", FilePath = video, PostSHA1 = IOSUtils.GetFileSHA1 ("CameraRollDomain-" + video), FileProperity = new FileList.mbdbfileProperity () };
			// The folder entry, with IsDirectory 1 and an empty hash, must not show up as a video:
			// the tests expect only IMG_0003 from the file list.
			var folder = new FileList { DomainName = "CameraRollDomain", FilePath = "Media/DCIM/100APPLE", PostSHA1 = "", IsDirectory = 1, FileProperity = new FileList.mbdbfileProperity () };
			using (var list = File.Create (Path.Combine (dir, iCloudBackupInfo.FileListName))) {
				// Each entry is written with a Base128 length prefix under field 1, one after
				// another in the same stream.
				Serializer.SerializeWithLengthPrefix (list, record, PrefixStyle.Base128, 1);
				Serializer.SerializeWithLengthPrefix (list, folder, PrefixStyle.Base128, 1);
			}
			Write (paths.GetFilePath ("CameraRollDomain", video), "camera movie");

			// This calendar database declares ROWID keys, and the event's calendar_id 1 points at
			// Home in the iCloud store. Location and Recurrence stay empty, and there is no Alarm
			// table.
			Sql (paths.CalendarDBFullPath,
				"CREATE TABLE Store (ROWID INTEGER PRIMARY KEY, name TEXT)",
				"CREATE TABLE Calendar (ROWID INTEGER PRIMARY KEY, title TEXT, flags INTEGER, supported_entity_types INTEGER, store_id INTEGER)",
				"CREATE TABLE CalendarItem (ROWID INTEGER PRIMARY KEY, summary TEXT, description TEXT, start_tz TEXT, start_date REAL, end_date REAL, all_day INTEGER, calendar_id INTEGER, url TEXT, birthday_id INTEGER, hidden INTEGER, availability INTEGER, has_recurrences INTEGER, has_attendees INTEGER, priority INTEGER, due_date REAL, due_all_day INTEGER, completion_date REAL, orig_item_id INTEGER, orig_date REAL)",
				"CREATE TABLE Location (item_owner_id INTEGER, title TEXT)",
				"CREATE TABLE Recurrence (owner_id INTEGER, frequency INTEGER, interval INTEGER, end_date REAL, cached_end_date REAL, cached_end_date_tz TEXT, count INTEGER, week_start INTEGER, specifier TEXT)",
				"INSERT INTO Store VALUES (1, 'iCloud')",
				"INSERT INTO Calendar VALUES (1, 'Home', 0, 4, 1)",
				"INSERT INTO CalendarItem (ROWID, summary, start_date, end_date, calendar_id) VALUES (1, 'Dentist', 600000000, 600003600, 1)");
			return dir;
		}

		// A downloaded backup folder opened as the restore screen's iCloud choice does gives back
		// the photo database's albums, the camera roll's and apps' videos and the calendar's events.
		[Fact]
		public void BackupFolderReadsBackPhotosVideosAndEvents ()
		{
			string dir = MakeBackup ();
			var info = new iCloudDeviceInfo { Version = "7.1.2", DisplayName = "Ann's iPhone", BackupTime = "2020/01/05 10:40" };
			// The device is built straight from the folder and the given info, with no download.
			IMobileDevice device = new iCloudManager ().FetchDeviceByPath (dir, info, true);
			Assert.True (device.IsOnline);
			Assert.Equal ("Ann's iPhone", device.DeviceInfo.DisplayName);

			Assert.True (device.PhotoManager.Load (null, null).WaitDone ());
			var roll = device.PhotoManager.Folders.Cast<IPhotoFolder> ().Single (f => f.Title == "Camera Roll");
			Assert.Equal (new [] { ("IMG_0001", MediaType.Image), ("IMG_0002", MediaType.Video) },
				roll.Items.Cast<IPhoto> ().Select (p => (p.Title, p.MediaType)));
			var read = new MemoryStream ();
			// Reading the first item back as "jpeg" shows that the photo's database path maps to
			// the file written by GetPhotoPath.
			Assert.True (roll.Items [0].Read (read, null, null).WaitDone ());
			Assert.Equal ("jpeg", System.Text.Encoding.ASCII.GetString (read.ToArray ()));
			// The folder title is BackupTime with '/' and ':' turned into '_': "2020/01/05 10:40"
			// gives "2020_01_05 10_40".
			var apps = device.PhotoManager.Folders.Cast<IPhotoFolder> ().Single (f => f.Title == "2020_01_05 10_40");
			Assert.Equal ("drawing", apps.Items [0].Title);

			Assert.True (device.VideoManager.Load (null, null).WaitDone ());
			var videos = device.VideoManager.Folders [0].Items.Cast<IVideo> ().Select (v => v.Title);
			// The file list's camera video comes first, then the app clip. IMG_0002 from the photo
			// database is not among the videos.
			Assert.Equal (new [] { "IMG_0003", "clip" }, videos);

			Assert.True (device.CalendarManager.Load (null, null).WaitDone ());
			var dentist = device.CalendarManager.Events [0];
			Assert.Equal (("Dentist", "Home", new DateTime (2020, 1, 6, 10, 40, 0)), (dentist.Title, dentist.CalendarName, dentist.StartTime));
			Directory.Delete (dir, true);
		}

		// A backup without the apps' video folder still lists the camera roll's videos.
		[Fact]
		public void BackupWithoutAppVideosListsCameraVideos ()
		{
			string dir = MakeBackup ();
			// Only the app video folder is removed, so the rest of the backup is unchanged.
			Directory.Delete (new iCloudBackupInfo (dir).AppVideoPath, true);
			var info = new iCloudDeviceInfo { Version = "7.1.2", DisplayName = "Ann's iPhone", BackupTime = "2020/01/05 10:40" };
			IMobileDevice device = new iCloudManager ().FetchDeviceByPath (dir, info, true);
			Assert.True (device.VideoManager.Load (null, null).WaitDone ());
			// SelectMany over every folder keeps the check independent of how many video folders
			// are listed.
			var videos = device.VideoManager.Folders.Cast<IVideoFolder> ().SelectMany (f => f.Items.Cast<IVideo> ()).Select (v => v.Title);
			Assert.Equal (new [] { "IMG_0003" }, videos);
			Directory.Delete (dir, true);
		}
	}
}
