/*
 * Keeps single-row settings tables in a local SQLite database and maps their columns onto plain
 * objects by reflection, alongside the menu list and a few constants. Get reads the first row of a
 * named table, converts each column that matches a public writable string, bool or int member, and
 * caches the object per table name under a lock. Save updates that row, or inserts it when the
 * table is empty, and then replaces the cache entry. CheckSQLiteDB opens the connection on first
 * use, runs the schema scripts that create tables and add missing columns, and empties the caches
 * so later reads reload. Queries go through Ensure, so the database is checked lazily before the
 * first read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 本地设置：SmartPhoneBoxApp.db 中的单行设置表（读一次后缓存，Update 成功后缓存换成传入的对象），
    /// 菜单、常量，以及本地 SQLite 数据库的结构检查（Sql 目录下的脚本）。
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// 导入时每条 insert 语句最多的行数
        /// </summary>
        public const int MaxImportCount = 1000;

        /// <summary>
        /// 阿里云实时语音识别网关，账号未配置地址时使用
        /// </summary>
        public const string ALYAsrWsUrl = "wss://nls-gateway-cn-shanghai.aliyuncs.com/ws/v1";

        /// <summary>
        /// 日志目录（清理日志时也按 当前目录\logs 查找）
        /// </summary>
        public static string defaultLogPath => Path.Combine(Environment.CurrentDirectory, "logs");

        /// <summary>
        /// 菜单：index 含 system 的始终显示，其余只在 LocalConfig.HideMenuIndex 列出其 index 时显示（HideMenuIndex 为空时全部显示）
        /// </summary>
        public static readonly List<ShowMenuModel> MenuList = new List<ShowMenuModel>
        {
            new ShowMenuModel { typeCN = NevigateType.HomeCN, typeEN = NevigateType.HomeEN, index = "system" },
            new ShowMenuModel { typeCN = NevigateType.CallNumberCN, typeEN = NevigateType.CallNumberEN, index = "1" },
            new ShowMenuModel { typeCN = NevigateType.BasiSetCN, typeEN = NevigateType.BasiSetEN, index = "2" },
            new ShowMenuModel { typeCN = NevigateType.DeviceManageCN, typeEN = NevigateType.DeviceManageEN, index = "3" },
            new ShowMenuModel { typeCN = NevigateType.SIMManageCN, typeEN = NevigateType.SIMManageEN, index = "4" },
            new ShowMenuModel { typeCN = NevigateType.PeripheralCN, typeEN = NevigateType.PeripheralEN, index = "5" },
            new ShowMenuModel { typeCN = NevigateType.SystemSetCN, typeEN = NevigateType.SystemSetEN, index = "system" },
            new ShowMenuModel { typeCN = NevigateType.AISetCN, typeEN = NevigateType.AISetEN, index = "7" },
            new ShowMenuModel { typeCN = NevigateType.ContactsCN, typeEN = NevigateType.ContactsEN, index = "8" },
            new ShowMenuModel { typeCN = NevigateType.SMSManageCN, typeEN = NevigateType.SMSManageEN, index = "9" },
            new ShowMenuModel { typeCN = NevigateType.CallLogCN, typeEN = NevigateType.CallLogEN, index = "10" },
            new ShowMenuModel { typeCN = NevigateType.ReportCountCN, typeEN = NevigateType.ReportCountEN, index = "11" },
            new ShowMenuModel { typeCN = NevigateType.RepairCN, typeEN = NevigateType.RepairEN, index = "system" },
            new ShowMenuModel { typeCN = NevigateType.HelpCN, typeEN = NevigateType.HelpEN, index = "system" },
            new ShowMenuModel { typeCN = NevigateType.LanManageCN, typeEN = NevigateType.LanManageEN, index = "system" },
            new ShowMenuModel { typeCN = NevigateType.YXDeviceCN, typeEN = NevigateType.YXDeviceEN, index = "15" },
        };

        /// <summary>
        /// 挂断参数（recognhanguppara），由 InitHangupPara 或挂断参数设置页面赋值
        /// </summary>
        public static List<HangupPara> HangupParaList { get; set; }

        /// <summary>
        /// 局域网权限模板
        /// </summary>
        public static MySqlModel.Privilege PrivilegeModel => Get<MySqlModel.Privilege>("privilegemodel");

        /// <summary>
        /// 定制权限开关
        /// </summary>
        public static DiyConfigModel DiyConfigInfo => Get<DiyConfigModel>("diyconfig");

        /// <summary>
        /// 是否以 QuataRo 版本运行（菜单顺序不同，没有 SIM 管理）
        /// </summary>
        public static bool IsQuataRoVersionRun
        {
            get
            {
                // Queried directly on every access rather than through the Get cache, so a change
                // to diyconfig is seen at once.
                DataTable dt = Query("select quataroversionrun from diyconfig limit 1");
                // An empty table gives false; a stored "1" or "true" in any case gives true.
                return dt.Rows.Count > 0 && ToValue(dt.Rows[0][0], typeof(bool)) is true;
            }
        }

        /// <summary>
        /// Returns the cached instance, so every caller shares one object until Save replaces it or
        /// CheckSQLiteDB clears the cache.
        /// </summary>
        public static LocalConfig GetConfigSet() => Get<LocalConfig>("config");

        /// <summary>
        /// On success the passed object itself becomes the cached instance.
        /// </summary>
        public static bool UpdateConfigSet(LocalConfig config) => Save("config", config);

        public static WebConfig GetWebConfigSet() => Get<WebConfig>("webconfig");

        public static WebAIConfig GetWebAIConfigSet() => Get<WebAIConfig>("webaiconfig");

        public static TimingTaskModel GetTimingTask() => Get<TimingTaskModel>("timingtask");

        public static AISetState GetAiSetState() => Get<AISetState>("aiset");

        public static bool UpdateAISetState(AISetState aiSetState) => Save("aiset", aiSetState);

        public static EasyAIModel GetEasyAIModel() => Get<EasyAIModel>("easyai");

        public static bool UpdateEasyAIModel(EasyAIModel easyAIModel) => Save("easyai", easyAIModel);

        public static PeripheralModel GetPeripheralState() => Get<PeripheralModel>("peripheral");

        public static bool UpdatePeriPheralState(PeripheralModel peripheralModel) => Save("peripheral", peripheralModel);

        public static bool UpdatePrivilegeModel(MySqlModel.Privilege privilege) => Save("privilegemodel", privilege);

        /// <summary>
        /// 保存 SIM 卡板的拨打次数（按 simcbname，没有则新增）
        /// </summary>
        public static bool UpdateOtherDeviceUseInfo(OtherDeviceUseInfoModel model)
        {
            // Needed because the statements below go straight to SQLiteCommon instead of through
            // Query.
            Ensure();
            // A factory, so each of the two statements gets its own new parameter array.
            Func<SQLiteParameter[]> ps = () => new[] { Parameter("@count", model.cbcallcount), Parameter("@name", model.simcbname) };
            // Update first and insert only when no row matched; for example, a new simcbname
            // updates zero rows, so a row is added with its count.
            return SQLiteCommon.ExecuteSql("update otherdeviceuseinfo set cbcallcount = @count where simcbname = @name", ps()) > 0
                || SQLiteCommon.ExecuteSql("insert into otherdeviceuseinfo(simcbname,cbcallcount) values(@name,@count)", ps()) > 0;
        }

        public static List<HangupPara> GetHangupPara()
        {
            // Null means not yet loaded, or cleared by CheckSQLiteDB.
            if (HangupParaList == null)
            {
                InitHangupPara();
            }
            // If loading failed the list stays null, this call returns an empty list and the next
            // call retries the query.
            return HangupParaList ?? new List<HangupPara>();
        }

        public static void InitHangupPara()
        {
            try
            {
                // On an exception the assignment is skipped, so HangupParaList keeps whatever
                // value it had before.
                HangupParaList = Query("select * from recognhanguppara").Rows.Cast<DataRow>()
                    .Select(dr => new HangupPara { id = Convert.ToInt32(dr["id"]), content = dr["content"].ToString(), state = dr["state"].ToString() }).ToList();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 检查本地数据库。onlyReload 为 false（启动、自助修复）时连接 我的文档\SmartPhoneBoxApp.db，
        /// 按 Sql 目录的脚本建表、给旧文件补列，同样检查 PhoneZone.db、ZoneAera.db 和已导入的 Hsb\AISetGenerate.db；
        /// 最后清空设置缓存，下次读取时从数据库重新加载（直接 update 过设置表后用 true 调用）。
        /// </summary>
        public static void CheckSQLiteDB(bool onlyReload)
        {
            // The lock is reentrant, so a second call on the same thread enters and is stopped by
            // isChecking; calls from other threads wait here and then run the full check
            // themselves.
            lock (checkLock)
            {
                if (isChecking)
                {
                    return;
                }
                isChecking = true;
                try
                {
                    // Without a connection nothing has been checked yet, so a full check is forced
                    // even when only a reload was asked for.
                    if (SQLiteCommon.Connection == null)
                    {
                        SQLiteCommon.SetConnection($"Data Source={Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SmartPhoneBoxApp.db")}");
                        onlyReload = false;
                    }
                    if (!onlyReload)
                    {
                        RunScript("SmartPhoneBoxApp.sql", sql => SQLiteCommon.ExecuteSql(sql), sql => SQLiteCommon.GetDataTableBySql(sql));
                        //录音目录未设置时（首次启动）用 我的文档\SmartPhoneBoxRecord
                        string recordPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SmartPhoneBoxRecord");
                        // Only a null recordpath is filled in, and the folder is created only when
                        // a row actually changed; if config has no row, nothing is set.
                        if (SQLiteCommon.ExecuteSql("update config set recordpath = @path where recordpath is null", Parameter("@path", recordPath)) > 0)
                        {
                            Directory.CreateDirectory(recordPath);
                        }
                        // PhoneZone and ZoneAera are always checked; AISetGenerate only when its
                        // file exists. The paths are relative to the current working directory.
                        foreach (string db in new[] { "PhoneZone", "ZoneAera", @"Hsb\AISetGenerate" })
                        {
                            if (db != @"Hsb\AISetGenerate" || File.Exists(db + ".db"))
                            {
                                // Each extra database gets its own connection, and its script is
                                // named by the file name alone, such as AISetGenerate.sql.
                                MSQLiteCommon common = new MSQLiteCommon($"DataSource = {db}.db");
                                RunScript(Path.GetFileName(db) + ".sql", common.ExecuteSql, common.GetDataTableBySql);
                            }
                        }
                    }
                    // Locked because Get reads and fills the same dictionary; the clear runs even
                    // when onlyReload is true.
                    lock (settings)
                    {
                        settings.Clear();
                    }
                    HangupParaList = null;
                }
                catch (Exception ex)
                {
                    // Errors are logged, not thrown; a failure before this point leaves the old
                    // cache in place.
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Reset so that later calls can run the check again.
                    isChecking = false;
                }
            }
        }

        private static readonly object checkLock = new object();
        /// <summary>
        /// Set only while a check runs, to stop a nested call on the same thread.
        /// </summary>
        private static bool isChecking;
        /// <summary>
        /// Cached settings objects keyed by table name; any access takes a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        /// <summary>
        /// The only member types, plain or Nullable, that Get and Save map to columns.
        /// </summary>
        private static readonly Type[] simpleTypes = { typeof(string), typeof(bool), typeof(int) };

        /// <summary>
        /// 执行脚本：每条语句以分号分隔，-- 开头的行是注释；create table 之后把缺少的列补上（contactsinfo 的列由 contactscolumn 管理，不补）
        /// </summary>
        private static void RunScript(string fileName, Func<string, int> execute, Func<string, DataTable> query)
        {
            // Scripts are read from the Sql folder under the application base directory; a line is
            // dropped only when it starts with --, so comments after code on a line stay.
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sql", fileName)).Where(t => !t.TrimStart().StartsWith("--"));
            // Lines are joined and then split on semicolons, so one statement may span several
            // lines; blank pieces are skipped.
            foreach (string sql in string.Join("\n", lines).Split(';').Where(t => !string.IsNullOrWhiteSpace(t)))
            {
                // Runs first so the table exists before its columns are read below.
                execute(sql);
                // With Singleline the greedy group runs to the statement's last closing
                // parenthesis and captures the whole column list.
                Match match = Regex.Match(sql, @"create table if not exists (\w+)\s*\((.*)\)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                string table = match.Groups[1].Value;
                if (match.Success && table != "contactsinfo")
                {
                    // Existing column names in lower case, for a case-insensitive comparison.
                    List<string> columns = query($"pragma table_info({table})").Rows.Cast<DataRow>().Select(t => t["name"].ToString().ToLower()).ToList();
                    // The first word of each comma-separated definition is taken as the column
                    // name; for example, "recordpath text" on a table without recordpath runs
                    // "alter table config add column recordpath text".
                    foreach (string column in match.Groups[2].Value.Split(',').Select(t => t.Trim()).Where(t => !columns.Contains(t.Split(' ')[0].ToLower())))
                    {
                        execute($"alter table {table} add column {column}");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the connection and runs the full check the first time any query needs it.
        /// </summary>
        private static void Ensure()
        {
            if (SQLiteCommon.Connection == null)
            {
                CheckSQLiteDB(false);
            }
        }

        private static DataTable Query(string sql)
        {
            Ensure();
            return SQLiteCommon.GetDataTableBySql(sql);
        }

        /// <summary>
        /// 缓存中的设置对象，没有则从单行设置表读取；并发读取时都拿到先存入的同一个对象
        /// </summary>
        private static T Get<T>(string table) where T : new()
        {
            lock (settings)
            {
                // A hit returns the same instance that earlier callers received.
                if (settings.TryGetValue(table, out object cached))
                {
                    return (T)cached;
                }
            }
            // Members whose column is missing, null or absent from an empty table keep the
            // defaults of this new object.
            T model = new T();
            try
            {
                DataTable dt = Query($"select * from {table} limit 1");
                // When the table has no rows nothing is assigned, and the default object is
                // cached.
                foreach (MemberInfo member in Members(typeof(T)).Where(t => dt.Rows.Count > 0 && dt.Columns.Contains(t.Name)))
                {
                    // For example, a "1" column maps to true for a bool member, and "abc" maps to
                    // 0 for an int member.
                    object value = ToValue(dt.Rows[0][member.Name], TypeOf(member));
                    if (value != null)
                    {
                        SetValue(member, model, value);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failed read, the default or partly filled object is still cached below
                // until the cache is cleared.
                CommonExcute.WriteException(ex);
            }
            lock (settings)
            {
                // A second check inside the lock: if another thread stored an object first, that
                // one is returned and this one is dropped.
                if (!settings.TryGetValue(table, out object cached))
                {
                    settings[table] = cached = model;
                }
                return (T)cached;
            }
        }

        /// <summary>
        /// 写入单行设置表（表中有的列），没有行则新增；成功后缓存换成 model
        /// </summary>
        private static bool Save<T>(string table, T model)
        {
            try
            {
                // Reads the table's actual columns so that members without a column are skipped
                // instead of failing the statement.
                List<string> columns = Query($"pragma table_info({table})").Rows.Cast<DataRow>().Select(t => t["name"].ToString().ToLower()).ToList();
                List<MemberInfo> members = Members(typeof(T)).Where(t => columns.Contains(t.Name.ToLower())).ToList();
                // A factory, so update and insert each get their own parameters, numbered in
                // member order.
                Func<SQLiteParameter[]> ps = () => members.Select((t, i) => Parameter("@p" + i, GetValue(t, model))).ToArray();
                // For members Name and Port this gives "name = @p0,port = @p1".
                string sets = string.Join(",", members.Select((t, i) => $"{t.Name.ToLower()} = @p{i}"));
                string names = string.Join(",", members.Select(t => t.Name.ToLower()));
                string values = string.Join(",", members.Select((t, i) => "@p" + i));
                // The update has no where clause and sets every row; the insert runs only when it
                // changed nothing, that is, when the table is empty.
                bool result = SQLiteCommon.ExecuteSql($"update {table} set {sets}", ps()) > 0
                    || SQLiteCommon.ExecuteSql($"insert into {table}({names}) values({values})", ps()) > 0;
                if (result)
                {
                    lock (settings)
                    {
                        // The caller's object is cached, so later changes it makes to that object
                        // are seen by Get without another Save.
                        settings[table] = model;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                // Exceptions are logged and reported as false, and the cache is left unchanged.
                return false;
            }
        }

        private static SQLiteParameter Parameter(string name, object value)
        {
            // Null becomes DBNull, bools become the text "true" or "false", and anything else is
            // stored as its ToString text.
            return new SQLiteParameter(name) { Value = value == null ? DBNull.Value : value is bool b ? (b ? "true" : "false") : (object)value.ToString() };
        }

        private static object ToValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            string text = value.ToString();
            // Unwraps Nullable so that bool? and int? members convert like bool and int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
            {
                // Any other text, such as "yes" or "0", gives false.
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (type == typeof(int))
            {
                // Text that cannot be parsed gives 0 instead of throwing.
                return int.TryParse(text, out int number) ? number : 0;
            }
            return text;
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            // Public writable instance properties plus public instance fields, kept only when
            // their type or its Nullable base is string, bool or int.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(t => t.CanWrite).Cast<MemberInfo>()
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                .Where(t => simpleTypes.Contains(Nullable.GetUnderlyingType(TypeOf(t)) ?? TypeOf(t)));
        }

        /// <summary>
        /// A cast is enough because Members yields only properties and fields.
        /// </summary>
        private static Type TypeOf(MemberInfo member) => member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;

        private static object GetValue(MemberInfo member, object model) => member is PropertyInfo p ? p.GetValue(model) : ((FieldInfo)member).GetValue(model);

        private static void SetValue(MemberInfo member, object model, object value)
        {
            if (member is PropertyInfo p)
            {
                p.SetValue(model, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(model, value);
            }
        }
    }
}
