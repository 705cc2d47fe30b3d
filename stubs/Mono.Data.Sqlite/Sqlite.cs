// Stand-in for Mono.Data.Sqlite (ships only with Mono/Unity): hands on to Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteException : DbException
    {
        public SqliteException(string message) : base(message) { }
        public SqliteException(string message, Exception inner) : base(message, inner) { }

        internal static SqliteException From(Ms.SqliteException e)
        {
            return new SqliteException(e.Message, e) { HResult = e.SqliteErrorCode };
        }
    }

    /// <summary>
    /// Unlike Mono's SqliteConnection, which derives from DbConnection, this stub's connection,
    /// command, transaction, parameter and reader classes only implement IDisposable or nothing.
    /// Code that needs a DbConnection or DbCommand cannot take them.
    /// </summary>
    public class SqliteConnection : IDisposable
    {
        internal readonly Ms.SqliteConnection Inner;
        internal SqliteTransaction OpenTransaction;

        public SqliteConnection() : this(string.Empty) { }

        public SqliteConnection(string connectionString)
        {
            ConnectionString = connectionString;
            Inner = new Ms.SqliteConnection(Translate(connectionString));
        }

        public string ConnectionString { get; }

        // "URI=file:<path>[,version=3]" (Mono's form) or "Data Source=<path>"; no pooling so files are free once closed.
        static string Translate(string cs)
        {
            if (string.IsNullOrEmpty(cs))
                return string.Empty;
            string path = null;
            foreach (string part in cs.Split(';', ','))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant();
                string value = part.Substring(eq + 1).Trim();
                if (key == "uri")
                {
                    if (value.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                        value = value.Substring(7);
                    else if (value.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                        value = value.Substring(5);
                    path = value;
                }
                else if (key == "data source" || key == "datasource" || key == "filename")
                    path = value;
            }
            var builder = new Ms.SqliteConnectionStringBuilder { DataSource = path ?? cs, Pooling = false };
            return builder.ToString();
        }

        public System.Data.ConnectionState State { get { return Inner.State; } }

        public void Open()
        {
            try { Inner.Open(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public void Close()
        {
            if (OpenTransaction != null)
                OpenTransaction.Dispose();
            Inner.Close();
        }

        public SqliteTransaction BeginTransaction()
        {
            try
            {
                OpenTransaction = new SqliteTransaction(this, Inner.BeginTransaction());
                return OpenTransaction;
            }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(null, this);
        }

        public void Dispose()
        {
            Close();
            Inner.Dispose();
        }
    }

    public class SqliteTransaction : IDisposable
    {
        readonly SqliteConnection connection;
        internal readonly Ms.SqliteTransaction Inner;
        bool done;

        internal SqliteTransaction(SqliteConnection connection, Ms.SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        public SqliteConnection Connection { get { return done ? null : connection; } }

        internal bool IsOpen { get { return !done; } }

        void Finish()
        {
            done = true;
            if (connection.OpenTransaction == this)
                connection.OpenTransaction = null;
        }

        public void Commit()
        {
            try { Inner.Commit(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
            finally { Finish(); }
        }

        public void Rollback()
        {
            try { Inner.Rollback(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
            finally { Finish(); }
        }

        public void Dispose()
        {
            if (!done)
            {
                Finish();
                Inner.Dispose();
            }
        }
    }

    public class SqliteParameter
    {
        public SqliteParameter() { }

        public SqliteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }

        internal Ms.SqliteParameter ToInner()
        {
            string name = ParameterName ?? string.Empty;
            if (name.Length > 0 && name[0] != '@' && name[0] != '$' && name[0] != ':')
                name = "@" + name;
            return new Ms.SqliteParameter(name, Value ?? DBNull.Value);
        }
    }

    public class SqliteParameterCollection
    {
        readonly List<SqliteParameter> items = new List<SqliteParameter>();

        public int Count { get { return items.Count; } }

        public SqliteParameter this[int index] { get { return items[index]; } }

        public SqliteParameter Add(SqliteParameter parameter)
        {
            items.Add(parameter);
            return parameter;
        }

        public void AddRange(SqliteParameter[] parameters)
        {
            items.AddRange(parameters);
        }

        public SqliteParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqliteParameter(parameterName, value));
        }

        public void Clear()
        {
            items.Clear();
        }

        internal IEnumerable<SqliteParameter> Items { get { return items; } }
    }

    public class SqliteCommand : IDisposable
    {
        readonly Ms.SqliteCommand inner = new Ms.SqliteCommand();
        SqliteConnection connection;

        public SqliteCommand() { }

        public SqliteCommand(string commandText) : this(commandText, null) { }

        public SqliteCommand(string commandText, SqliteConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public SqliteConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

        // Binds the current text, parameters and the connection's open transaction to the inner command.
        Ms.SqliteCommand Prepare()
        {
            inner.Connection = connection == null ? null : connection.Inner;
            SqliteTransaction tx = connection == null ? null : connection.OpenTransaction;
            inner.Transaction = tx != null && tx.IsOpen ? tx.Inner : null;
            inner.CommandText = CommandText ?? string.Empty;
            inner.Parameters.Clear();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = Parameters.Count - 1; i >= 0; i--)
            {
                Ms.SqliteParameter p = Parameters[i].ToInner();
                if (seen.Add(p.ParameterName))
                    inner.Parameters.Insert(0, p);
            }
            return inner;
        }

        public int ExecuteNonQuery()
        {
            try { return Prepare().ExecuteNonQuery(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public object ExecuteScalar()
        {
            try { return Prepare().ExecuteScalar(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public SqliteDataReader ExecuteReader()
        {
            try
            {
                // a fresh inner command per reader, so this command can run again while the reader is open
                Ms.SqliteCommand own = Prepare();
                var cmd = new Ms.SqliteCommand(own.CommandText, own.Connection, own.Transaction);
                foreach (Ms.SqliteParameter p in own.Parameters)
                    cmd.Parameters.Add(new Ms.SqliteParameter(p.ParameterName, p.Value));
                return new SqliteDataReader(cmd.ExecuteReader(), cmd);
            }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader inner;
        readonly Ms.SqliteCommand command;

        internal SqliteDataReader(Ms.SqliteDataReader inner, Ms.SqliteCommand command)
        {
            this.inner = inner;
            this.command = command;
        }

        public bool HasRows { get { return inner.HasRows; } }
        public bool IsClosed { get { return inner.IsClosed; } }
        public int FieldCount { get { return inner.FieldCount; } }

        public object this[int ordinal] { get { return inner[ordinal]; } }
        public object this[string name] { get { return inner[name]; } }

        public bool Read()
        {
            try { return inner.Read(); }
            catch (Ms.SqliteException e) { throw SqliteException.From(e); }
        }

        /// <summary>
        /// A NULL column gives null, 0, 0.0 or false from these typed getters in this stub. Mono's
        /// reader throws InvalidCastException instead.
        /// </summary>
        public string GetString(int i) { return inner.IsDBNull(i) ? null : inner.GetString(i); }
        public int GetInt32(int i) { return inner.IsDBNull(i) ? 0 : inner.GetInt32(i); }
        public long GetInt64(int i) { return inner.IsDBNull(i) ? 0L : inner.GetInt64(i); }
        public float GetFloat(int i) { return inner.IsDBNull(i) ? 0f : inner.GetFloat(i); }
        public double GetDouble(int i) { return inner.IsDBNull(i) ? 0d : inner.GetDouble(i); }
        public bool GetBoolean(int i) { return !inner.IsDBNull(i) && inner.GetBoolean(i); }
        public bool IsDBNull(int i) { return inner.IsDBNull(i); }
        public object GetValue(int i) { return inner.GetValue(i); }
        public string GetName(int i) { return inner.GetName(i); }
        public int GetOrdinal(string name) { return inner.GetOrdinal(name); }

        public void Close()
        {
            inner.Close();
            command.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
