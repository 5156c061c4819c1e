// Shared part of the System.Data.OracleClient and System.Data.OleDb stand-ins: the database is the
// SQLite file (Microsoft.Data.Sqlite) that the connection string's Data Source names.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Replacements
{
    /// <summary>
    /// Connection to the SQLite file named by Data Source; the other keys are dropped
    /// </summary>
    public class SqliteFileConnection : SqliteConnection
    {
        /// <summary>
        /// Takes a provider's connection string
        /// </summary>
        public SqliteFileConnection(string connectionString) : base(DataSourceOnly(connectionString))
        {
        }

        private static string DataSourceOnly(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = connectionString;
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (string)given["Data Source"];
            return sqlite.ToString();
        }
    }

    /// <summary>
    /// Command whose Transaction reads null once the transaction has committed or rolled back
    /// </summary>
    public class SqliteFileCommand : SqliteCommand
    {
        /// <summary>
        /// The transaction, or null when it has finished
        /// </summary>
        public override SqliteTransaction Transaction
        {
            get
            {
                SqliteTransaction transaction = base.Transaction;
                if (transaction != null && transaction.Connection == null)
                {
                    return null;
                }
                return transaction;
            }
            set { base.Transaction = value; }
        }
    }

    /// <summary>
    /// Data adapter with a select command on a SQLite file connection
    /// </summary>
    public class SqliteFileDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Sets the select command
        /// </summary>
        public SqliteFileDataAdapter(string selectCommandText, SqliteFileConnection selectConnection)
        {
            SqliteFileCommand command = new SqliteFileCommand();
            command.CommandText = selectCommandText;
            command.Connection = selectConnection;
            SelectCommand = command;
        }
    }
}
