// Stand-in for the Community.CsharpSqlite SQLite client (Community.CsharpSqlite.SQLiteClient): a connection,
// its commands and their parameters, a forward-only reader and the client's exception. The work is handed on
// to Microsoft.Data.Sqlite, which each class wraps. The client's connection string
// "Version=3;Data Source=file:<path>" becomes "Data Source=<path>" on the way, and a parameter's DbType is
// not used when binding, since SQLite is dynamically typed.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Community.CsharpSqlite
{
    // Keeps the namespace in the metadata, so that "using Community.CsharpSqlite;" compiles elsewhere.
    internal static class Namespace
    {
    }
}

namespace Community.CsharpSqlite.SQLiteClient
{
    /// <summary>A connection to one database file; Dispose closes it.</summary>
    public class SqliteConnection : IDisposable
    {
        private readonly Ms.SqliteConnection m_Connection;

        public SqliteConnection(string connectionString)
        {
            m_Connection = new Ms.SqliteConnection(ToMicrosoft(connectionString));
        }

        /// <summary>Opens the file, creating it if it is not there.</summary>
        public void Open()
        {
            m_Connection.Open();
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(m_Connection.CreateCommand());
        }

        public void Dispose()
        {
            m_Connection.Dispose();
        }

        /// <summary>
        /// Drops the "Version" key, which Microsoft.Data.Sqlite rejects, and turns a "file:" data source
        /// into a plain path. Other keys pass on as they are.
        /// </summary>
        private static string ToMicrosoft(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            builder.Remove("Version");
            object dataSource;
            if (builder.TryGetValue("Data Source", out dataSource))
            {
                string path = Convert.ToString(dataSource);
                if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    builder["Data Source"] = path.Substring("file:".Length);
                }
            }
            return builder.ConnectionString;
        }
    }

    /// <summary>One SQL statement on a connection, with the parameters it binds by name.</summary>
    public class SqliteCommand : IDisposable
    {
        private readonly Ms.SqliteCommand m_Command;

        internal SqliteCommand(Ms.SqliteCommand command)
        {
            m_Command = command;
        }

        public string CommandText
        {
            get { return m_Command.CommandText; }
            set { m_Command.CommandText = value; }
        }

        public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

        public SqliteParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        /// <summary>Runs the statement and returns the number of rows it changed.</summary>
        public int ExecuteNonQuery()
        {
            Bind();
            return m_Command.ExecuteNonQuery();
        }

        public SqliteDataReader ExecuteReader()
        {
            Bind();
            return new SqliteDataReader(m_Command.ExecuteReader());
        }

        public void Dispose()
        {
            m_Command.Dispose();
        }

        // The values are read when the statement runs, so a value set after Add still counts. A null value
        // binds as SQL NULL.
        private void Bind()
        {
            m_Command.Parameters.Clear();
            foreach (SqliteParameter parameter in Parameters.Items)
            {
                m_Command.Parameters.Add(new Ms.SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            }
        }
    }

    /// <summary>A named value that a command binds.</summary>
    public class SqliteParameter
    {
        internal SqliteParameter()
        {
        }

        /// <summary>The type is not kept: SQLite stores the value as it is.</summary>
        public SqliteParameter(string parameterName, DbType dbType)
        {
            ParameterName = parameterName;
        }

        /// <summary>The type and size are not kept: SQLite stores the value as it is.</summary>
        public SqliteParameter(string parameterName, DbType dbType, int size)
        {
            ParameterName = parameterName;
        }

        /// <summary>The name as the SQL text writes it, such as "@name".</summary>
        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>The parameters of a command, in the order they were added.</summary>
    public class SqliteParameterCollection
    {
        internal readonly List<SqliteParameter> Items = new List<SqliteParameter>();

        public SqliteParameter Add(SqliteParameter value)
        {
            Items.Add(value);
            return value;
        }
    }

    /// <summary>
    /// Reads a command's result rows forward. A value comes back as SQLite stored it: long, double, string,
    /// byte[] for a BLOB, or DBNull.
    /// </summary>
    public class SqliteDataReader : IDisposable
    {
        private readonly Ms.SqliteDataReader m_Reader;

        internal SqliteDataReader(Ms.SqliteDataReader reader)
        {
            m_Reader = reader;
        }

        public int FieldCount
        {
            get { return m_Reader.FieldCount; }
        }

        /// <summary>Moves to the next row; false when there is none.</summary>
        public bool Read()
        {
            return m_Reader.Read();
        }

        /// <summary>The column's name as the statement selects it.</summary>
        public string GetName(int i)
        {
            return m_Reader.GetName(i);
        }

        public string GetString(int i)
        {
            return m_Reader.GetString(i);
        }

        public object GetValue(int i)
        {
            return m_Reader.GetValue(i);
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }
    }

    /// <summary>The client's error.</summary>
    public class SqliteException : DbException
    {
        public SqliteException(string message)
            : base(message)
        {
        }
    }
}
