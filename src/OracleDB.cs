/*
 * Binds BaseDB to the System.Data.OracleClient provider and adds static helpers for Oracle use.
 * One static method hands out a fresh name-to-OracleType map, another strips a fixed set of
 * characters from parameter text, and CreateConnectionString assembles a connection string from
 * database name, user and password, which the three-argument ConnectTest forwards to the
 * one-argument test. Both constructors open an OracleConnection immediately and attach an
 * OracleCommand; the three-argument one builds the same string format inline.
 */
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Data;
using System.Data.Common;

namespace RenlaTo
{
    /// <summary>
    /// Oracle数据库操作类
    /// </summary>
    public class OracleDB : BaseDB
    {
        /// <summary>
        /// 返回Oracle数据类型对像(提供用于开发者取Oracle数据库数据类型的方法)
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, OracleType> GetOracleTypeMapping()
        {
            // A new dictionary is built on every call, so callers may modify it freely; the
            // default comparer is case-sensitive, so lookups must use the exact upper-case names.
            Dictionary<string, OracleType> colMapOracleType = new Dictionary<string, OracleType>();
            colMapOracleType.Add("DATE", OracleType.DateTime);
            colMapOracleType.Add("VARCHAR2", OracleType.VarChar);
            colMapOracleType.Add("NUMBER", OracleType.Number);
            colMapOracleType.Add("BLOB", OracleType.Blob);

            return colMapOracleType;
        }

        /// <summary>
        /// (简单的防SQL注入措施)
        /// 过滤请求参数值中的基本不安全字符
        /// (当使用参数化语句执行SQL请求时，此方法可省略）
        /// </summary>
        /// <param name="paramValue">参数值</param>
        /// <returns>过滤后的参数值</returns>
        public static string CheckParamValue(string paramValue)
        {
            // Empty or whitespace-only input is returned untouched, including its whitespace; a
            // null argument throws on Trim.
            if (paramValue.Trim() == "") return paramValue;

            // Removals run in order, so each step sees the previous result: a'b--c becomes abc,
            // while -;- becomes -- only at the semicolon step and is kept because the -- step has
            // already run.
            paramValue = paramValue.Replace("'", "");
            paramValue = paramValue.Replace("=", "");
            paramValue = paramValue.Replace("--", "");
            paramValue = paramValue.Replace(";", "");
            paramValue = paramValue.Replace("!", "");
            return paramValue;
        }

        /// <summary>
        /// 测试是否能连通数据库
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static bool ConnectTest(string connectionString)
        {
            OracleConnection conn = null;
            bool flag = false;
            try
            {
                // Failures from constructing or opening, such as an unreachable data source, end
                // in catch and produce false.
                conn = new OracleConnection(connectionString);
                conn.Open();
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
                    conn.Close();
                    conn.Dispose();
                }
            }
            return flag;
        }

        /// <summary>
        /// 测试是否能连通数据库
        /// </summary>
        /// <param name="dbName">数据库名</param>
        /// <param name="userName">用户名</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        public static bool ConnectTest(string dbName, string userName, string pwd)
        {
            // Delegating lets both overloads share one open-and-cleanup path and one string
            // format.
            return ConnectTest(CreateConnectionString(dbName, userName, pwd));
        }

        /// <summary>
        /// 生成连接字符串
        /// </summary>
        /// <param name="dbName">数据库名</param>
        /// <param name="userName">用户名</param>
        /// <param name="pwd">密码</param>
        /// <returns>返回连接字符串</returns>
        public static string CreateConnectionString(string dbName, string userName, string pwd)
        {
            // Example: dbName db1, userName u and pwd p give Persist Security
            // Info=True;Unicode=True;Data Source=db1;User ID=u;Password=p.
            string connectionString = "Persist Security Info=True;Unicode=True;Data Source=" + dbName + ";User ID=" + userName + ";Password=" + pwd;
            return connectionString;
        }

        /// <summary>
        /// 建立OracleDB实例
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        public OracleDB(string connectionString)
        {
            try
            {
                conn = new OracleConnection(connectionString);
                conn.Open();
                cmd = new OracleCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 建立OracleDB实例
        /// </summary>
        /// <param name="dbName">数据库名</param>
        /// <param name="userName">用户名</param>
        /// <param name="pwd">密码</param>
        public OracleDB(string dbName, string userName, string pwd)
        {
            // Same format as CreateConnectionString but written out again, so a change to one must
            // be mirrored in the other to keep ConnectTest and this constructor connecting the
            // same way.
            string connectionString = "Persist Security Info=True;Unicode=True;Data Source=" + dbName + ";User ID=" + userName + ";Password=" + pwd;
            try
            {
                conn = new OracleConnection(connectionString);
                conn.Open();
                cmd = new OracleCommand();
                cmd.Connection = conn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 返回DataAdapter
        /// </summary>
        public override DbDataAdapter CreateDa(string strsql)
        {
            OracleDataAdapter da = null;
            try
            {
                // The cast holds because both constructors store an OracleConnection; any
                // exception here leaves da null.
                da = new OracleDataAdapter(strsql, (OracleConnection)conn);
            }
            catch
            {
            }
            return da;
        }
    }
}
