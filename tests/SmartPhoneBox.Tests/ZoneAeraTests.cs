using System.Data;
using SmartPhoneBoxApp.Common;

namespace SmartPhoneBox.Tests
{
    /// <summary>
    /// ZoneAera.db as Config.CheckSQLiteDB creates it from the shipped ZoneAera.sql.
    /// </summary>
    public class ZoneAeraTests
    {
        [Fact]
        public void AreaCodeLookup_FindsTheCityOnce()
        {
            lock (typeof(Config))
            {
                SQLiteCommon.SetConnection($"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}");
                Config.CheckSQLiteDB(false);
                Config.CheckSQLiteDB(false);

                // The select of the YX device page and Global.InitZoneAera.
                DataTable city = new MSQLiteCommon("DataSource = ZoneAera.db").GetDataTableBySql(string.Format("select * from city where careanum = '{0}'", "010"));
                Assert.Equal("北京市", Assert.Single(city.Rows.Cast<DataRow>())["cname"]);
            }
        }
    }
}
