using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using ZENVIVEL.Data.DBCommon;
using ZENVIVEL.Data.DefineAttribute;

namespace ZENVIVEL.Data
{
    /// <summary>
    /// Reads and writes model objects through their [Table] and [Column] attributes. The database
    /// kind comes from the "sqltype" key of the connection string (mysql, mssql or sqlite), which is
    /// taken out before the rest reaches the driver. Properties without [Column] are not stored.
    /// </summary>
    public class EntityCommon
    {
        public SQLType SQLType { get; private set; }

        private MySQLCommon mySQLCommon;

        private MsSQLCommon msSQLCommon;

        private SQLiteCommon sqliteCommon;

        public EntityCommon(string connectionString)
        {
            // Empty segments, such as the one after a trailing ';', are dropped.
            List<string> parts = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // The match ignores case and spaces around the key, so " SqlType = MySQL " is found.
            string typePart = parts.FirstOrDefault(t => KeyOf(t) == "sqltype");
            if (typePart == null)
            {
                throw new ArgumentException("sqltype is missing from the connection string");
            }
            // Removed so that the driver only receives its own keywords.
            parts.Remove(typePart);
            string rest = string.Join(";", parts);
            // A part without '=' gives IndexOf -1, so the whole part is taken as the value. The
            // value is trimmed and lower-cased before the match.
            switch (typePart.Substring(typePart.IndexOf('=') + 1).Trim().ToLower())
            {
                case "mysql":
                    SQLType = SQLType.MySQL;
                    mySQLCommon = new MySQLCommon();
                    mySQLCommon.SetMySQLConenction(rest);
                    break;
                case "mssql":
                case "sqlserver":
                    SQLType = SQLType.MsSQL;
                    msSQLCommon = new MsSQLCommon();
                    msSQLCommon.SetMsSqlConnection(rest);
                    break;
                case "sqlite":
                    SQLType = SQLType.SQLite;
                    // SQLite receives only the file and password taken from the parts, not rest;
                    // other keys are ignored. Either one is null when absent.
                    string file = parts.Where(t => KeyOf(t) == "data source" || KeyOf(t) == "datasource").Select(ValueOf).FirstOrDefault();
                    string password = parts.Where(t => KeyOf(t) == "password").Select(ValueOf).FirstOrDefault();
                    sqliteCommon = new SQLiteCommon(file, password);
                    sqliteCommon.Init();
                    break;
                default:
                    throw new ArgumentException("Unknown sqltype: " + typePart);
            }
        }

        private static string KeyOf(string part)
        {
            int i = part.IndexOf('=');
            // A part without '=' is treated as all key.
            return (i < 0 ? part : part.Substring(0, i)).Trim().ToLower();
        }

        private static string ValueOf(string part)
        {
            // This takes everything after the first '=', so a value may itself contain '='. A part
            // without '=' is returned whole.
            return part.Substring(part.IndexOf('=') + 1).Trim();
        }

        public DataTable GetDataTable(string sql)
        {
            switch (SQLType)
            {
                case SQLType.MySQL:
                    // Only the first table of the result set is returned.
                    return mySQLCommon.GetDataSet(sql).Tables[0];
                case SQLType.MsSQL:
                    return msSQLCommon.GetDataSet(sql).Tables[0];
                // Every type other than MySQL and MsSQL is sent to SQLite.
                default:
                    return sqliteCommon.GetDataTableBySql(sql);
            }
        }

        public int ExecuteSql(string sql)
        {
            return ExecuteSql(sql, new Dictionary<string, object>());
        }

        public int ExecuteSql(string sql, Dictionary<string, object> values)
        {
            switch (SQLType)
            {
                case SQLType.MySQL:
                    // null values become DBNull so they are written as SQL NULL.
                    return mySQLCommon.ExecuteSql(sql, values.Select(t => new MySqlParameter(t.Key, t.Value ?? DBNull.Value)).ToArray());
                case SQLType.MsSQL:
                    return msSQLCommon.ExecuteSQL(sql, values.Select(t => new SqlParameter(t.Key, t.Value ?? DBNull.Value)).ToArray());
                default:
                    return sqliteCommon.ExecuteSql(sql, values.Select(t => new SQLiteParameter(t.Key, t.Value ?? DBNull.Value)).ToArray());
            }
        }

        /// <summary>
        /// All rows of T's table, filtered by an optional where condition and sorted by an
        /// optional order-by clause (both without their keyword; empty means none).
        /// </summary>
        public List<T> GetList<T>(string where = "", string orderBy = "") where T : new()
        {
            string sql = "select * from " + Quote(TableName<T>(""));
            if (!string.IsNullOrWhiteSpace(where))
            {
                sql += " where " + where;
            }
            return GetListBySQL<T>(sql, orderBy);
        }

