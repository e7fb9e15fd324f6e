/*
 * Runs SQL against one shared SQLite connection that is created once and then opened and closed
 * around each query or command. GetDataTableBySql and ExecuteSql each take
 * RealTimeState.SqliteLock, prepare the command through SetSQLiteCommand (which opens the
 * connection), bind the given @-named parameters, run, and close the connection again. Errors are
 * logged through CommonExcute.WriteException instead of being thrown, so callers get an empty
 * DataTable or 0. SetConnection must run first; until then both methods log and return those empty
 * results.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace SmartPhoneBoxApp.Common
{
    public class SQLiteCommon
    {
        /// <summary>
        /// Stays null until SetConnection builds a connection, and is set back to null if that
        /// fails.
        /// </summary>
        private static SQLiteConnection sqliteConnection = null;
        public static SQLiteConnection Connection
        {
            get => sqliteConnection;
        }

        /// <summary>
        /// 设置数据库连接
        /// </summary>
        /// <param name="connectionString"></param>
        public static void SetConnection(string connectionString)
        {
            try
            {
                lock (RealTimeState.SqliteLock)
                {
                    // Only builds the connection object; OpenSQLiteConnection opens it later, once
                    // per call.
                    sqliteConnection = new SQLiteConnection(connectionString);
                }
            }
            catch (Exception ex)
            {
                // Resetting to null makes later queries stop at their null check instead of using
                // a half-built connection.
                sqliteConnection = null;
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 打开数据库
        /// </summary>
        private static void OpenSQLiteConnection()
        {
            try
            {
                if (Connection == null)
                {
                    // Thrown only to reach the catch below, which logs it, so callers never
                    // receive this exception.
                    throw new Exception("SQLiteConnection为空!");
                }

                // Opening only when not already open means repeated calls before a close do no
                // extra work.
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
        /// 关闭数据库
        /// </summary>
        private static void CloseSQLiteConnection()
        {
            try
            {
                if (Connection == null)
                {
                    throw new Exception("SQLiteConnection为空!");
                }

                // Skips Close when the connection is already closed, so closing twice does
                // nothing.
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
        /// 设置对象
        /// </summary>
        /// <param name="sqliteCommand"></param>
        /// <param name="sqlString"></param>
        private static void SetSQLiteCommand(SQLiteCommand sqliteCommand, string sqlString)
        {
            try
            {
                // The public callers already hold this lock, and C# locks are re-entrant, so the
                // same thread enters again without blocking.
                lock (RealTimeState.SqliteLock)
                {
                    OpenSQLiteConnection();
                    sqliteCommand.Connection = SQLiteCommon.Connection;
                    sqliteCommand.CommandText = sqlString;
                }
            }
            catch (Exception ex)
            {
                // Closing on failure makes the next call start by reopening the connection.
                CloseSQLiteConnection();
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 获取结果集
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters">值参数（@名称）</param>
        /// <returns></returns>
        public static DataTable GetDataTableBySql(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                if (SQLiteCommon.Connection == null) throw new Exception("sqliteconnection = null");
                lock (RealTimeState.SqliteLock)
                {
                    DataSet ds = new DataSet();
                    using (SQLiteCommand sqliteCommand = new SQLiteCommand())
                    {
                        SetSQLiteCommand(sqliteCommand, sql);
                        // Parameters are bound to their @names in the SQL, for example "@p" in
                        // "SELECT * FROM hmdmanage WHERE PhoneNumber=@p". When no parameters are
                        // passed, the array is empty and nothing is added.
                        sqliteCommand.Parameters.AddRange(parameters);
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(sqliteCommand))
                        {
                            // Fill puts the first result set into a table in ds, which Tables[0]
                            // returns below.
                            da.Fill(ds, "DataSet");
                        }
                    }
                    // The connection is closed before returning, so every query reopens it.
                    CloseSQLiteConnection();
                    return ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, new LogMsg() { msg = $" sql=[{sql}]" });
                // On any failure the caller gets an empty table, which looks like a query that
                // matched no rows.
                return new DataTable();
            }
        }
        /// <summary>
        /// 执行sql
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters">值参数（@名称）</param>
        /// <returns></returns>
        public static int ExecuteSql(string sql, params SQLiteParameter[] parameters)
        {
            int result = 0;
            try
            {
                if (SQLiteCommon.Connection == null) throw new Exception("sqliteconnection = null");
                lock (RealTimeState.SqliteLock)
                {
                    using (SQLiteCommand sqliteCommand = new SQLiteCommand())
                    {
                        SetSQLiteCommand(sqliteCommand, sql);
                        sqliteCommand.Parameters.AddRange(parameters);
                        // ExecuteNonQuery returns the number of affected rows; a DELETE that
                        // matches 3 rows returns 3.
                        result = sqliteCommand.ExecuteNonQuery();
                        CloseSQLiteConnection();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex, new LogMsg() { msg = $" sql=[{sql}]" });
                // A failure returns 0, the same value as a statement that changed no rows.
                return 0;
            }
        }

    }
}
