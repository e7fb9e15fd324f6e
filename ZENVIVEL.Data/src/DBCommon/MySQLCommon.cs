/*
 * Runs SQL against MySQL over one MySqlConnection kept in a field, with a command timeout taken
 * from the TimeOut field. SetMySQLConenction must run before any query. Each public query method
 * holds SQLLock, so calls on one instance run one at a time over the shared connection. Each opens
 * the connection through SetMySQLCommand and runs the command; GetDataSet and ExecuteSql close it
 * again on both success and failure.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace ZENVIVEL.Data.DBCommon
{
    public class MySQLCommon
    {
        /// <summary>
        /// 超时时间
        /// </summary>
        public int TimeOut = 30;

        private MySqlConnection mysqlConnection;

        /// <summary>
        /// Held by GetDataSet, ExecuteSql and ExecuteScalar, so two threads never use the shared
        /// connection at once through this instance.
        /// </summary>
        private Object SQLLock = new Object();

        public void SetTimeOut(int TimeOut)
        {
            this.TimeOut = TimeOut;
        }

        public MySqlConnection Connection
        {
            get { return mysqlConnection; }
        }

        /// <summary>
        /// 设置MySQL Connection
        /// </summary>
        /// <param name="connectionString"></param>
        public void SetMySQLConenction(string connectionString)
        {
            try
            {
                this.mysqlConnection = new MySqlConnection(connectionString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OpenMySQLConnection()
        {
            try
            {
                if (mysqlConnection == null)
                {
                    throw new Exception("MySQLConnection值为NULL!");
                }
                if (mysqlConnection.State != ConnectionState.Open)
                {
                    mysqlConnection.Open();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CloseMySQLConnection()
        {
            try
            {
                if (mysqlConnection == null)
                {
                    throw new Exception("MySQLConnection值为NULL!");
                }


                // When the connection is not already Closed it is closed and also disposed, with a
                // console line before and after; a null connection throws instead.
                if (mysqlConnection.State != ConnectionState.Closed)
                {
                    Console.WriteLine("mysql close start");
                    mysqlConnection.Close();
                    mysqlConnection.Dispose();
                    Console.WriteLine("mysql close end");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetMySQLCommand(MySqlCommand mysqlCommand, string sqlString)
        {
            try
            {
                OpenMySQLConnection();
                mysqlCommand.Connection = mysqlConnection;
                mysqlCommand.CommandText = sqlString;
                // Read on each call, so a SetTimeOut change applies to the next command built.
                mysqlCommand.CommandTimeout = this.TimeOut;
            }
            catch (Exception ex)
            {
                // On any failure while opening or binding, the connection is closed before the
                // error is rethrown; if the connection was never set, the close throws the same
                // null message itself.
                CloseMySQLConnection();
                throw ex;
            }
        }

        public DataSet GetDataSet(string sql)
        {
            lock (SQLLock)
            {
                try
                {
                    DataSet ds = new DataSet();
                    using (MySqlCommand command = new MySqlCommand())
                    {
                        SetMySQLCommand(command, sql);
                        using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
                        {
                            // Results land in a table named "DataSet" inside the returned DataSet.
                            adapter.Fill(ds, "DataSet");
                        }

                    }
                    CloseMySQLConnection();
                    return ds;
                }
                catch (Exception ex)
                {
                    CloseMySQLConnection();
                    throw ex;
                }
            }
        }

        public int ExecuteSql(string sql, params MySqlParameter[] parameters)
        {
            lock (SQLLock)
            {
                try
                {
                    
                     int effertRow = 0;
                    using (MySqlCommand command = new MySqlCommand())
                    {
                        OpenMySQLConnection();
                        // This opens again, which does nothing because the state check sees the
                        // connection already Open from the line above.
                        SetMySQLCommand(command, sql);
                        command.Parameters.AddRange(parameters);
                        effertRow = command.ExecuteNonQuery();
                        // Closed inside the using block, after ExecuteNonQuery has returned the
                        // affected-row count.
                        CloseMySQLConnection();
                    }
                    
                    return effertRow;
                }
                catch (Exception ex)
                {
                    CloseMySQLConnection();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row of the result, as ExecuteScalar reports it,
        /// under the same lock as the other queries.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            lock (SQLLock)
            {
                try
                {
                    object obj;
                    using (MySqlCommand command = new MySqlCommand())
                    {
                        OpenMySQLConnection();
                        SetMySQLCommand(command, sql);
                        obj= command.ExecuteScalar();
                    }
                    return obj;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