        /// <summary>
        /// The rows of a query as T; orderBy (without its keyword) is appended when not empty.
        /// </summary>
        public List<T> GetListBySQL<T>(string sql, string orderBy = "") where T : new()
        {
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                sql += " order by " + orderBy;
            }
            return ToolCommon.Common.DataTableToList<T>(GetDataTable(sql));
        }

        /// <summary>
        /// Inserts one row into tableName (empty: T's [Table] name). An auto-increment key is left
        /// to the database unless insertAutoIncrement is true.
        /// </summary>
        public int Insert<T>(T entity, string tableName = "", bool insertAutoIncrement = false)
        {
            // With properties Id (auto-increment), Name and Phone, the insert lists only Name and
            // Phone, as @p0 and @p1.
            var columns = Columns<T>().Where(t => insertAutoIncrement || !t.Value.AutoIncrement).ToList();
            Dictionary<string, object> values = Values(entity, columns);
            string sql = string.Format("insert into {0} ({1}) values ({2})", Quote(TableName<T>(tableName)),
                string.Join(",", columns.Select(t => Quote(t.Value.Name))), string.Join(",", values.Keys));
            return ExecuteSql(sql, values);
        }

        /// <summary>
        /// Updates the row of tableName (empty: T's [Table] name) with the entity's key; key and
        /// IsNoUpdate columns keep their stored values.
        /// </summary>
        public int Update<T>(T entity, string tableName = "")
        {
            var all = Columns<T>();
            var keys = all.Where(t => t.Value.PrimarkKey).ToList();
            var columns = all.Where(t => !t.Value.PrimarkKey && !t.Value.IsNoUpdate).ToList();
            // The parameter order must match the SQL. Non-key columns take @p0..@p(n-1) and keys
            // continue from @pn. With Name, Phone and key Id this gives "set Name=@p0,Phone=@p1
            // where Id=@p2".
            Dictionary<string, object> values = Values(entity, columns.Concat(keys).ToList());
            string sql = string.Format("update {0} set {1} where {2}", Quote(TableName<T>(tableName)),
                string.Join(",", columns.Select((t, i) => Quote(t.Value.Name) + "=@p" + i)),
                string.Join(" and ", keys.Select((t, i) => Quote(t.Value.Name) + "=@p" + (columns.Count + i))));
            return ExecuteSql(sql, values);
        }

        /// <summary>
        /// Deletes the row with the entity's key.
        /// </summary>
        public int Delete<T>(T entity)
        {
            var keys = Columns<T>().Where(t => t.Value.PrimarkKey).ToList();
            Dictionary<string, object> values = Values(entity, keys);
            // Delete always uses T's own table, unlike Insert and Update, which accept a table
            // name.
            string sql = string.Format("delete from {0} where {1}", Quote(TableName<T>("")),
                string.Join(" and ", keys.Select((t, i) => Quote(t.Value.Name) + "=@p" + i)));
            return ExecuteSql(sql, values);
        }

        private static string TableName<T>(string tableName)
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                return tableName;
            }
            TableAttribute table = typeof(T).GetCustomAttribute<TableAttribute>();
            // The class name is used when there is no [Table] or its name is blank.
            return table != null && !string.IsNullOrWhiteSpace(table.Name) ? table.Name : typeof(T).Name;
        }

        private static List<KeyValuePair<PropertyInfo, ColumnAttribute>> Columns<T>()
        {
            // Only public instance properties that carry [Column] are used, in declaration order.
            // The copies have a blank Name replaced by the property name.
            return typeof(T).GetProperties()
                .Select(t => new KeyValuePair<PropertyInfo, ColumnAttribute>(t, t.GetCustomAttribute<ColumnAttribute>()))
                .Where(t => t.Value != null)
                .Select(t => new KeyValuePair<PropertyInfo, ColumnAttribute>(t.Key, new ColumnAttribute
                {
                    Name = string.IsNullOrWhiteSpace(t.Value.Name) ? t.Key.Name : t.Value.Name,
                    PrimarkKey = t.Value.PrimarkKey,
                    AutoIncrement = t.Value.AutoIncrement,
                    IsNoUpdate = t.Value.IsNoUpdate
                }))
                .ToList();
        }

        private static Dictionary<string, object> Values<T>(T entity, List<KeyValuePair<PropertyInfo, ColumnAttribute>> columns)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            for (int i = 0; i < columns.Count; i++)
            {
                // Names are positional (@p0, @p1, …), so the SQL built by the caller must list the
                // columns in this same order.
                values.Add("@p" + i, columns[i].Key.GetValue(entity, null));
            }
            return values;
        }

        private string Quote(string name)
        {
            // MsSQL uses brackets, while MySQL and SQLite use backticks.
            return SQLType == SQLType.MsSQL ? "[" + name + "]" : "`" + name + "`";
        }
    }
}
