using SmartPhoneBoxApp.Common;

namespace SmartPhoneBox.Tests
{
    /// <summary>
    /// A new SmartPhoneBoxApp.db as Config.CheckSQLiteDB creates it at first start.
    /// </summary>
    public class FirstStartTests
    {
        [Fact]
        public void NewFile_HasUsableSettingsAndKeepsHmdTypeAsText()
        {
            lock (typeof(Config))
            {
                SQLiteCommon.SetConnection($"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}");
                Config.CheckSQLiteDB(false);
                LocalConfig config = Config.GetConfigSet();
                Assert.Equal("0", config.SystemNetType);
                Assert.Equal("8555", config.Point);
                Assert.True(Directory.Exists(config.RecordPath));

                SQLiteCommon.ExecuteSql("insert into callnumber (number, iscall, hmdtype) values ('10086', 0, '')");
                Assert.Equal("", SQLiteCommon.GetDataTableBySql("select hmdtype from callnumber").Rows[0][0]);
            }
        }
    }
}
