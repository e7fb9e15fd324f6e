/*
 * Wraps one SqlConnection held in a field and runs text SQL against SQL Server through it.
 * SetMsSqlConnection must be called first. Each query method then goes through SetMsSQLCommand,
 * which opens the shared connection, binds the command to it and sets the text. The method runs
 * the command and closes the connection again, so it stays open only for the length of one call.
 * Caught errors are rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZENVIVEL.Data.DBCommon
{
    public class MsSQLCommon
    {
        /// <summary>
        /// Null until SetMsSqlConnection runs; the open and close helpers throw if it is still
        /// null.
        /// </summary>
        private SqlConnection sqlConnection;

        public SqlConnection Connection
        {
            get { return sqlConnection; }
        }

        /// <summary>
        /// 设置MsSQL Connection
        /// </summary>
        /// <param name="connectionString"></param>
        public void SetMsSqlConnection(string connectionString)
        {
            try
            {
                this.sqlConnection = new SqlConnection(connectionString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OpenMsSQLConnection()
        {
            try
            {
                if (sqlConnection == null)
                {
                    throw new Exception("MsSQLConnection值为NULL!");
                }
                // Open is called for any state other than Open, so calling this on an already open
                // connection does nothing.
                if (sqlConnection.State != ConnectionState.Open)
                {
                    sqlConnection.Open();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CloseMsSQLConnection()
        {
            try
            {
                if (sqlConnection == null)
                {
                    throw new Exception("sqlConnection值为NULL!");
                }


                if (sqlConnection.State != ConnectionState.Closed)
                {
                    sqlConnection.Close();
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetMsSQLCommand(SqlCommand sqlCommand, string sql)
        {
            try
            {
                OpenMsSQLConnection();
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = sql;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the query's rows in a new DataSet whose first table is named "DataSet"; the
        /// connection is closed after the command and adapter are disposed.
        /// </summary>
        public DataSet GetDataSet(string sql)
        {
            try
            {
                DataSet ds = new DataSet();
                using (SqlCommand command = new SqlCommand())
                {
                    SetMsSQLCommand(command, sql);
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    {
                        adapter.Fill(ds, "DataSet");
                    }

                }
                CloseMsSQLConnection();
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery; the connection is closed on success
        /// and also before the error is rethrown.
        /// </summary>
        public int ExecuteSQL(string sql, params SqlParameter[] parameters)
        {
            try
            {
                int effectRow = 0;
                using (SqlCommand command = new SqlCommand())
                {
                    SetMsSQLCommand(command, sql);
                    // Parameters are attached after the connection is opened and the text is set;
                    // with no extra arguments the array is empty and nothing is added.
                    command.Parameters.AddRange(parameters);
                    effectRow = command.ExecuteNonQuery();

                }
                CloseMsSQLConnection();
                return effectRow;
            }
            catch (Exception ex)
            {
                CloseMsSQLConnection();
                throw ex;
            }
        }
    }
}
