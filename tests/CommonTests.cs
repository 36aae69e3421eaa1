/*
 * Checks SqliteHelper on throwaway database files (row mapping, parameter binding, transactions
 * and column lookup), PhoneNumberUtils.compare in both argument orders, and
 * AsyncExecuteProcessTask running a shell command that writes to both streams and exits non-zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace Tests
{
	public class CommonTests
	{
		/// <summary>
		/// Target of the row mapping; ID starts at -1 and Duration is nullable, so the test can
		/// tell which members a row filled.
		/// </summary>
		class Call
		{
			public int ID = -1;
			public string Number;
			public DateTime Time { get; set; }
			public bool Missed;
			public long? Duration;
		}

		/// <summary>
		/// Each call makes a new file with a unique name in the temp folder and runs every
		/// statement on it before returning the helper.
		/// </summary>
		static SqliteHelper NewDb (params string [] sqls)
		{
			var db = new SqliteHelper (Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".db"));
			db.ExecuteNonQuery (sqls, null);
			return db;
		}

		// Rows fill a private class's fields and properties by column name in any case, converting
		// the column's type; NULL leaves the member's own value. Parameters bind with or without '@'.
		[Fact]
		public void RowsMapToMembersByNameAndParametersBind ()
		{
			using (var db = NewDb ("CREATE TABLE call (rowid INTEGER PRIMARY KEY, number TEXT, at TEXT, missed INTEGER, secs REAL)",
				"INSERT INTO call (number, at, missed, secs) VALUES ('555', '2020-01-02 03:04:05', 1, 7.0)",
				"INSERT INTO call (number, at, missed, secs) VALUES ('666', '2021-01-01 00:00:00', 0, NULL)")) {
				// "at AS TIME" must reach the Time property despite the case, and the REAL 7.0
				// must become the long 7; "skip" is given without '@' yet binds @skip.
				var calls = db.ExecuteDataList<Call> ("SELECT ROWID AS id, number, at AS TIME, missed, secs AS duration FROM call WHERE number <> @skip ORDER BY id", new SqliteParameter ("skip", "none"));
				Assert.Equal (2, calls.Count);
				Assert.Equal (1, calls [0].ID);
				Assert.Equal ("555", calls [0].Number);
				Assert.Equal (new DateTime (2020, 1, 2, 3, 4, 5), calls [0].Time);
				Assert.True (calls [0].Missed);
				Assert.Equal (7L, calls [0].Duration);
				// The second row's secs is NULL, so Duration keeps its null.
				Assert.Null (calls [1].Duration);

				// No row has number 777, so no object is made.
				var none = db.ExecuteDataItem<Call> ("SELECT rowid AS id FROM call WHERE number = @n", new SqliteParameter ("@n", "777"));
				Assert.Null (none);
				Assert.Equal (2, db.ExecuteGetField ("SELECT rowid FROM call WHERE number = @n", new SqliteParameter ("@n", "666")));
				Assert.Equal ("555", db.ExecuteGetField ("SELECT MIN(number) FROM call"));
			}
		}

		// A failing statement undoes the whole transaction; inserts give their row id, and a
		// closed helper opens again on the next query.
		[Fact]
		public void FailedTransactionChangesNothing ()
		{
			using (var db = NewDb ("CREATE TABLE t (id INTEGER PRIMARY KEY, name TEXT NOT NULL)")) {
				// The second parameter is null and breaks NOT NULL, so the call returns false and
				// the first insert is rolled back as well.
				Assert.False (db.ExecuteTransaction (new [] { "INSERT INTO t (name) VALUES (@a)", "INSERT INTO t (name) VALUES (@b)" },
					new [] { new [] { new SqliteParameter ("a", "one") }, new [] { new SqliteParameter ("b", null) } }));
				Assert.Equal (0, db.ExecuteDataTable ("SELECT * FROM t").Rows.Count);

				db.ExecuteNonQuery ("INSERT INTO t (name) VALUES (@a)", new SqliteParameter ("a", "one"));
				// The table is empty after the rollback, so this first row gets id 1.
				Assert.Equal (1L, db.GetLastInsertRowId ());
				db.Close ();
				// The helper was closed just before and opens again for this lookup; "NAME" must
				// match the column name.
				Assert.True (db.IsTableHasColumn ("t", "NAME"));
				Assert.False (db.IsTableHasColumn ("t", "address"));
			}
		}

		/// <summary>
		/// Each pair is checked in both orders and through both overloads; the pairs with different
		/// country codes or different digits, and the two empty strings, must not match.
		/// </summary>
		[Theory]
		[InlineData ("+1 (650) 253-0000", "650-253-0000", true)]
		[InlineData ("+44 20 7946 0958", "020 7946 0958", true)]
		[InlineData ("0086 138 0013 8000", "+86 13800138000", true)]
		[InlineData ("404-04", "40404", true)]
		[InlineData ("12345", "012345", false)]
		[InlineData ("13800138000", "13800138001", false)]
		[InlineData ("1 650 253 0000", "44 650 253 0000", false)]
		[InlineData ("5550000,123", "555 0000", true)]
		[InlineData ("", "", false)]
		public void PhoneNumbersCompareLoosely (string a, string b, bool same)
		{
			Assert.Equal (same, PhoneNumberUtils.compare (a, b, false));
			Assert.Equal (same, PhoneNumberUtils.compare (b, a));
		}

		// A program's output and error lines reach the lines event and the result; a non-zero exit
		// fails the task and gives its code.
		[Fact]
		public void ProcessTaskGathersOutputAndExitCode ()
		{
			var lines = 0;
			AsyncExecuteCompletedEventArgs end = null;
			var task = new AsyncExecuteProcessTask ((s, e) => end = e, (s, e) => lines++, "state");
			// The shell prints one line to each stream and exits with 3, so Start returns false
			// and the lines callback runs twice.
			Assert.False (task.Start (true, new ProcessStartInfo ("/bin/sh", "-c \"echo out; echo err >&2; exit 3\"")));
			Assert.Equal (2, lines);
			Assert.Contains ("out", task.ResultStr);
			Assert.Contains ("err", end.Result);
			Assert.Equal (3, end.ErrorCode);
			Assert.Equal ("state", end.UserState);
		}
	}
}
