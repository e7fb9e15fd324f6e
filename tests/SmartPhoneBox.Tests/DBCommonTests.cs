using System.Data;
using System.Data.SQLite;
using ZENVIVEL.Data.DBCommon;
using ZENVIVEL.Data.ToolCommon;

namespace SmartPhoneBox.Tests
{
    public class DBCommonTests
    {
        [Fact]
        public void MySQLCommon_RunsStatementsQueriesAndScalars()
        {
            var db = new MySQLCommon();
            db.SetMySQLConenction(MySqlServer.CreateDatabase("spb_dbcommon"));
            db.SetTimeOut(5);

            db.ExecuteSql("create table t (id int primary key, name varchar(20))");
            Assert.Equal(2, db.ExecuteSql("insert into t values (1,'a'),(2,'b')"));
            DataSet ds = db.GetDataSet("select name from t order by id");
            Assert.Equal(new[] { "a", "b" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal(2L, Convert.ToInt64(db.ExecuteScalar("select count(*) from t")));
            Assert.Equal(5, db.TimeOut);
        }

        [Fact]
        public void MySQLCommon_WithoutConnection_Throws()
        {
            var ex = Assert.Throws<Exception>(() => new MySQLCommon().GetDataSet("select 1"));
            Assert.Contains("NULL", ex.Message);
        }

        [Fact]
        public void SQLiteCommon_CreatesQueriesAndCloses()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var db = new SQLiteCommon(file);
            Assert.Equal(0, db.ExecuteSql("create table t (id integer)"));
            Assert.Empty(db.GetDataTableBySql("select 1").Rows);

            Assert.True(db.Init());
            db.ExecuteSql("create table t (id integer, name text)");
            Assert.Equal(1, db.ExecuteSql("insert into t values (1, 'a')"));
            Assert.Equal("a", db.GetDataTableBySql("select name from t").Rows[0]["name"]);
            db.Close();
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void SQLiteCommon_PasswordNeedsAnEncryptingEngine()
        {
            var db = new SQLiteCommon(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"), "secret");
            Assert.ThrowsAny<Exception>(() => db.Init());
        }

        public class Row
        {
            public int Count { get; set; }
            public string UserName { get; set; }
            public bool Enabled { get; set; }
            public string Missing { get; set; } = "kept";
            public string ReadOnly => "computed";
        }

        [Fact]
        public void DataTableToList_MatchesColumnsAndConverts()
        {
            var table = new DataTable();
            table.Columns.Add("count", typeof(long));
            table.Columns.Add("username", typeof(string));
            table.Columns.Add("Enabled", typeof(int));
            table.Columns.Add("Missing", typeof(string));
            table.Columns.Add("ReadOnly", typeof(string));
            table.Columns.Add("Extra", typeof(string));
            table.Rows.Add(5L, "bob", 1, DBNull.Value, "x", "y");

            Row row = Common.DataTableToList<Row>(table).Single();
            Assert.Equal(5, row.Count);
            Assert.Equal("bob", row.UserName);
            Assert.True(row.Enabled);
            Assert.Equal("kept", row.Missing);
            Assert.Equal("computed", row.ReadOnly);
        }
    }
}
