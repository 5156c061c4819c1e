/*
 * Wraps one open database connection and one reusable command so that SQL can run the same way
 * against different providers. A subclass constructor opens conn and binds cmd to it, and the
 * query, procedure and transaction methods then all run through that single command. Each call
 * overwrites CommandText, adds any parameters, executes, and clears the parameters in finally so
 * the next call starts empty. Transactions are attached to cmd, so statements issued between
 * BeginTransaction and Commit or RollBack run inside them. The execution methods cancel the
 * command on error and rethrow, and Dispose rolls back a transaction still attached to the command
 * before closing the command and connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace RenlaTo
{
    /// <summary>
    /// 数据库操作抽象基类
    /// </summary>
    public abstract class BaseDB : IDisposable
    {
        # region 变量
        /// <summary>
        /// 数据库连接对象
        /// </summary>
        protected DbConnection conn;
        /// <summary>
        /// 数据库命令对象
        /// </summary>
        protected DbCommand cmd;
        # endregion

        /// <summary>
        /// 获取连接状态
        /// </summary>
        public ConnectionState ConnectionState
        {
            // Reads the state of the shared connection; subclass constructors open it, so a live
            // instance reports Open until Dispose closes it or the connection breaks.
            get { return conn.State; }
        }

        # region 释放资源
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // A transaction still attached to the command is rolled back before the command is
            // released, so uncommitted work is not kept when the object is disposed.
            if (cmd.Transaction != null)
            {
                cmd.Transaction.Rollback();
            }
            if (cmd != null)
            {
                // Cancel is requested before Dispose so any execution still running on the shared
                // command is stopped first.
                cmd.Cancel();
                cmd.Dispose();
            }
            if (conn != null)
            {
                // After Close and Dispose the instance cannot run further commands, since every
                // method goes through this connection.
                conn.Close();
                conn.Dispose();
            }
            GC.Collect();
        }
        # endregion

        #region 返回DataAdapter
        /// <summary>
        /// 返回DataAdapter
        /// </summary>
        public abstract DbDataAdapter CreateDa(string strsql);
        #endregion

        # region 执行sql语句，返回受影响的行数
        /// <summary>
        /// 执行sql语句，返回受影响的行数
        /// </summary>
        /// <param name="strsql">SQL语句(insert、delete、update)</param>
        /// <returns>受影响的行数</returns>
        public int RunSql(string strsql)
        {
            // Stays 0 only if execution fails, but the catch rethrows, so a value that is returned
            // always comes from ExecuteNonQuery.
            int rows = 0;
            try
            {
                // Reuses the shared command; CommandType is Text here because RunProcedure
                // restores it in its finally block.
                cmd.CommandText = strsql;
                // For INSERT, UPDATE and DELETE this is the number of affected rows; for other
                // statements ADO.NET providers return -1.
                rows = cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Asks the provider to stop the shared command before the exception propagates to
                // the caller.
                cmd.Cancel();
                throw e;
            }
            return rows;
        }
        /// <summary>
        /// 执行sql语句，返回受影响的行数
        /// </summary>
        /// <param name="strsql">SQL语句(insert、delete、update)</param>
        /// <param name="ps">参数数组</param>
        /// <returns>受影响的行数</returns>
        public int RunSql(string strsql, params DbParameter[] ps)
        {
            int rows = 0;
            try
            {
                cmd.CommandText = strsql;
                // Parameters are added one by one to the shared collection; a call with no extra
                // arguments passes an empty array and adds none.
                for (int i = 0; i < ps.Length; i++)
                {
                    cmd.Parameters.Add(ps[i]);
                }
                rows = cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            finally
            {
                // Clearing on success and failure alike keeps these parameters from leaking into
                // the next statement run on the shared command.
                cmd.Parameters.Clear();
            }
            return rows;
        }

        # endregion

        # region 执行指定sql语句，返回DataTable
        /// <summary>
        /// 执行指定SQL语句，返回DataTable
        /// </summary>
        /// <param name="strsql">SQL语句(select)</param>
        /// <returns>DataTable</returns>
        public DataTable RunSqlGetDataTable(string strsql)
        {
            // Load takes its columns from the reader's schema, so an empty result still yields a
            // table with columns and no rows.
            DataTable tb = new DataTable();
            try
            {
                cmd.CommandText = strsql;
                // The reader is disposed as soon as Load has consumed it, so the shared connection
                // is free for the next command.
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    tb.Load(reader);
                }
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            return tb;
        }
        /// <summary>
        /// 执行指定SQL语句，返回DataTable
        /// </summary>
        /// <param name="strsql">SQL语句(select)</param>
        /// <param name="ps">参数数组</param>
        /// <returns>DataTable</returns>
        public DataTable RunSqlGetDataTable(string strsql, params DbParameter[] ps)
        {
            DataTable tb = new DataTable();
            try
            {
                cmd.CommandText = strsql;
                for (int i = 0; i < ps.Length; i++)
                {
                    cmd.Parameters.Add(ps[i]);
                }
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    tb.Load(reader);
                }
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            finally
            {
                // Runs after the reader is closed, so all rows are already in the table before the
                // parameters are removed.
                cmd.Parameters.Clear();
            }
            return tb;
        }

        # endregion

        # region 执行sql语句 返回DbDataReader

        /// <summary>
        /// 执行sql语句 返回DbDataReader
        /// 使用完毕后调用DbDataReader.Close()方法关闭读取器
        /// (注：Close:要尽可能早地Close释放资源)
        /// </summary>
        /// <param name="strsql">SQL语句(select)</param>
        /// <returns>DbDataReader</returns>
        public DbDataReader RunSqlGetDataReader(string strsql)
        {
            DbDataReader rs = null;
            try
            {
                cmd.CommandText = strsql;
                // The reader is returned open and is not disposed here; the caller owns it, and it
                // keeps using the shared connection until closed.
                rs = cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            return rs;
        }

        /// <summary>
        /// 执行sql语句 返回DbDataReader
        /// 使用完毕后调用DbDataReader.Close()方法关闭读取器
        /// (注：Close:要尽可能早地Close释放资源)
        /// </summary>
        /// <param name="strsql">SQL语句(select)</param>
        /// <param name="ops">参数数组</param>
        /// <returns>DbDataReader</returns>
        public DbDataReader RunSqlGetDataReader(string strsql, params DbParameter[] ops)
        {
            DbDataReader rs = null;
            try
            {
                cmd.CommandText = strsql;
                for (int i = 0; i < ops.Length; i++)
                {
                    cmd.Parameters.Add(ops[i]);
                }
                rs = cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            finally
            {
                // Parameters are cleared once ExecuteReader returns, while the returned reader may
                // still be open.
                cmd.Parameters.Clear();
            }
            return rs;
        }
        # endregion

        #region 事务操作
        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTransaction()
        {
            try
            {
                // The transaction is stored on the shared command, so every later statement run
                // through cmd is enlisted until Commit or RollBack.
                cmd.Transaction = conn.BeginTransaction();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollBack()
        {
            try
            {
                // The guard makes RollBack before BeginTransaction raise ApplicationException
                // instead of failing on a null reference.
                if (cmd.Transaction == null) throw new ApplicationException("未开始事务(didn't begin transaction)");
                cmd.Transaction.Rollback();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void Commit()
        {
            try
            {
                if (cmd.Transaction == null) throw new ApplicationException("未开始事务(didn't begin transaction)");
                // Commits the work done through cmd since BeginTransaction; the same guard applies
                // when none was begun.
                cmd.Transaction.Commit();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region 其他
        /// <summary>
        /// 调用数据库存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名</param>
        /// <param name="ps">参数数组</param>
        public void RunProcedure(string procedureName, params DbParameter[] ps)
        {
            try
            {
                // StoredProcedure makes the provider treat CommandText as a procedure name rather
                // than SQL text.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = procedureName;
                // Output parameter values are written back into the caller's parameter objects by
                // execution, before the collection is cleared in finally.
                cmd.Parameters.AddRange(ps);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                cmd.Cancel();
                throw e;
            }
            finally
            {
                // Restoring Text is required because the other methods reuse this command and
                // expect their CommandText to be run as SQL.
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Clear();
            }
        }
        #endregion
    }
}
