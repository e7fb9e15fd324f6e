using SmartPhoneBoxApp.Common.MySqlModel;
using ZENVIVEL.Data;
using ZENVIVEL.Data.DefineAttribute;

namespace SmartPhoneBox.Tests
{
    public class EntityCommonTests
    {
        [Table(Name = "note")]
        public class Note
        {
            [Column(Name = "ID", PrimarkKey = true, AutoIncrement = true)]
            public int ID { get; set; }

            [Column(Name = "Text")]
            public string Text { get; set; }

            [Column(Name = "Created", IsNoUpdate = true)]
            public string Created { get; set; }

            public string NotStored { get; set; }
        }

        private static EntityCommon NewSQLite()
        {
            var db = new EntityCommon($"data source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")};sqltype=sqlite;");
            db.ExecuteSql("create table note (ID integer primary key autoincrement, Text text, Created text)");
            return db;
        }

        [Fact]
        public void SQLite_InsertListUpdateDelete()
        {
            EntityCommon db = NewSQLite();
            Assert.Equal(SQLType.SQLite, db.SQLType);
            db.Insert(new Note { ID = -1, Text = "b", Created = "monday", NotStored = "x" });
            db.Insert(new Note { Text = "a", Created = "tuesday" });

            List<Note> notes = db.GetList<Note>();
            Assert.Equal(new[] { 1, 2 }, notes.Select(t => t.ID));
            Assert.Null(notes[0].NotStored);

            Note first = notes[0];
            first.Text = "changed";
            first.Created = "never";
            Assert.Equal(1, db.Update(first));
            Note stored = db.GetListBySQL<Note>("select * from note where ID = 1").Single();
            Assert.Equal("changed", stored.Text);
            Assert.Equal("monday", stored.Created);

            Assert.Equal(new[] { "a", "changed" }, db.GetList<Note>("", "Text").Select(t => t.Text));
            Assert.Equal("a", db.GetList<Note>("Text = 'a'").Single().Text);

            Assert.Equal(1, db.Delete(first));
            Assert.Equal(2, db.GetList<Note>().Single().ID);
        }

        [Fact]
        public void Insert_WritesValuesAsParameters()
        {
            EntityCommon db = NewSQLite();
            db.Insert(new Note { Text = "it's'); drop table note; --" });
            Assert.Equal("it's'); drop table note; --", db.GetList<Note>().Single().Text);
        }

        [Fact]
        public void ConnectionString_NeedsAKnownSqlType()
        {
            Assert.Throws<ArgumentException>(() => new EntityCommon("data source=x.db;sqltype=oracle;"));
            Assert.Throws<ArgumentException>(() => new EntityCommon("data source=x.db;"));
        }

        [Fact]
        public void MySQL_LanSchemaThroughTheAppModels()
        {
            string schema = Path.Combine(AppContext.BaseDirectory, "Sql", "SmartPhoneBoxDB.sql");
            var db = new EntityCommon(MySqlServer.CreateDatabase("spb_entity", schema) + "sqltype=mysql;");
            Assert.Equal(SQLType.MySQL, db.SQLType);

            db.Insert(new UserGroup { name = "sales" });
            int groupId = db.GetList<UserGroup>("", "").Single().id;
            db.Insert(new User { ID = -1, UserName = "ann", Password = "p", IsEnable = true, GroupID = groupId });
            db.Insert(new User { ID = -1, UserName = "bob", Password = "p", GroupID = groupId });
            User ann = db.GetListBySQL<User>($"select * from user where groupid = {groupId} and username = 'ann'", "").Single();
            Assert.True(ann.IsEnable);

            db.Insert(new Privilege { UserID = ann.ID, IsSendSMS = true }, "", false);
            Privilege privilege = db.GetList<Privilege>("", "").Single();
            privilege.IsDeleteSMS = true;
            db.Update(privilege, "");
            Privilege stored = db.GetList<Privilege>().Single();
            Assert.True(stored.IsSendSMS && stored.IsDeleteSMS);
            Assert.Equal(ann.ID, stored.UserID);

            db.Delete(ann);
            Assert.Equal("bob", db.GetList<User>().Single().UserName);
        }
    }
}
