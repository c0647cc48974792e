// Stand-in for the runtime's data access (VALRELIO.Runtime.DataService): SQLite through
// Microsoft.Data.Sqlite in place of the SQL Server that the settings name. Data source X is
// the file X.db in the folder named by VALRELIO_DATA, else the current folder.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace VALRELIO.Runtime.DataService
{
    /// <summary>
    /// SQL 数据访问；参数依次绑定到 @p0, @p1, ...，数组参数在原位展开
    /// </summary>
    public static class GSqlDataAccess
    {
        public static DataSet SelectDataSet(string dataSource, string sql, params object[] values)
        {
            return Run(dataSource, sql, values, command =>
            {
                DataSet dataSet = new DataSet();
                DataTable table = new DataTable();
                dataSet.Tables.Add(table);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    object[] row = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(row);
                        table.Rows.Add(row);
                    }
                }
                return dataSet;
            });
        }

        public static int ExecuteNonQuery(string dataSource, string sql, params object[] values)
        {
            return Run(dataSource, sql, values, command => command.ExecuteNonQuery());
        }

        public static object ExecuteScalar(string dataSource, string sql, params object[] values)
        {
            return Run(dataSource, sql, values, command => command.ExecuteScalar());
        }

        private static T Run<T>(string dataSource, string sql, object[] values, Func<SqliteCommand, T> action)
        {
            string folder = Environment.GetEnvironmentVariable("VALRELIO_DATA");
            string file = Path.Combine(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder, dataSource + ".db");
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Default Timeout=30"))
            using (SqliteCommand command = connection.CreateCommand())
            {
                values = values ?? new object[0];
                command.CommandText = Regex.Replace(sql, @"@p(\d+)\b", m =>
                {
                    IEnumerable list = Expanded(values[int.Parse(m.Groups[1].Value)]);
                    return list == null ? m.Value : string.Join(",", list.Cast<object>().Select((item, n) => m.Value + "_" + n));
                });
                for (int i = 0; i < values.Length; i++)
                {
                    IEnumerable list = Expanded(values[i]);
                    if (list == null)
                    {
                        command.Parameters.AddWithValue("@p" + i, Bindable(values[i]));
                        continue;
                    }
                    int n = 0;
                    foreach (object item in list)
                    {
                        command.Parameters.AddWithValue("@p" + i + "_" + n++, Bindable(item));
                    }
                }
                connection.Open();
                return action(command);
            }
        }

        /// <summary>
        /// The items of a value that expands in place (an array or list, not a string or byte[]), else null.
        /// </summary>
        private static IEnumerable Expanded(object value)
        {
            return value is string || value is byte[] ? null : value as IEnumerable;
        }

        private static object Bindable(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            return value is Enum ? Convert.ToInt64(value) : value;
        }
    }
}
