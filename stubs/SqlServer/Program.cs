// Stand-in SQL Server for the real System.Data.SqlClient: speaks TDS on 127.0.0.1 and runs each
// statement on a SQLite database file (Microsoft.Data.Sqlite) in a folder. Not a SQL Server.
using System;
using System.Threading;

namespace SqlServer
{
    /// <summary>
    /// Starts the stand-in: SqlServer PORT FOLDER
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            TdsServer server = new TdsServer(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("Stand-in SQL Server on 127.0.0.1," + server.Port + ", databases in " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
