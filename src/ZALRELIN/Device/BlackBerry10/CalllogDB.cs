/*
 * Reads call history from the 8-pim.db SQLite file inside an unpacked device folder and turns each
 * row into a BaseCalllogRecord. The version passed in picks both the folder and the query, because
 * the two layouts link Call to CallDetail through different columns. The SqliteHelper is created
 * on first use, so building an instance opens nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common.Data;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	class CalllogDB
	{
        private const string DB_DIR_below10_3_1 = "S/settings/accounts/1000/sysdata/pim/db";
        private const string DB_DIR_10_3_1 = "S/settings/accounts/1000/_startup_data/sysdata/pim/db";
		private const string CalllogDB_FILENAME = "8-pim.db";

        private SqliteHelper sqlHelper = null;
		private VersionKind version;
		private string localDBPath;

        public CalllogDB(VersionKind version, string dbPath)
        {
            this.version = version;
            string path = string.Empty;
            // Only V10_3_1 uses the _startup_data folder; every other version uses the older one.
            if (version == VersionKind.V10_3_1)
            {
                path = DB_DIR_10_3_1;
            }
            else
            {
                path = DB_DIR_below10_3_1;
            }
			localDBPath = Path.Combine(dbPath, Path.Combine(path, CalllogDB_FILENAME));

		}

        /// <summary>
        /// Load Calllog from internal database
        /// </summary>
        public IList<BaseCalllogRecord> GetCalllogList()
        {
            IList<BaseCalllogRecord> list = new List<BaseCalllogRecord>();

			// A missing file gives an empty list rather than an error.
			if (!File.Exists(localDBPath))
			{
				return list;
			}
			List<CalllogItem> phoneCalllogItems = null;
			try
			{
				string selectSQL = string.Empty;
				if (this.version == VersionKind.V10_3_1)
				{
					selectSQL = SQLQuery.SelectCalllog_above10_3_1;
				}
				else
				{
					selectSQL = SQLQuery.SelectCalllog_below10_3_1;
				}
				// Any exception while querying or converting is logged, and the records converted
				// up to that point are returned.
				phoneCalllogItems = SQLHelper.ExecuteDataList<CalllogItem>(selectSQL);
				foreach (var item in phoneCalllogItems)
				{
					// Rows without a number are skipped.
					if (string.IsNullOrEmpty(item.number))
					{
						continue;
					}

					BaseCalllogRecord record = new BaseCalllogRecord();
					record.id = item.id;
					record.number = item.number;
					record.time = item.time.ToLocalTime();
					// The duration column holds whole seconds; for example, 95 becomes 00:01:35.
					record.duration = new TimeSpan(0, 0, item.duration);
					record.contactid = item.contactid;
					// Zero-length outgoing calls are reported as rejected and zero-length incoming
					// calls as missed. A call_type outside these three leaves calltype at its
					// default.
					switch (item.calltype)
					{
						case "outgoing":
							if (item.duration > 0)
							{
								record.calltype = CallType.Outgoing;
							}
							else
							{
								record.calltype = CallType.Rejected;
							}
							break;
						case "missed":
							record.calltype = CallType.Missed;
							break;
						case "incoming":
							if (item.duration > 0)
							{
								record.calltype = CallType.Incoming;
							}
							else
							{
								record.calltype = CallType.Missed;
							}
							break;
					}
					list.Add(record);
				}
			}
			catch(Exception e)
			{
				Loger.WriteLine(string.Format("Load Calllog error:{0}", e.Message), LogLevel.Error);
			}
			
			return list;
		}

		/// <summary>
		/// Creates the helper on first access and reuses it after that.
		/// </summary>
		private SqliteHelper SQLHelper
		{
			get { 
				if (sqlHelper == null)
				{
					sqlHelper = new SqliteHelper(localDBPath);
				}
				return sqlHelper; 
			}
		}

		internal class SQLQuery
		{
			/// <summary>
			/// This query and the one below differ only in the CallDetail column joined to Call.id:
			/// id here, call_id below.
			/// </summary>
			public static string SelectCalllog_above10_3_1 = "select CallDetail.id as id,CallDetail.phone_number as number,CallDetail.start_date as time,CallDetail.duration,Call.id as contactid, CallDetail.call_type as calltype from Call join CallDetail on Call.id = CallDetail.id";
			public static string SelectCalllog_below10_3_1 = "select CallDetail.id as id,CallDetail.phone_number as number,CallDetail.start_date as time,CallDetail.duration,Call.id as contactid, CallDetail.call_type as calltype from Call join CallDetail on Call.id = CallDetail.call_id";
		}
	}
}
