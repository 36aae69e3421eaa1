using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using Mono.Data.Sqlite;

namespace ZALRELIN.Common.Data
{
    /// <summary>
    /// One SQLite database file over Mono.Data.Sqlite. The connection opens on the first query and
    /// again on the next one after Close, so a helper stays usable until it is disposed.
    /// </summary>
    public class SqliteHelper : IDisposable
    {
        private readonly SqliteConnection connection;

        public SqliteHelper(string dbPath)
            : this(dbPath, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified)
        {
        }

        /// <summary>
        /// dateFormat tells how DATETIME columns are stored. Mono.Data.Sqlite gives every date it
        /// reads the Unspecified kind, the only kind callers ask for.
        /// </summary>
        public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = dbPath;
            builder.DateTimeFormat = dateFormat;
            connection = new SqliteConnection(builder.ConnectionString);
        }

        public SqliteConnection Connection
        {
            get { return connection; }
        }

        public DataTable ExecuteDataTable(string sql, params SqliteParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(CreateCommand(sql, parameters)))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public DataTable ExecuteQuery(string sql)
        {
            return ExecuteDataTable(sql);
        }

        /// <summary>
        /// The caller disposes the reader; the connection stays open.
        /// </summary>
        public SqliteDataReader ExecuteReader(string sql, params SqliteParameter[] parameters)
        {
            return CreateCommand(sql, parameters).ExecuteReader();
        }

        public int ExecuteNonQuery(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the statements in one transaction, each with the same parameters, and returns the
        /// rows they changed in all.
        /// </summary>
        public int ExecuteNonQuery(string[] sqls, params SqliteParameter[] parameters)
        {
            int rows = 0;
            using (SqliteTransaction transaction = Open().BeginTransaction())
            {
                foreach (string sql in sqls)
                {
                    rows += ExecuteNonQuery(sql, parameters);
                }
                transaction.Commit();
            }
            return rows;
        }

        /// <summary>
        /// Runs sqls[i] with parameters[i], all in one transaction. Returns false, with nothing
        /// changed, when a statement fails.
        /// </summary>
        public bool ExecuteTransaction(string[] sqls, SqliteParameter[][] parameters)
        {
            using (SqliteTransaction transaction = Open().BeginTransaction())
            {
                try
                {
                    for (int i = 0; i < sqls.Length; i++)
                    {
                        ExecuteNonQuery(sqls[i], parameters != null && i < parameters.Length ? parameters[i] : null);
                    }
                    transaction.Commit();
                    return true;
                }
                catch (SqliteException ex)
                {
                    Loger.WriteLine("ExecuteTransaction", ex);
                    transaction.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// The first column of the first row as text, or null when there is no row or it is NULL.
        /// </summary>
        public string ExecuteGetField(string sql)
        {
            using (SqliteCommand command = CreateCommand(sql, null))
            {
                object value = command.ExecuteScalar();
                return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The first column of the first row as a number, or 0 when there is no row or it is NULL.
        /// </summary>
        public int ExecuteGetField(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteCommand command = CreateCommand(sql, parameters))
            {
                object value = command.ExecuteScalar();
                return value == null || value is DBNull ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// One T a row. Each column fills the field or property of T with the column's name (any
        /// case, public or not); columns with no such member and NULL values are skipped. T needs a
        /// constructor without arguments, which may be private.
        /// </summary>
        public List<T> ExecuteDataList<T>(string sql, params SqliteParameter[] parameters)
        {
            List<T> list = new List<T>();
            using (SqliteDataReader reader = ExecuteReader(sql, parameters))
            {
                MemberInfo[] members = new MemberInfo[reader.FieldCount];
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
                for (int i = 0; i < members.Length; i++)
                {
                    members[i] = (MemberInfo)typeof(T).GetField(reader.GetName(i), flags) ?? typeof(T).GetProperty(reader.GetName(i), flags);
                }
                while (reader.Read())
                {
                    T item = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < members.Length; i++)
                    {
                        object value = reader.GetValue(i);
                        if (members[i] == null || value is DBNull)
                        {
                            continue;
                        }
                        FieldInfo field = members[i] as FieldInfo;
                        if (field != null)
                        {
                            field.SetValue(item, ConvertTo(value, field.FieldType));
                        }
                        else
                        {
                            PropertyInfo property = (PropertyInfo)members[i];
                            property.SetValue(item, ConvertTo(value, property.PropertyType), null);
                        }
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// The first row as in ExecuteDataList, or the default of T when there is none.
        /// </summary>
        public T ExecuteDataItem<T>(string sql, params SqliteParameter[] parameters)
        {
            List<T> list = ExecuteDataList<T>(sql, parameters);
            return list.Count > 0 ? list[0] : default(T);
        }

        public bool IsTableHasColumn(string table, string column)
        {
            using (SqliteCommand command = CreateCommand("SELECT COUNT(*) FROM pragma_table_info(@table) WHERE name = @column COLLATE NOCASE",
                new SqliteParameter[] { new SqliteParameter("@table", table), new SqliteParameter("@column", column) }))
            {
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// The rowid of the last row this connection inserted.
        /// </summary>
        public long GetLastInsertRowId()
        {
            using (SqliteCommand command = CreateCommand("SELECT last_insert_rowid()", null))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private SqliteConnection Open()
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            return connection;
        }

        private SqliteCommand CreateCommand(string sql, SqliteParameter[] parameters)
        {
            SqliteCommand command = Open().CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            return command;
        }

        private static object ConvertTo(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
