using System.Data;
using SmartPhoneBoxApp.Common;

namespace SmartPhoneBox.Tests
{
    /// <summary>
    /// The app's local settings (Config over SmartPhoneBoxApp.db), with the schema script that ships
    /// with the app.
    /// </summary>
    public class ConfigTests
    {
        private static string NewDatabase()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            SQLiteCommon.SetConnection($"Data Source={file}");
            return file;
        }

        [Fact]
        public void Settings_SurviveASaveAndAReload()
        {
            lock (typeof(Config))
            {
                NewDatabase();
                Config.CheckSQLiteDB(false);
                LocalConfig config = Config.GetConfigSet();
                config.RecordPath = @"D:\records";
                config.LogEnable = true;
                Assert.True(Config.UpdateConfigSet(config));

                Config.CheckSQLiteDB(true);
                LocalConfig stored = Config.GetConfigSet();
                Assert.NotSame(config, stored);
                Assert.Equal(@"D:\records", stored.RecordPath);
                Assert.True(stored.LogEnable);
                Assert.Equal(1L, SQLiteCommon.GetDataTableBySql("select count(*) from config").Rows[0][0]);
            }
        }

        [Fact]
        public void PeripheralCopy_KeepsTheMultiCBSetting()
        {
            var copy = new PeripheralModel(new PeripheralModel() { usemulticbenable = true, remark = "C8" });
            Assert.True(copy.usemulticbenable);
            Assert.Equal("C8", copy.remark);
        }

        [Fact]
        public void CheckSQLiteDB_BringsAnOldFileUpToDate()
        {
            lock (typeof(Config))
            {
                NewDatabase();
                SQLiteCommon.ExecuteSql("create table config (ip TEXT)");
                SQLiteCommon.ExecuteSql("insert into config (ip) values ('10.0.0.1')");
                Config.CheckSQLiteDB(false);

                DataTable columns = SQLiteCommon.GetDataTableBySql("pragma table_info(config)");
                Assert.Contains("recordpath", columns.Rows.Cast<DataRow>().Select(t => t["name"].ToString()));
                Assert.Equal("10.0.0.1", Config.GetConfigSet().IP);
                Assert.True(SQLiteCommon.GetDataTableBySql("select * from lanconfig").Rows.Count > 0);
            }
        }
    }
}
