// Stand-in for System.Data.OracleClient, which is not served for .NET: the Oracle database is the
// SQLite file (Microsoft.Data.Sqlite) that the connection string's Data Source names.
using Replacements;

namespace System.Data.OracleClient
{
    /// <summary>
    /// Oracle data types
    /// </summary>
    public enum OracleType
    {
        DateTime,
        VarChar,
        Number,
        Blob
    }

    /// <summary>
    /// Connection; User ID, Password, Unicode and Persist Security Info are dropped
    /// </summary>
    public sealed class OracleConnection : SqliteFileConnection
    {
        /// <summary>
        /// Takes an Oracle connection string
        /// </summary>
        public OracleConnection(string connectionString) : base(connectionString)
        {
        }
    }

    /// <summary>
    /// Command
    /// </summary>
    public sealed class OracleCommand : SqliteFileCommand
    {
    }

    /// <summary>
    /// Data adapter
    /// </summary>
    public sealed class OracleDataAdapter : SqliteFileDataAdapter
    {
        /// <summary>
        /// Sets the select command
        /// </summary>
        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection) : base(selectCommandText, selectConnection)
        {
        }
    }
}
