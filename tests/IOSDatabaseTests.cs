/*
 * Checks that iOS backup databases read into the program's model: a Photos.sqlite into albums and
 * photos, a Calendar.sqlitedb into calendars, events and reminders, and a backup file name as the
 * hex SHA-1 of its domain path. Each database test builds a throwaway SQLite file with MakeDb from
 * one SQL script, then opens it with the reader for iOS 9.0 and checks the mapped values.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Syromex.IOSDatabase.Calendars;
using Syromex.IOSDatabase.Photos;
using Xunit;
using ZALRELIN.Device;

namespace Tests
{
	public class IOSDatabaseTests
	{
		// A backup's Photos.sqlite (iOS 9 layout: join table named from Z_PRIMARYKEY) reads into the
		// Camera Roll, the root Library and the user albums, and an album into its photos.
		[Fact]
		public void PhotosDatabaseReadsIntoAlbumsAndPhotos ()
		{
			// The join table's name and columns follow the entity numbers in Z_PRIMARYKEY:
			// GenericAlbum is 16 and GenericAsset is 23, so the table is Z_16ASSETS with
			// Z_16ALBUMS and Z_23ASSETS. Its rows link album 1 to asset 1 and album 2 to asset 2.
			string db = MakeDb (@"create table ZGENERICALBUM (Z_PK integer, ZKIND integer, ZCACHEDCOUNT integer, ZTITLE text, ZKEYASSET integer, ZUUID text);
				create table ZGENERICASSET (Z_PK integer, ZKIND integer, ZDIRECTORY text, ZFILENAME text, ZTHUMBNAILINDEX integer, ZDATECREATED real, ZMODIFICATIONDATE real, ZSAVEDASSETTYPE integer, ZUUID text, ZCOMPLETE integer, ZSORTTOKEN real, ZTRASHEDSTATE integer);
				create table ZADDITIONALASSETATTRIBUTES (ZASSET integer, ZORIGINALFILESIZE integer);
				create table Z_PRIMARYKEY (Z_ENT integer, Z_NAME text, Z_MAX integer, Z_SUPER integer);
				create table Z_16ASSETS (Z_16ALBUMS integer, Z_23ASSETS integer);
				insert into Z_PRIMARYKEY values (16, 'GenericAlbum', 2, 0), (17, 'Album', 0, 16), (23, 'GenericAsset', 2, 0), (24, 'Asset', 0, 23);
				insert into ZGENERICALBUM values (1, 1000, 1, null, 1, '00000000-0000-0000-0000-000000000001'), (2, 1550, 1, 'Trip', 2, '00000000-0000-0000-0000-000000000002');
				insert into ZGENERICASSET values (1, 0, 'DCIM/100APPLE', 'IMG_0001.JPG', 0, 500000000, 500000000, 3, '00000000-0000-0000-0000-000000000011', 1, 1, 0),
					(2, 1, 'DCIM/100APPLE', 'IMG_0002.MOV', 1, 500000000, 500000000, 256, '00000000-0000-0000-0000-000000000012', 1, 2, 0);
				insert into ZADDITIONALASSETATTRIBUTES values (2, 2048);
				insert into Z_16ASSETS values (1, 1), (2, 2);");
			using (var photos = new PhotoDB5 (db, new Version (9, 0))) {
				var albums = photos.GetAlbums ();
				// Two album rows give three entries, so Library is added by the reader. The
				// kind-1000 row has a null title and comes out as Camera Roll, and the kind-1550
				// row is Trip.
				Assert.Equal (new[] { "Camera Roll", "Library", "Trip" }, albums.Select (a => a.Title));
				Assert.Equal (1, albums[1].PhotoCount);
				// GetPhotos takes the album key: album 2 (Trip) holds only asset 2 through the
				// join row (2, 2).
				var photo = photos.GetPhotos (2).Single ();
				// Path joins ZDIRECTORY and ZFILENAME with a slash.
				Assert.Equal ("DCIM/100APPLE/IMG_0002.MOV", photo.Path);
				// Asset 2 has ZKIND 1, which maps to Video. Asset 1 has ZKIND 0.
				Assert.Equal (Syromex.IOSDatabase.Photos.PhotoType.Video, photo.Type);
				// Size comes from ZADDITIONALASSETATTRIBUTES, matched on ZASSET = 2.
				Assert.Equal (2048, photo.Size);
				// ZDATECREATED holds 500000000 seconds. The time is compared after
				// ToUniversalTime, so the result doesn't depend on the machine's time zone.
				Assert.Equal (new DateTime (2016, 11, 5, 0, 53, 20, DateTimeKind.Utc), photo.CreateTime.ToUniversalTime ());
				// Title is the file name without its extension: IMG_0001.JPG gives IMG_0001.
				Assert.Equal ("IMG_0001", photos.GetPhotos (1).Single ().Title);
			}
		}

		// A backup's Calendar.sqlitedb reads into calendars with their store, events with place,
		// repeat rule, start and estimated last occurrence, and reminders in minutes.
		[Fact]
		public void CalendarDatabaseReadsIntoCalendarsEventsAndReminders ()
		{
			// No table declares a key, so each row's implicit rowid (1 for every first row) is
			// what store_id, calendar_id, item_owner_id and owner_id point to.
			string db = MakeDb (@"create table Store (name text);
				create table Calendar (title text, flags integer, supported_entity_types integer, store_id integer);
				create table CalendarItem (summary text, description text, start_tz text, start_date real, end_date real, all_day integer, calendar_id integer, url text, birthday_id integer, hidden integer, availability integer, has_recurrences integer, has_attendees integer, priority integer, due_date real, due_all_day integer, completion_date real, orig_item_id integer, orig_date real);
				create table Location (title text, address text, item_owner_id integer);
				create table Recurrence (frequency integer, interval integer, end_date real, cached_end_date real, cached_end_date_tz text, count integer, week_start integer, specifier text, owner_id integer);
				create table Alarm (trigger_date real, trigger_interval integer, type integer, owner_id integer, proximity integer, disabled integer);
				insert into Store values ('Local');
				insert into Calendar values ('Home', 0, 4, 1), ('Reminders', 0, 8, 1);
				insert into CalendarItem values ('Dentist', null, null, 500000000, 500003600, 0, 1, 'a%20b', 0, 0, 0, 1, 0, 0, null, 0, null, 0, null);
				insert into Location values ('Clinic', 'Main St 1', 1);
				insert into Recurrence values (1, 1, null, null, null, 5, 1, null, 1);
				insert into Alarm values (null, -900, 0, 1, 0, 0);");
			using (var calendars = new CalendarDB (new Version (9, 0), db)) {
				// Two calendars are inserted, but only Home (supported_entity_types 4) is listed.
				// Reminders (8) is left out.
				var calendar = calendars.GetCalendarList ().Single ();
				Assert.Equal (new object[] { 1, "Home", "Local" }, new object[] { calendar.id, calendar.title, calendar.accountName });
				var e = calendars.GetCalendarEventList ().Single ();
				// Place joins the location's title and address with a newline. With description
				// null, Notes comes from url, with 'a%20b' unescaped to "a b".
				Assert.Equal (new object[] { "Dentist", "Clinic\nMain St 1", "a b", 1 }, new object[] { e.Title, e.Place, e.Notes, e.CalendarId });
				// Recurrence frequency 1 maps to EveryDay.
				Assert.Equal (CalendarEventRepeatType.EveryDay, e.Repeat);
				Assert.Equal (new DateTime (2016, 11, 5, 0, 53, 20), e.StartTime);
				// count 5 at interval 1 means the last occurrence starts 4 days after the first.
				Assert.Equal (e.StartTime.AddDays (4), e.RepeatUtilTime);
				var reminder = calendars.GetCalendarReminderList ().Single ();
				// trigger_interval is in seconds: -900 / 60 = -15 minutes. calendarEventId is the
				// alarm's owner_id.
				Assert.Equal (new long[] { 1, -15 }, new long[] { reminder.calendarEventId, reminder.minutes });
			}
		}

		// An attachment is looked up in a backup by the hex SHA-1 of its domain path.
		[Fact]
		public void BackupFileNameIsHexSha1OfDomainPath ()
		{
			Assert.Equal ("3d0d7e5fb2ce288813306e4d4636395e047a3d28", IOSUtils.GetFileSHA1 ("HomeDomain-Library/SMS/sms.db"));
		}

		/// <summary>
		/// Writes a fresh SQLite file from a script of several statements run by one
		/// ExecuteNonQuery, closes it, and returns its path for the reader to open.
		/// </summary>
		static string MakeDb (string sql)
		{
			// GetTempFileName creates an empty file, which SQLite takes as a new, empty database.
			string path = Path.GetTempFileName ();
			using (var c = new SqliteConnection ("Data Source=" + path)) {
				c.Open ();
				using (var cmd = c.CreateCommand ()) {
					cmd.CommandText = sql;
					cmd.ExecuteNonQuery ();
				}
			}
			return path;
		}
	}
}
