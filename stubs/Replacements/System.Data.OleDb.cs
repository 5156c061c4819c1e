// Stand-in for System.Data.OleDb, whose calls work on Windows only, where the OLE DB providers
// (Jet, ACE) live: the database file is the SQLite file (Microsoft.Data.Sqlite) that the
// connection string's Data Source names.
using Replacements;

namespace System.Data.OleDb
{
    /// <summary>
    /// Connection; Provider, Persist Security Info and the other keys are dropped
    /// </summary>
    public sealed class OleDbConnection : SqliteFileConnection
    {
        /// <summary>
        /// Takes an OLE DB connection string
        /// </summary>
        public OleDbConnection(string connectionString) : base(connectionString)
        {
        }
    }

    /// <summary>
    /// Command
    /// </summary>
    public sealed class OleDbCommand : SqliteFileCommand
    {
    }

    /// <summary>
    /// Data adapter
    /// </summary>
    public sealed class OleDbDataAdapter : SqliteFileDataAdapter
    {
        /// <summary>
        /// Sets the select command
        /// </summary>
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) : base(selectCommandText, selectConnection)
        {
        }
    }
}
