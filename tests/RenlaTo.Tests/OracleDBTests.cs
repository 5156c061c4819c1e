/*
 * Exercises OracleDB on a temp-file data source. It covers building the connection string, both
 * ConnectTest overloads, commit and rollback, and reading back through a second connection. It
 * also checks the static type map and the parameter filter.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// OracleDB over the System.Data.OracleClient stand-in
    /// </summary>
    public class OracleDBTests
    {
        /// <summary>
        /// Connect, SQL, DataAdapter, transactions, type mapping, parameter filter
        /// </summary>
        [Fact]
        public void ConnectAndQuery()
        {
            string file = Path.GetTempFileName();
            // The whole string is compared, so the fixed options must come first, followed by data
            // source, user and password in that order.
            Assert.Equal("Persist Security Info=True;Unicode=True;Data Source=" + file + ";User ID=scott;Password=tiger", OracleDB.CreateConnectionString(file, "scott", "tiger"));
            Assert.True(OracleDB.ConnectTest(file, "scott", "tiger"));
            Assert.False(OracleDB.ConnectTest(OracleDB.CreateConnectionString(Path.Combine(file, "no", "db"), "scott", "tiger")));

            using (OracleDB db = new OracleDB(file, "scott", "tiger"))
            {
                db.RunSql("create table emp (id integer, name varchar2(20))");
                Assert.Equal(1, db.RunSql("insert into emp values (1, 'a')"));
                db.BeginTransaction();
                db.RunSql("insert into emp values (2, 'b')");
                db.Commit();
                db.BeginTransaction();
                db.RunSql("insert into emp values (3, 'c')");
                db.RollBack();
                // Rows 1, 2 and 4 persist: 2 is committed, 3 is rolled back and 4 runs without a
                // transaction. That gives 3 rows below, with 'b' second when ordered by id.
                db.RunSql("insert into emp values (4, 'd')");
            }

            using (OracleDB db = new OracleDB(OracleDB.CreateConnectionString(file, "scott", "tiger")))
            {
                Assert.Equal(3, db.RunSqlGetDataTable("select * from emp").Rows.Count);
                DataSet set = new DataSet();
                db.CreateDa("select name from emp order by id").Fill(set);
                Assert.Equal("b", set.Tables[0].Rows[1]["name"]);
            }

            Dictionary<string, OracleType> mapping = OracleDB.GetOracleTypeMapping();
            Assert.Equal(OracleType.VarChar, mapping["VARCHAR2"]);
            // The map holds exactly four entries, VARCHAR2 among them.
            Assert.Equal(4, mapping.Count);
            // Quotes, '=', ';', '-' and '!' are stripped. So "a' or '1'='1;--!" becomes "a or
            // 1=1;--!", then "a or 11;--!", and finally "a or 11".
            Assert.Equal("a or 11", OracleDB.CheckParamValue("a' or '1'='1;--!"));
        }
    }
}
