/*
 * Runs SQL against a SQLite file through one SQLiteConnection that stays open between calls. The
 * constructor or SetSQliteConnection stores the file name and optional password. Init then builds
 * and opens the connection, the query methods reuse it, and Close closes it. Until Init succeeds
 * the connection is null, so GetDataTableBySql returns an empty table and ExecuteSql returns 0
 * without running anything.
 */
using System;
using System.Data.SQLite;
using System.Data;

namespace ZENVIVEL.Data.DBCommon
{
    public class SQLiteCommon
    {
        #region Constructor
        public SQLiteCommon()
        {

        }

        public SQLiteCommon(string sqliteFileName, string password = null)
        {
            // Only stores the file name and password; nothing is opened until Init runs.
            this.Password = password;
            SqliteFileName = sqliteFileName;
        }

        #endregion Constructor

        #region Propties
        
        private string SqliteFileName { get; set; }

        private string Password { get; set; }

        private SQLiteConnection Connection { get; set; }

        #endregion Propties
        
        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            
            // Connection is assigned only in Init, so this needs Init to have run first.
            this.Connection.Close();
        }

        /// <summary>
        /// 设置连接
        /// </summary>
        /// <param name="sqliteFileName">连接文件名</param>
        /// <param name="password">密码,为空则设置连接为无密码</param>
        public void SetSQliteConnection(string sqliteFileName, string password = null)
        {
            // Replaces the stored file name and password only; an existing connection keeps its
            // old settings until Init is called again.
            this.Password = password;
            SqliteFileName = sqliteFileName;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            // Either returns true or throws, since every error is rethrown; a password that is
            // null, empty or whitespace means the file is opened without one.
            bool isSuccessed = false;
            try
            {
                // For example, a file name of app.db gives the connection string
                // "DataSource=app.db;".
                string connectionStringFormat = string.Format("DataSource={0};", SqliteFileName);
                this.Connection = new SQLiteConnection(connectionStringFormat);

                bool isEncrypted = !string.IsNullOrWhiteSpace(this.Password);

                if (isEncrypted)
                {
                    // The password is set before Open, and after opening ChangePassword is called
                    // with the same value.
                    this.Connection.SetPassword(this.Password);
                }

                this.Connection.Open();

                if (isEncrypted)
                {
                    this.Connection.ChangePassword(this.Password);
                }

                isSuccessed = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSuccessed;
        }

        private void SetSQLiteCommand(SQLiteCommand sqliteCommand, string sqlString)
        {
            try
            {
                sqliteCommand.Connection = this.Connection;
                sqliteCommand.CommandText = sqlString;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过SQL语句获取数据集合
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable GetDataTableBySql(string sql)
        {
            // Fills a DataSet and returns its first table; when the connection is null, the empty
            // DataTable created here is returned instead.
            DataTable dt = new DataTable();
            try
            {
                if (this.Connection != null)
                {
                    DataSet ds = new DataSet();
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        SetSQLiteCommand(command, sql);
                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                        {
                            adapter.Fill(ds, "DataSet");
                        }

                    }
                    dt = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteSql(string sql, params SQLiteParameter[] parameters)
        {
            // Returns the affected-row count from ExecuteNonQuery, or 0 when Init has not created
            // a connection; the connection is left open afterwards.
            int count = 0;
            try
            {
                if (this.Connection != null)
                {
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        SetSQLiteCommand(command, sql);
                        command.Parameters.AddRange(parameters);
                        count = command.ExecuteNonQuery();

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return count;
        }
    }
}
