/*
 * Runs SqlDB over SqlClient against an in-process TdsServer that keeps its data under a fresh temp
 * folder. It checks connecting, named parameters of several types, nulls, commit and rollback, and
 * error reporting. It then reads everything back through a second connection built from a full
 * connection string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using RenlaTo;
using SqlServer;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// SqlDB through System.Data.SqlClient against the stand-in SQL Server
    /// </summary>
    public class SqlDBTests
    {
        /// <summary>
        /// Connect, SQL with parameters, transactions, DataAdapter, errors
        /// </summary>
        [Fact]
        public void ConnectAndQuery()
        {
            TdsServer server = new TdsServer(Path.Combine(Path.GetTempPath(), "renlato-sql-" + Guid.NewGuid().ToString("N")));
            // Port 0 takes any free port, and server.Port then reports the chosen one. That port
            // goes into the 'host,port' form SqlClient expects.
            server.Start(0);
            string address = "127.0.0.1," + server.Port;
            string connectionString = "server=" + address + ";uid=sa;pwd=x;database=demo";

            Assert.True(SqlDB.ConnectTest(connectionString));
            // Port 1 has no listener, and the one-second timeout keeps the failure quick.
            Assert.False(SqlDB.ConnectTest("server=127.0.0.1,1;uid=sa;pwd=x;database=demo;Connect Timeout=1"));

            // This overload takes server, database, user and password as separate values.
            using (SqlDB db = new SqlDB(address, "demo", "sa", "x"))
            {
                db.RunSql("create table t (id integer, name text, score real, ok integer)");
                Assert.Equal(1, db.RunSql("insert into t values (@id, @name, @score, @ok)",
                    new SqlParameter("@id", 1), new SqlParameter("@name", "中文"), new SqlParameter("@score", 2.5), new SqlParameter("@ok", true)));
                // A SQL NULL is passed as DBNull.Value, not as a null reference.
                db.RunSql("insert into t values (@id, @name, null, null)", new SqlParameter("@id", 2), new SqlParameter("@name", DBNull.Value));

                db.BeginTransaction();
                db.RunSql("insert into t (id) values (3)");
                db.Commit();
                db.BeginTransaction();
                db.RunSql("insert into t (id) values (4)");
                db.RollBack();
                // A query on a missing table surfaces as SqlException itself, since Assert.Throws
                // needs the exact type.
                Assert.Throws<SqlException>(() => db.RunSql("select * from nope"));
            }

            using (SqlDB db = new SqlDB(connectionString))
            {
                // Rows 1, 2 and 3 pass the filter, because row 4 was rolled back. Integers come
                // back as Int64 and the real column as double, which the asserts below rely on.
                DataTable table = db.RunSqlGetDataTable("select id, name, score from t where id <= @max order by id", new SqlParameter("@max", 9));
                Assert.Equal(3, table.Rows.Count);
                Assert.Equal(1L, table.Rows[0]["id"]);
                Assert.Equal("中文", table.Rows[0]["name"]);
                Assert.Equal(2.5, table.Rows[0]["score"]);
                // Row 2's name was sent as DBNull and reads back as DBNull.Value.
                Assert.Equal(DBNull.Value, table.Rows[1]["name"]);

                DataSet set = new DataSet();
                db.CreateDa("select count(*) as n from t").Fill(set);
                Assert.Equal(3L, set.Tables[0].Rows[0]["n"]);
            }
        }
    }
}
