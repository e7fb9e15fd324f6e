/*
 * Wraps one SQLite connection built from a connection string and runs SQL text through it, opening
 * the connection for each call and closing it afterwards. Both SQL methods and the command setup
 * take RealTimeState.SqliteLock. C# locks are re-entrant, so the nested locks on one thread do not
 * deadlock, and calls from other threads wait their turn. Errors are logged, not thrown: a failed
 * query yields an empty DataTable and a failed statement yields 0.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace SmartPhoneBoxApp.Common
{
    public class MSQLiteCommon
    {
        /// <summary>
        /// This stays null if the SQLiteConnection constructor throws. In that case the later open
        /// and close steps only log an exception.
        /// </summary>
        SQLiteConnection sqliteConnection = null;

        /// <summary>
        /// The private parameterless constructor leaves only the connection-string constructor
        /// usable from outside, so every instance tries to create a connection.
        /// </summary>
        private MSQLiteCommon()
        {
        }

        public MSQLiteCommon(string connectionString)
        {
            SetConnection(connectionString);
        }

        /// <summary>
        /// Returns the shared connection. Code that uses it directly bypasses SqliteLock and the
        /// open and close handling.
        /// </summary>
        public SQLiteConnection Connection
        {
            get { return sqliteConnection; }
        }

        /// <summary>
        /// 设置Sqlite连接
        /// </summary>
        /// <param name="connectionString"></param>
        private void SetConnection(string connectionString)
        {
            try
            {
                // Only the object creation happens under the lock; the connection is not opened
                // here.
                lock (RealTimeState.SqliteLock)
                {
                    sqliteConnection = new SQLiteConnection(connectionString);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        /// <summary>
        /// 使用的时候,需要打开链接
        /// </summary>
        private void OpenSQLiteConnection()
        {
            try
            {
                if (Connection == null)
                {
                    // This exception is caught below and only logged. Callers of
                    // OpenSQLiteConnection never see it and carry on with an unopened or null
                    // connection.
                    throw new Exception("SQLiteConnection为空!");
                }

                // The state check lets a second open in the same call reuse an open connection.
                // Opening a connection that is already open would throw.
                if (Connection.State != ConnectionState.Open)
                {
                    Connection.Open();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 使用完成,关闭连接
        /// </summary>
        private void CloseSQLiteConnection()
        {
            try
            {
                if (Connection == null)
                {
                    throw new Exception("SQLiteConnection为空!");
                }

                // Close is called in any state other than Closed, not only when the connection is
                // Open.
                if (Connection.State != ConnectionState.Closed)
                {
                    Connection.Close();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }

        }

        /// <summary>
        /// 设置SQLite执行命令
        /// </summary>
        /// <param name="sqliteCommand">应用SQLite的SQLiteCommand对象，为空则初始化新对象</param>
        /// <param name="sqlString">SQLite执行的SQL语句</param>
        private void SetSQLiteCommand(SQLiteCommand sqliteCommand, string sqlString)
        {
            try
            {
                // SqliteLock is taken again although both callers already hold it; because the
                // lock is re-entrant, the same thread passes straight through.
                lock (RealTimeState.SqliteLock)
                {
                    OpenSQLiteConnection();
                    // Every command from this instance is bound to the same connection object.
                    sqliteCommand.Connection = Connection;
                    sqliteCommand.CommandText = sqlString;
                }
            }
            catch (Exception ex)
            {
                // On failure the connection is closed and the exception logged. The caller then
                // goes on to run the command with whatever was assigned to it.
                CloseSQLiteConnection();
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 执行SQL语句查询返回DataTable
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable GetDataTableBySql(string sql)
        {
            DataTable dt = new DataTable();

            try
            {
                lock (RealTimeState.SqliteLock)
                {
                    // The adapter fills a DataSet with a table named DataSet, and its first table
                    // is returned. A statement with no result set leaves no tables, so Tables[0]
                    // throws and the catch returns an empty DataTable.
                    DataSet objDataSet = new DataSet();
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        SetSQLiteCommand(cmd, sql);
                        using (SQLiteDataAdapter command = new SQLiteDataAdapter(cmd))
                        {
                            command.Fill(objDataSet, "DataSet");
                        }
                    }
                    // The connection is closed before the lock is released, so another thread
                    // never finds it left open by this call.
                    CloseSQLiteConnection();
                    dt = objDataSet.Tables[0];
                }
                return dt;
            }
            catch (Exception ex)
            {
                CloseSQLiteConnection();
                // The failing SQL text is written to the log along with the exception.
                CommonExcute.WriteException(ex, new LogMsg() { msg = string.Format(" sql=[{0}]", sql), });
                return new DataTable();
            }
        }

        /// <summary>
        /// 执行SQLite,不返回结果集
        /// </summary>
        /// <param name="sql"></param>
        public int ExecuteSql(string sql)
        {
            var count = 0;
            try
            {
                lock (RealTimeState.SqliteLock)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        SetSQLiteCommand(cmd, sql);
                        // ExecuteNonQuery returns the affected row count; for example, an UPDATE
                        // that changes three rows gives 3. A failure returns 0, the same as a
                        // statement that changed nothing.
                        count = cmd.ExecuteNonQuery();
                        CloseSQLiteConnection();
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                CloseSQLiteConnection();
                CommonExcute.WriteException(ex, new LogMsg() { msg = string.Format(" sql=[{0}]", sql), });
                return 0;
            }
        }
    }
}
