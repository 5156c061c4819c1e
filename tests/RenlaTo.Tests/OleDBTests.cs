/*
 * Checks OleDB against a database file in the temp folder. ConnectTest runs on a good path and a
 * bad one. The provider-plus-path constructor then writes and rolls back data, and the
 * connection-string constructor reads back what remains.
 */
using System.Data;
using System.Data.Common;
using System.IO;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// OleDB over the System.Data.OleDb stand-in
    /// </summary>
    public class OleDBTests
    {
        /// <summary>
        /// Connect, both constructors, SQL, DataAdapter, a rollback
        /// </summary>
        [Fact]
        public void ConnectAndQuery()
        {
            string file = Path.GetTempFileName();
            string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file;
            Assert.True(OleDB.ConnectTest(connectionString));
            // The path treats the temp file as a folder, so no database can open there and
            // ConnectTest must return false.
            Assert.False(OleDB.ConnectTest("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(file, "no", "db.accdb")));

            // Builds the connection from a provider name and a file path. The rolled-back insert
            // of 'ink' leaves only 'pen'.
            using (OleDB db = new OleDB("Microsoft.Jet.OLEDB.4.0", file))
            {
                db.RunSql("create table goods (id integer, name text)");
                db.RunSql("insert into goods values (1, 'pen')");
                db.BeginTransaction();
                db.RunSql("insert into goods values (2, 'ink')");
                db.RollBack();
            }

            using (OleDB db = new OleDB(connectionString))
            {
                // A single row confirms that the rolled-back insert is gone.
                Assert.Single(db.RunSqlGetDataTable("select * from goods").Rows);
                using (DbDataReader reader = db.RunSqlGetDataReader("select name from goods"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("pen", reader.GetString(0));
                }
                DataSet set = new DataSet();
                db.CreateDa("select * from goods").Fill(set);
                Assert.Single(set.Tables[0].Rows);
            }
        }
    }
}
