/*
 * Binds BaseDB's shared connection and command to SQL Server through SqlClient. Both constructors
 * open a SqlConnection immediately and attach a SqlCommand, the four-argument form first composing
 * a login-based connection string from its parts. ConnectTest probes a connection string with a
 * throwaway connection, and CreateDa builds a SqlDataAdapter over the instance's open connection.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

namespace RenlaTo
{
    /// <summary>
    /// SQL Server数据库访问类
    /// </summary>
    public class SqlDB : BaseDB
    {
        #region 测试是否能连通数据库
        /// <summary>
        /// 测试是否能连通数据库
        /// </summary>
        /// <param name="connectionString">string 数据连接字符串</param>
        /// <returns>bool(true 可连通，false 不可连通)</returns>
        public static bool ConnectTest(string connectionString)
        {
            SqlConnection conn = null;
            bool flag = false;
            try
            {
                conn = new SqlConnection(connectionString);
                conn.Open();
                // True is returned only when Open completed; errors from a malformed string or an
                // unreachable server are caught and give false.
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
                    // Cleanup runs on both outcomes, so the probe leaves no open connection
                    // behind.
                    conn.Close();
                    conn.Dispose();
                }
            }
            return flag;
        }

        #endregion

        # region 构造函数
        /// <summary>
        /// 建立SqlDB实例
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public SqlDB(string connectionString)
        {
            try
            {
                conn = new SqlConnection(connectionString);
                conn.Open();
                cmd = new SqlCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 建立SqlDB实例
        /// </summary>
        /// <param name="server">主机名</param>
        /// <param name="dbName">数据库名</param>
        /// <param name="userName">用户名</param>
        /// <param name="pwd">密码</param>
        public SqlDB(string server, string dbName, string userName, string pwd)
        {
            // Example: server s, dbName d, userName u and pwd p give
            // server=s;uid=u;pwd=p;database=d, using a SQL Server login rather than integrated
            // security.
            string connectionString = "server=" + server + ";uid=" + userName + ";pwd=" + pwd + ";database=" + dbName;
            try
            {
                conn = new SqlConnection(connectionString);
                // Opening during construction means connection errors surface here and no
                // half-built instance is returned.
                conn.Open();
                cmd = new SqlCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        # endregion

        /// <summary>
        /// 返回DataAdapter
        /// </summary>
        public override DbDataAdapter CreateDa(string strsql)
        {
            SqlDataAdapter da = null;
            try
            {
                // Exceptions are swallowed, so a null return marks a failed adapter construction.
                da = new SqlDataAdapter(strsql, (SqlConnection)conn);
            }
            catch
            {
            }
            return da;
        }
    }
}
