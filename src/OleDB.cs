/*
 * Binds BaseDB's shared connection and command to the OLE DB provider. Either constructor opens an
 * OleDbConnection at once and attaches an OleDbCommand to it; the two-argument form first
 * assembles a file-based connection string from a provider name and a path. ConnectTest opens and
 * closes a separate connection only to report whether opening succeeds, and CreateDa returns an
 * adapter over the instance's connection.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Data.Common;

namespace RenlaTo
{
    /// <summary>
    /// OLE DB数据库访问类
    /// </summary>
    public class OleDB:BaseDB
    {
        #region 测试是否能连通数据库
        /// <summary>
        /// 测试是否能连通数据库
        /// </summary>
        /// <param name="connectionString">string 数据连接字符串</param>
        /// <returns>bool(true 可连通，false 不可连通)</returns>
        public static bool ConnectTest(string connectionString)
        {
            OleDbConnection conn = null;
            bool flag = false;
            try
            {
                conn = new OleDbConnection(connectionString);
                conn.Open();
                // A completed Open leaves State at Open; any exception from constructing or
                // opening falls to the catch and gives false.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    flag = true;
                }
            }
            catch
            {
                flag = false;
            }
            finally
            {
                if (conn != null)
                {
                    // Runs whenever the connection object was constructed, so even a failed open
                    // is followed by Close and Dispose.
                    conn.Close();
                    conn.Dispose();
                }
            }
            return flag;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 建立OleDB实例
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public OleDB(string connectionString)
        {
            try
            {
                conn = new OleDbConnection(connectionString);
                // Opening here means a constructed OleDB is ready to run commands immediately;
                // failures surface from the constructor.
                conn.Open();
                cmd = new OleDbCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 建立OLE DB实例
        /// </summary>
        /// <param name="provider">
        /// 引擎类型：
        /// "Microsoft.Jet.OLEDB.4.0"为mdb、xls文件的引擎类型
        /// "Microsoft.ACE.OLEDB.12.0"为accessdb文件的引擎类型
        /// </param>
        /// <param name="filePath">文件所在路径</param>
        public OleDB(string provider, string filePath)
        {
            // Values are joined without quoting; for example provider Microsoft.Jet.OLEDB.4.0 and
            // path a.mdb give Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb;Persist Security
            // Info=False.
            string connectionString = "Provider=" + provider + ";Data Source=" + filePath + ";Persist Security Info=False";
            try
            {
                conn = new OleDbConnection(connectionString);
                conn.Open();
                cmd = new OleDbCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// 返回DataAdapter
        /// </summary>
        public override DbDataAdapter CreateDa(string strsql)
        {
            OleDbDataAdapter da = null;
            try
            {
                // The cast holds because both constructors store an OleDbConnection; a
                // construction failure yields null rather than an exception.
                da = new OleDbDataAdapter(strsql, (OleDbConnection)conn);
            }
            catch
            {
            }
            return da;
        }
    }
}
