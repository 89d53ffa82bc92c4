// Stand-in for the System.Data.OleDb classes that frmFtp calls, for Mono, which has no OleDb.
// It is not Jet: the file named by "Data Source" is opened as a SQLite database through
// Mono.Data.Sqlite and every statement runs there. Jet's "SELECT TOP n ..." becomes SQLite's
// LIMIT, and parameters bind by position, as in OleDb, whatever their names.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection sqlite;

        // WAL lets one connection write while another still reads, as Jet does.
        public OleDbConnection(string connectionString)
        {
            sqlite = new SqliteConnection("Journal Mode=WAL;Data Source=" + Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value);
        }

        public void Open() { sqlite.Open(); }

        // As in OleDb, Close after Dispose does nothing.
        public void Close() { sqlite.Close(); }

        public void Dispose() { sqlite.Dispose(); }
    }

    public class OleDbParameterCollection
    {
        internal SqliteCommand command;

        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.Add(new SqliteParameter { Value = value });
        }
    }

    public class OleDbCommand : IDisposable
    {
        SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            command = new SqliteCommand(Regex.Replace(cmdText, @"^SELECT TOP (\d+) (.*)$", "SELECT $2 LIMIT $1"), connection.sqlite);
            Parameters = new OleDbParameterCollection { command = command };
        }

        public OleDbParameterCollection Parameters { get; }

        public object ExecuteScalar() { return command.ExecuteScalar(); }

        public int ExecuteNonQuery() { return command.ExecuteNonQuery(); }

        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(command.ExecuteReader()); }

        public void Dispose() { command.Dispose(); }
    }

    public class OleDbDataReader
    {
        SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader) { this.reader = reader; }

        public bool HasRows { get { return reader.HasRows; } }

        public bool Read() { return reader.Read(); }

        public object this[string name] { get { return reader[name]; } }
    }
}
