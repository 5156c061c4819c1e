/*
 * Binds the shared base-class connection and command to the ODBC provider: the constructor opens
 * an OdbcConnection and attaches an OdbcCommand, after which the query and transaction methods of
 * BaseDB run over ODBC. A static probe opens and closes a throwaway connection to report
 * reachability, and CreateDa builds an adapter on the instance's open connection.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Data.Common;

namespace RenlaTo
{
    /// <summary>
    /// ODBC数据库访问类
    /// </summary>
    public class OdbcDB:BaseDB
    {
        #region 测试是否能连通数据库
        /// <summary>
        /// 测试是否能连通数据库
        /// </summary>
        /// <param name="connectionString">string 数据连接字符串</param>
        /// <returns>bool(true 可连通，false 不可连通)</returns>
        public static bool ConnectTest(string connectionString)
        {
            OdbcConnection conn = null;
            bool flag = false;
            try
            {
                conn = new OdbcConnection(connectionString);
                conn.Open();
                // Any failure while constructing or opening lands in catch, so a bad connection
                // string returns false rather than throwing.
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
                    // The probe connection is closed and disposed on both outcomes, so the test
                    // leaves nothing open.
                    conn.Close();
                    conn.Dispose();
                }
            }

            return flag;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 建立OdbcDB实例
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public OdbcDB(string connectionString)
        {
            try
            {
                // The connection is opened during construction, so a failed open throws from the
                // constructor and no instance is returned.
                conn = new OdbcConnection(connectionString);
                conn.Open();
                cmd = new OdbcCommand();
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
            OdbcDataAdapter da = null;
            try
            {
                // Any exception from the adapter constructor is swallowed and null is returned, so
                // callers must check for null.
                da = new OdbcDataAdapter(strsql, (OdbcConnection)conn);
            }
            catch
            {
            }
            return da;
        }
    }
}
