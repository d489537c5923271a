using System.Data;
using Community.CsharpSqlite.SQLiteClient;

namespace SQLiteQuery
{
    /// <summary>
    /// Runs one SQL statement at a time on the SQLite file at dbPath: each call opens the file, binds the
    /// parameters by name, runs the statement and closes the file again.
    /// </summary>
    public class SQLiteDBHelper
    {
        private readonly string _connectionString;

        public SQLiteDBHelper(string dbPath)
        {
            _connectionString = "Data Source=" + dbPath;
        }

        /// <summary>Runs a statement that returns no rows and gives the number of rows it changed.</summary>
        public int ExecuteNonQuery(string sql, SqliteParameter[] parameters)
        {
            using (SqliteConnection connection = new SqliteConnection(_connectionString))
            {
                connection.Open();
                using (SqliteCommand command = CreateCommand(connection, sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs a query and gives its rows as a table, one DataRow a row, its columns named as the query
        /// selects them. A value keeps its stored type; SQL NULL is DBNull.
        /// </summary>
        public DataTable ExecuteDataTable(string sql, SqliteParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (SqliteConnection connection = new SqliteConnection(_connectionString))
            {
                connection.Open();
                using (SqliteCommand command = CreateCommand(connection, sql, parameters))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = reader.GetValue(i);
                        }
                        table.Rows.Add(values);
                    }
                }
            }
            return table;
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, SqliteParameter[] parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (SqliteParameter parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
    }
}
