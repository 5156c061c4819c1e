/*
 * Exercises OdbcDB against a live PostgreSQL database reached through an ODBC driver. Each test
 * builds its own table through NewTable and uses a different table name (items, ledger, calls), so
 * no test drops another's data. The tests check plain and positional-parameter SQL, readers,
 * adapters, connection state, transactions and a stored procedure call. Several checks read back
 * through a second connection to see only committed data.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// OdbcDB through unixODBC on PostgreSQL; RENLATO_ODBC overrides the local database
    /// </summary>
    public class OdbcDBTests
    {
        /// <summary>
        /// The fallback targets a local server on the default PostgreSQL port. A set environment
        /// variable replaces the whole string, not single keys.
        /// </summary>
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("RENLATO_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=renlato;Uid=renlato;Pwd=renlato";

        /// <summary>
        /// Returns an open OdbcDB that the caller must dispose. Dropping the table first lets the
        /// create succeed even when an earlier run left it behind. The name is spliced into the SQL
        /// text, so it must be a plain identifier.
        /// </summary>
        private static OdbcDB NewTable(string table)
        {
            OdbcDB db = new OdbcDB(ConnectionString);
            db.RunSql("drop table if exists " + table);
            db.RunSql("create table " + table + " (id integer, name varchar(20))");
            return db;
        }

        /// <summary>
        /// Connect, SQL plain and with parameters, DataAdapter, state, Dispose
        /// </summary>
        [Fact]
        public void ConnectAndQuery()
        {
            Assert.True(OdbcDB.ConnectTest(ConnectionString));
            // Reparses the working connection string and changes only the password, so the
            // expected failure comes from the login rather than from the driver or server.
            OdbcConnectionStringBuilder wrong = new OdbcConnectionStringBuilder(ConnectionString);
            wrong["Pwd"] = "wrong";
            Assert.False(OdbcDB.ConnectTest(wrong.ConnectionString));

            OdbcDB db = NewTable("items");
            Assert.Equal(ConnectionState.Open, db.ConnectionState);
            // RunSql returns the affected row count, which is 1 for a single-row insert.
            Assert.Equal(1, db.RunSql("insert into items values (1, 'a')"));
            // ODBC binds '?' markers by position, not by parameter name, so the parameters must
            // follow the column order. The Chinese text checks that non-ASCII survives the round
            // trip.
            Assert.Equal(1, db.RunSql("insert into items values (?, ?)", new OdbcParameter("id", 2), new OdbcParameter("name", "中文")));
            Assert.Equal(2, db.RunSqlGetDataTable("select * from items").Rows.Count);
            DataTable table = db.RunSqlGetDataTable("select name from items where id = ?", new OdbcParameter("id", 2));
            Assert.Equal("中文", table.Rows[0]["name"]);
            // The reader is disposed before the next query. PostgreSQL returns count(*) as bigint,
            // hence the Int64 read and 2L.
            using (DbDataReader reader = db.RunSqlGetDataReader("select count(*) from items"))
            {
                Assert.True(reader.Read());
                Assert.Equal(2L, reader.GetInt64(0));
            }
            using (DbDataReader reader = db.RunSqlGetDataReader("select name from items where id = ?", new OdbcParameter("id", 1)))
            {
                Assert.True(reader.Read());
                Assert.Equal("a", reader.GetString(0));
            }
            DataSet set = new DataSet();
            // Fill puts the adapter's result into the DataSet as its first table.
            db.CreateDa("select * from items order by id").Fill(set);
            Assert.Equal(2, set.Tables[0].Rows.Count);
            // After Dispose the wrapper still reports its connection state, which is now Closed.
            db.Dispose();
            Assert.Equal(ConnectionState.Closed, db.ConnectionState);
        }

        /// <summary>
        /// Commit keeps rows, RollBack drops them; neither without BeginTransaction
        /// </summary>
        [Fact]
        public void Transactions()
        {
            using (OdbcDB db = NewTable("ledger"))
            {
                // Commit and RollBack throw ApplicationException when BeginTransaction has not
                // been called.
                Assert.Throws<ApplicationException>(() => db.Commit());
                Assert.Throws<ApplicationException>(() => db.RollBack());
                db.BeginTransaction();
                db.RunSql("insert into ledger values (1, 'kept')");
                db.Commit();
                db.BeginTransaction();
                db.RunSql("insert into ledger values (2, 'dropped')");
                db.RollBack();
                // Row 3 runs outside any transaction and is kept. Rows 1, 3 and 4 remain, which
                // gives the count of 3 checked below.
                db.RunSql("insert into ledger values (3, 'after')");
                db.BeginTransaction();
                db.RunSql("insert into ledger values (4, 'kept')");
                db.Commit();
            }
            // A fresh connection does the count, so it sees only what the first session committed.
            using (OdbcDB db = new OdbcDB(ConnectionString))
            {
                Assert.Equal(3, db.RunSqlGetDataTable("select * from ledger").Rows.Count);
            }
        }

        /// <summary>
        /// A stored procedure in ODBC's call escape
        /// </summary>
        [Fact]
        public void StoredProcedure()
        {
            using (OdbcDB db = NewTable("calls"))
            {
                // 'create or replace' keeps a rerun from failing when the function already exists.
                db.RunSql("create or replace function add_row(p_id integer, p_name varchar) returns void as $$ insert into calls values (p_id, p_name) $$ language sql");
                // The {call ...} escape leaves the call syntax to the ODBC driver. The parameters
                // again bind by position.
                db.RunProcedure("{call add_row(?, ?)}", new OdbcParameter("p_id", 7), new OdbcParameter("p_name", "proc"));
                Assert.Equal("proc", db.RunSqlGetDataTable("select name from calls where id = 7").Rows[0]["name"]);
            }
        }
    }
}
