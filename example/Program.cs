using System;
using System.Data;
using RenlaTo;

namespace Example
{
    /// <summary>
    /// Prints the HTML table of a SELECT run through ODBC: Example CONNECTION_STRING SELECT
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            if (!OdbcDB.ConnectTest(args[0]))
            {
                Console.WriteLine("无法连接数据库(cannot connect)");
                return;
            }
            using (OdbcDB db = new OdbcDB(args[0]))
            {
                DataTable table = db.RunSqlGetDataTable(args[1]);
                Console.WriteLine(HTMLTable.CreateHTMLTable(table, null));
            }
        }
    }
}
