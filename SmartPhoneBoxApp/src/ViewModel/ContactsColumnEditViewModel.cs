/*
 * Lets the user add, rename and delete custom columns of the contacts table, and keeps a catalog
 * of those columns in step with the table itself. Init reads the catalog table contactscolumn,
 * joined with phonecolumns, into ContactsColumnList, and shows display texts in place of built-in
 * column names. Add validates a name with ColumnsCheck and appends the column with alter table.
 * Edit and Delete first call DbCheck, then rebuild contactsinfo: rename it to contactsinfo_temp,
 * create a new table from the list, copy the rows, drop the old table and update the catalog. Each
 * statement goes to SQLiteCommon when Global.ProgramType is Local, otherwise to
 * Global.LanDBCommon.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ContactsColumnEditViewModel : ViewModelBase
    {
        /// <summary>
        /// 默认列名称，不能更改
        /// </summary>
        private List<string> SystemList = new List<string>();
        public ContactsColumnEdit _view;


        private ContactsColumn selectedContactsColumn;
        private ObservableCollection<ContactsColumn> contactsColumnList;

        /// <summary>
        /// Initializes a new instance of the ContactsColumnEditViewModel class.
        /// </summary>
        public ContactsColumnEditViewModel()
        {
            // Each command only forwards to the matching method below, so the view triggers Add,
            // Edit and Delete through these bindings.
            CommandAdd = new RelayCommand(() => { Add(); }, false);
            CommandEdit = new RelayCommand(() => { Edit(); }, false);
            CommandDelete = new RelayCommand(() => { Delete(); }, false);

            // These are the looked-up texts for the listed keys, not raw column names. Add and
            // Edit reject a new name equal to one of them, and the match is exact and
            // case-sensitive.
            SystemList.Add(CommonExcute.GetStringByName("xuhao"));
            SystemList.Add(CommonExcute.GetStringByName("xuanze"));
            SystemList.Add(CommonExcute.GetStringByName("bodazhuangtai"));
            SystemList.Add(CommonExcute.GetStringByName("jietongzhuangtai"));
            SystemList.Add(CommonExcute.GetStringByName("lianxirenbeizhu"));
            SystemList.Add(CommonExcute.GetStringByName("fenzu"));
        }

        public ICommand CommandAdd { get; set; }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandDelete { get; set; }

        /// <summary>
        /// 列名称参数校验，不能为空，
        /// 重复，不能数值开头，
        /// 不能使用特殊字符
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool ColumnsCheck(string content)
        {
            try
            {
                // The first character is read before any other check, so an empty string throws
                // IndexOutOfRangeException and null throws NullReferenceException. Both are caught
                // below and return false with no message box. Only ASCII digits are refused here:
                // "1abc" fails, while "a1" passes this test.
                if (content.ToCharArray()[0] >= '0' && content.ToCharArray()[0] <= '9')
                {
                    // Invoke runs the dialog on the UI thread and waits for it to close, so false
                    // is returned only after the user has seen the message.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi60"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    });
                    return false;
                }
                else
                {
                    // Both ASCII and full-width punctuation are listed, plus the two-character
                    // entry "……". Spaces are not listed because Add and Edit strip them before
                    // calling. Letters, later digits and other characters such as CJK text pass,
                    // while "my_col" or "a-b" fail.
                    List<string> ls = new List<string>() { "`", "~", "!", "@", "#", "$", "%", "^", "&", "*", "(", ")", "-", "=", "_", "+", "[", "]", "{", "}", "\\", "|", ";", ":", "'", "\"", ",", "<", ".", ">", "/", "?", "！", "￥", "……", "（", "）", "—", "·", "；", "：", "‘", "”", "，", "《", "。", "》", "？", "、" };

                    // Any listed piece anywhere in the name rejects it; string.Contains compares
                    // ordinally, so the full-width forms are matched only as those exact
                    // characters.
                    if (ls.Any(t => content.Contains(t)))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("buyunxushiyongteshuzifu"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        });
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as an invalid name, so callers only ever see
                // true or false.
                CommonExcute.WriteException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// sqlite检查是否被损坏，内部创建过超过了系统最大临时数量，无法删除，应该丢弃
        /// </summary>
        /// <returns></returns>
        public bool DbCheck()
        {
            try
            {
                // This query always goes to the local SQLite database through SQLiteCommon,
                // whatever Global.ProgramType is. A leftover contactsinfo_temp would collide with
                // the rename that Edit and Delete start with, so its presence makes them stop
                // before touching anything.
                DataTable dt = SQLiteCommon.GetDataTableBySql("select * from sqlite_master where type='table' and name='contactsinfo_temp';");
                if (dt.Rows.Count > 0)
                {

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("shujufashengyichangqinglianxiguanliyuan"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    });
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A failed check also returns false, so Edit and Delete then do nothing.
                CommonExcute.WriteException(ex);
                return false;
            }
            return true;
        }





        /// <summary>
        /// Bound to the view's selection; Edit and Delete act on it and find its row in
        /// ContactsColumnList by id.
        /// </summary>
        public ContactsColumn SelectedContactsColumn
        {
            get
            {
                return selectedContactsColumn;
            }
            set
            {
                selectedContactsColumn = value;
                RaisePropertyChanged("SelectedContactsColumn");
            }
        }

        /// <summary>
        /// Init replaces the whole collection rather than editing it, and raising the change
        /// notification is what makes the view rebind to the new rows.
        /// </summary>
        public ObservableCollection<ContactsColumn> ContactsColumnList
        {
            get
            {
                return contactsColumnList;
            }
            set
            {
                contactsColumnList = value;
                RaisePropertyChanged("ContactsColumnList");
            }
        }

        /// <summary>
        /// 初始化列列表
        /// </summary>
        public void Init()
        {
            try
            {
                // The left join leaves columnname null unless the column is listed in
                // phonecolumns. Ordering by isedit puts built-in rows (false or 0) before custom
                // ones, and Edit and Delete later build the new table's columns in this same
                // order.
                string sql = $@"select a.*,b.columnname from contactscolumn a left join phonecolumns b on a.name = b.columnname order by isedit,id";
                DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                List<ContactsColumn> list = new List<ContactsColumn>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Built-in columns are stored under their raw names and shown as looked-up
                    // text. Edit and Delete reverse this exact mapping before writing SQL, so the
                    // two lists must stay in step. Custom columns keep their stored name.
                    if (dr["name"].ToString() == "name")
                    {
                        dr["name"] = CommonExcute.GetStringByName("xinming");
                    }
                    else if (dr["name"].ToString() == "phone")
                    {
                        dr["name"] = CommonExcute.GetStringByName("dianhua");
                    }
                    else if (dr["name"].ToString() == "remark")
                    {
                        dr["name"] = CommonExcute.GetStringByName("beizhu");
                    }
                    else if (dr["name"].ToString() == "importdatetime")
                    {
                        dr["name"] = CommonExcute.GetStringByName("daorushijian");
                    }
                    else if (dr["name"].ToString() == "hmdtype")
                    {
                        dr["name"] = CommonExcute.GetStringByName("heimingdan");
                    }
                    else if (dr["name"].ToString() == "dialtime")
                    {
                        dr["name"] = CommonExcute.GetStringByName("zuijinlianxishijian");
                    }
                    else if (dr["name"].ToString() == "dialstate")
                    {
                        dr["name"] = CommonExcute.GetStringByName("bodazhuangtai");
                    }
                    else if (dr["name"].ToString() == "talkstate")
                    {
                        dr["name"] = CommonExcute.GetStringByName("jietongzhuangtai");
                    }
                    ContactsColumn info = new ContactsColumn();
                    info.id = Convert.ToInt32(dr["id"]);
                    info.name = dr["name"].ToString();
                    try
                    {
                        // Convert.ToBoolean accepts bool, numeric values and the strings "true" or
                        // "false", such as the 'true' that Add writes locally. A string like "1"
                        // throws FormatException and falls to the catch, where only "1" counts as
                        // true and any other text as false.
                        info.isedit = Convert.ToBoolean(dr["isedit"]);
                    }
                    catch
                    {
                        info.isedit = dr["isedit"].ToString() == "1" ? true : false;
                    }
                    info.remark = info.isedit == true ? CommonExcute.GetStringByName("zidingyi") : CommonExcute.GetStringByName("xitongmoren");
                    // A null columnname becomes "" through DBNull.ToString(), so only rows that
                    // matched phonecolumns are flagged.
                    info.isphonecolumn = !string.IsNullOrWhiteSpace(dr["columnname"].ToString());
                    list.Add(info);
                }
                // Setting the property rather than the field raises the change notification. If
                // anything above throws, the catch only logs and the previous list stays in place.
                ContactsColumnList = new ObservableCollection<ContactsColumn>(list);
                Global.InitDiyPhoneColumnsList();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 添加列
        /// </summary>
        private void Add()
        {
            try
            {
                // The dialog opens with an empty name and false as its two arguments; its content
                // and isphonecolumn are read only when it closes with true.
                GlobalEdit ge = new GlobalEdit("",false);
                ge.Owner = App.Current.MainWindow;
                if (ge.ShowDialog() == true)
                {
                    // Only the space character is removed, so "my col" becomes "mycol". Tabs and
                    // other whitespace stay and then go through ColumnsCheck.
                    var content = ge.content.Replace(" ", "");
                    var isphonecolumn = ge.isphonecolumn;
                    if (!ColumnsCheck(content))
                    {
                        return;
                    }

                    // The real column names of contactsinfo, which a new column must not reuse
                    // even when the user types them in another case.
                    List<string> SystemSql = new List<string> { "id", "groupid", "userid", "name", "phone", "remark", "smartphoneisowncreate", "hmdtype", "importdatetime", "dialtime", "dialstate", "talkstate" };

                    // The SystemList comparison is exact, while the current list and SystemSql are
                    // compared ignoring case. For example, "Phone" is refused through SystemSql,
                    // and "ABC" is refused when a custom column "abc" exists.
                    if (!SystemList.Any(t => t == content) && !ContactsColumnList.Any(t => t.name.ToLower() == content.ToLower()) && !SystemSql.Any(t => t.ToLower() == content.ToLower()))
                    {
                        // The column is added in place with no data copy, so unlike Edit and
                        // Delete no table rebuild is needed here.
                        string sql = $@"alter table contactsinfo add column {content} varchar(100)";
                        int r = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                        // The shared database throws when it refuses the column; SQLite returns 0
                        // either way, so there the column is looked up. The catalog rows are
                        // written only after the column exists.
                        if (r > -1 && (Global.ProgramType != PType.Local || SQLiteCommon.GetDataTableBySql("select * from contactsinfo where 1 = 0").Columns.Contains(content)))
                        {
                            // Local mode stores isedit as the quoted text 'true', which Init reads
                            // back through Convert.ToBoolean. LAN mode uses a bare true instead.
                            // Any other non-Local program type keeps the quoted form but sends it
                            // to LanDBCommon.
                            sql = $@"insert into contactscolumn(name,isedit) values('{content}','true')";
                            if (Global.ProgramType == PType.LAN)
                            {
                                sql = $@"insert into contactscolumn(name,isedit) values('{content}',true)";
                            }
                            if (Global.ProgramType != PType.Local)
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                            // The phonecolumns row is what later makes Init set isphonecolumn for
                            // this column.
                            if (isphonecolumn)
                            {
                                sql = $@"insert into phonecolumns(columnname) values('{content}')";
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                            CommonExcute.WriteLog($"联系人自定义列操作 [添加] [{content}]");
                            // Reloading gives the new row its database id, which Edit and Delete
                            // need to match the selection.
                            Init();
                        }
                        else
                        {
                            // Nothing is written to the catalog in this case, so contactscolumn
                            // never names a column that contactsinfo lacks.
                            DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("xinzengshibai")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                            return;
                        }
                    }
                    else
                    {
                        DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("shuxing")} [{content}] {CommonExcute.GetStringByName("yicunzai")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 编辑列，需要改动原表结构
        /// </summary>
        public void Edit()
        {
            // Set while contactsinfo is renamed and the new table is not made yet; the catch then
            // renames the old table back, so a refused create loses no contacts.
            bool tableRenamed = false;
            try
            {
                // Only custom columns can be renamed; for a built-in row or no selection the
                // method does nothing and shows no message.
                if (SelectedContactsColumn != null && SelectedContactsColumn.isedit)
                {
                    // The check runs before the dialog opens, so a leftover temp table stops the
                    // edit before the user types anything.
                    if (!DbCheck())
                    {
                        return;
                    }
                    // The dialog starts with the current name and phone flag, so confirming it
                    // unchanged leads to the early return further down.
                    GlobalEdit ge = new GlobalEdit(SelectedContactsColumn.name, SelectedContactsColumn.isphonecolumn);
                    ge.Owner = App.Current.MainWindow;
                    if (ge.ShowDialog() == true)
                    {
                        var content = ge.content.Replace(" ", "");
                        var isphonecolumn = ge.isphonecolumn;
                        string sql = string.Empty;
                        DataTable dt = new DataTable();
                        List<string> SystemSql = new List<string> { "id", "groupid", "userid", "name", "phone", "remark", "smartphoneisowncreate", "hmdtype", "importdatetime", "dialtime", "dialstate", "talkstate" };

                        if (!ColumnsCheck(content))
                        {
                            return;
                        }
                        // The selected row is excluded by id, so keeping the same name passes,
                        // while taking another column's name in any case is refused.
                        if (ContactsColumnList.Any(t => t.id != SelectedContactsColumn.id && t.name.ToLower() == content.ToLower()))
                        {
                            DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("shuxing")} [{content}] {CommonExcute.GetStringByName("yicunzai")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            return;
                        }
                        // The log entry is written before any database change, so it appears even
                        // if a later step fails.
                        CommonExcute.WriteLog($"联系人自定义列操作 [修改] [{SelectedContactsColumn.name}] -> [{content}]");
                        // The phonecolumns change is keyed on the new name and made before the
                        // table rebuild. The count query avoids inserting a second row for a name
                        // already listed. This change is not reverted if the rebuild later fails.
                        if (isphonecolumn)
                        {
                            sql = $@"select count(*) from phonecolumns where columnname = '{content}'";
                            dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                            int r = Convert.ToInt32(dt.Rows[0][0]);
                            if (r == 0)
                            {
                                sql = $@"insert into phonecolumns(columnname) values('{content}')";
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sql);
                                }
                            }
                        }
                        else
                        {
                            sql = $@"delete from phonecolumns where columnname = '{content}'";
                            if (Global.ProgramType != PType.Local)
                            {
                                Global.LanDBCommon.ExecuteSql(sql);
                            }
                            else
                            {
                                SQLiteCommon.ExecuteSql(sql);
                            }
                        }
                        // An exact, case-sensitive match here means the name did not change, so
                        // only the phone flag was updated and no rebuild is needed. A case-only
                        // change such as "abc" to "ABC" does not match and goes on to rebuild the
                        // table.
                        if (ContactsColumnList.Any(t => t.name == content))
                        {
                            Init();
                            return;
                        }
                        // This refuses system display texts exactly and real column names ignoring
                        // case, such as "groupid". It runs after the phonecolumns update above,
                        // which stays in place when this message is shown.
                        if (SystemList.Any(t => t == content) || ContactsColumnList.Any(t => t.name == content) || SystemSql.Any(t => t.ToLower() == content.ToLower()))
                        {
                            DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("shuxing")} [{content}] {CommonExcute.GetStringByName("yicunzai")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            return;
                        }

                        //修改表名，新建同名表
                        sql = $@"alter table contactsinfo rename to contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        // The flag is set only after the rename has succeeded. If the rename
                        // itself throws, the catch restores nothing because contactsinfo still
                        // exists.
                        tableRenamed = true;
                        List<string> ls = new List<string>();
                        string oldColumn = string.Empty;
                        // This loop turns display texts back into stored names by changing the
                        // ContactsColumn objects inside ContactsColumnList; the Init call at the
                        // end rebuilds them. It collects every column in list order and puts the
                        // new name at the selected column's position. oldColumn keeps the stored
                        // name so the copy step can read the old data.
                        foreach (ContactsColumn cc in ContactsColumnList)
                        {
                            if (cc.name == CommonExcute.GetStringByName("xinming"))
                            {
                                cc.name = "name";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("dianhua"))
                            {
                                cc.name = "phone";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("beizhu"))
                            {
                                cc.name = "remark";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("daorushijian"))
                            {
                                cc.name = "importdatetime";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("heimingdan"))
                            {
                                cc.name = "hmdtype";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("zuijinlianxishijian"))
                            {
                                cc.name = "dialtime";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("bodazhuangtai"))
                            {
                                cc.name = "dialstate";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("jietongzhuangtai"))
                            {
                                cc.name = "talkstate";
                            }
                            if (cc.id != SelectedContactsColumn.id)
                            {
                                ls.Add(cc.name);
                            }
                            else
                            {
                                oldColumn = cc.name;
                                ls.Add(content);
                            }
                        }
                        // The SQLite form declares every listed column as text after id and
                        // groupid. For example, ls = [name, phone, xyz] gives "name text, phone
                        // text, xyz text".
                        sql = $@"create table contactsinfo(
                                                  id integer primary key autoincrement,
                                                  groupid integer,
                                                  {string.Join(" text, ", ls)} text
                                                          );";
                        // The LAN form uses varchar(100) for every column except remark, which is
                        // text. It also adds userid and smartphoneisowncreate, which the copy
                        // below reads by name from the old table.
                        if (Global.ProgramType == PType.LAN)
                        {
                            string fields = string.Empty;
                            foreach (string element in ls)
                            {
                                if (element == "remark")
                                {
                                    fields += element + " text, ";
                                }
                                else
                                {
                                    fields += element + " varchar(100), ";
                                }
                            }
                            sql = $@"create table contactsinfo(
                                          id integer AUTO_INCREMENT primary key,
                                          groupid integer,
                                          userid integer,
                                          {fields}
                                          smartphoneisowncreate tinyint(1)
                                               );";
                        }
                        // A non-Local type other than LAN sends the SQLite form of the statement
                        // to LanDBCommon.
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        //查询列字段，转移无变化的数据
                        sql = $@"select * from contactsinfo where 1 = 0";
                        DataTable dt2 = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        // SQLite reports a refused create (a keyword as column name) only by an
                        // empty read here; the shared database throws at the create itself.
                        if (dt2.Columns.Count == 0)
                        {
                            throw new Exception($"create table contactsinfo failed for column [{content}]");
                        }
                        // From here on the new table exists, so a later failure is only logged and
                        // nothing is renamed back. contactsinfo_temp then stays, and DbCheck
                        // blocks later edits and deletes.
                        tableRenamed = false;
                        List<string> ls1 = new List<string>();
                        List<string> ls2 = new List<string>();
                        // The schema read supplies the copy's column lists. id is left out, so
                        // rows get fresh ids from the new table's autoincrement column. The
                        // renamed column reads from its old name: renaming abc to xyz copies `abc`
                        // into `xyz`, and every other column copies to itself.
                        foreach (DataColumn item in dt2.Columns)
                        {
                            if (item.ColumnName.ToLower() != "id")
                            {
                                ls1.Add("`" + item.ColumnName + "`");
                                if (item.ColumnName == content)
                                {
                                    ls2.Add("`" + oldColumn + "`");
                                }
                                else
                                {
                                    ls2.Add("`" + item.ColumnName + "`");
                                }
                            }
                        }
                        // The backtick quoting is accepted by both SQLite and MySQL-style
                        // databases, so one statement serves both modes.
                        sql = $@"insert into contactsinfo({string.Join(",", ls1)}) select {string.Join(",", ls2)} from contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        sql = $@"drop table contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }

                        // The catalog keeps the same id and only its name changes, so the next
                        // Init shows the renamed column in the same place.
                        sql = $@"update contactscolumn set name = '{content}' where id = {SelectedContactsColumn.id}";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        Init();
                    }
                }
            }
            catch (Exception ex)
            {
                // When tableRenamed is still true the new contactsinfo was never created, so the
                // old table can take its name back and no contacts are lost. Reloading then shows
                // the unchanged columns again.
                CommonExcute.WriteException(ex);
                if (tableRenamed)
                {
                    string sql = "alter table contactsinfo_temp rename to contactsinfo";
                    if (Global.ProgramType != PType.Local)
                    {
                        Global.LanDBCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    Init();
                }
            }
        }

        /// <summary>
        /// 移除列，需要改动原表结构
        /// </summary>
        private void Delete()
        {
            try
            {
                // Unlike Edit, there is no isedit check here, so a built-in column can be selected
                // and removed too, after the same confirmation.
                if (SelectedContactsColumn != null)
                {
                    if (!DbCheck())
                    {
                        return;
                    }
                    // Continuing needs an explicit Yes; any other answer returns with nothing
                    // changed.
                    if (DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("tishi7")} [{SelectedContactsColumn.name}] ,{CommonExcute.GetStringByName("shanchuhougailieshujuhuilikeshanchuwufahuifu")}? ", CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo, MessageType.Question) == MessageBoxResult.Yes)
                    {
                        CommonExcute.WriteLog($"联系人自定义列操作 [删除] [{SelectedContactsColumn.name}]");
                        //修改表名，新建同名表
                        string sql = $@"alter table contactsinfo rename to contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        List<string> ls = new List<string>();
                        // This uses the same reverse mapping as Edit, but the selected column is
                        // left out of ls. The new table therefore lacks it, and its data is not
                        // copied.
                        foreach (ContactsColumn cc in ContactsColumnList)
                        {
                            if (cc.name == CommonExcute.GetStringByName("xinming"))
                            {
                                cc.name = "name";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("dianhua"))
                            {
                                cc.name = "phone";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("beizhu"))
                            {
                                cc.name = "remark";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("daorushijian"))
                            {
                                cc.name = "importdatetime";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("heimingdan"))
                            {
                                cc.name = "hmdtype";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("zuijinlianxishijian"))
                            {
                                cc.name = "dialtime";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("bodazhuangtai"))
                            {
                                cc.name = "dialstate";
                            }
                            else if (cc.name == CommonExcute.GetStringByName("jietongzhuangtai"))
                            {
                                cc.name = "talkstate";
                            }
                            if (cc.id != SelectedContactsColumn.id)
                            {
                                ls.Add(cc.name);
                            }
                        }
                        // The table shapes match those in Edit: text columns for SQLite,
                        // varchar(100) with remark as text plus userid and smartphoneisowncreate
                        // for LAN.
                        sql = $@"create table contactsinfo(
                        id integer primary key autoincrement,
                        groupid integer,
                        {string.Join(" text, ", ls)} text
                    );  ";
                        if (Global.ProgramType == PType.LAN)
                        {
                            string fields = string.Empty;
                            foreach (string element in ls)
                            {
                                if (element == "remark")
                                {
                                    fields += element + " text, ";
                                }
                                else
                                {
                                    fields += element + " varchar(100), ";
                                }
                            }
                            sql = $@"create table contactsinfo(
                                     id integer AUTO_INCREMENT primary key,
                                     groupid integer,
                                     userid integer,
                                     {fields}
                                     smartphoneisowncreate tinyint(1)
                                 );  ";
                        }
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        //查询列字段，转移无变化的数据
                        sql = $@"select * from contactsinfo where 1 = 0";
                        DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        List<string> ls1 = new List<string>();
                        List<string> ls2 = new List<string>();
                        // The source and target lists are the same here because no column is
                        // renamed. Each column still present in the new table copies to itself,
                        // and id again gets new values.
                        foreach (DataColumn item in dt.Columns)
                        {
                            if (item.ColumnName.ToLower() != "id")
                            {
                                ls1.Add("`" + item.ColumnName + "`");
                                ls2.Add("`" + item.ColumnName + "`");
                            }
                        }
                        sql = $@"insert into contactsinfo({string.Join(",", ls1)}) select {string.Join(",", ls2)} from contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        sql = $@"drop table contactsinfo_temp";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }

                        // Catalog rows are removed only after the data copy and drop, so a failure
                        // earlier leaves the column listed.
                        sql = $@"delete from contactscolumn where id = {SelectedContactsColumn.id}";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        // This matches by the selected row's current name. For a built-in column,
                        // the loop above may have reset that name to its stored form.
                        sql = $@"delete from phonecolumns where columnname = '{SelectedContactsColumn.name}'";
                        if (Global.ProgramType != PType.Local)
                        {
                            Global.LanDBCommon.ExecuteSql(sql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(sql);
                        }
                        // Reloading restores display texts and drops the removed row from the
                        // list.
                        Init();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
