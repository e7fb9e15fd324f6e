using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// View model for the hmdmanage table: a filtered, paged list of numbers with add, edit,
    /// delete, Excel import and export. Every read and write goes to the LAN database when
    /// Global.ProgramType is PType.LAN, otherwise to SQLite.
    /// </summary>
    public class HmdManageViewModel : ViewModelBase
    {
        private string phoneNumber;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            // Spaces are stripped, so "138 0013" is stored and searched as "1380013". Null is kept
            // as null.
            set
            {
                if(value != null)
                {
                    value = value.Replace(" ", "");
                }
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }
        private ObservableCollection<HmdManageModel> hmdManageList;

        public ObservableCollection<HmdManageModel> HmdManageList
        {
            get { return hmdManageList; }
            set
            {
                hmdManageList = value;
                RaisePropertyChanged("HmdManageList");
            }
        }

        private HmdManageModel selectedHmdManage;

        public HmdManageModel SelectedHmdManage
        {
            get { return selectedHmdManage; }
            set
            {
                selectedHmdManage = value;
                RaisePropertyChanged("SelectedHmdManage");
            }
        }

        private ObservableCollection<KeyValueInfo> typeList;

        public ObservableCollection<KeyValueInfo> TypeList
        {
            get { return typeList; }
            set
            {
                typeList = value;
                RaisePropertyChanged("TypeList");
            }
        }

        private KeyValueInfo selectedType;

        public KeyValueInfo SelectedType
        {
            get { return selectedType; }
            // Setting a non-null type starts a new search, which also resets paging to page 1.
            // Setting null stores it without searching.
            set
            {
                selectedType = value;
                if (value != null)
                {
                    Search();
                }
                RaisePropertyChanged("SelectedType");
            }
        }

        /// <summary>
        /// The type list is built only once. Later calls do nothing, so they neither reset the
        /// selection nor search again. Selecting the first entry here runs the initial search.
        /// </summary>
        public void Init()
        {
            if (TypeList == null)
            {
                var typeList = new List<KeyValueInfo>();
                typeList.Add(new KeyValueInfo()
                {
                    key = CommonExcute.GetStringByName("huru"),
                    value = "0"
                });
                typeList.Add(new KeyValueInfo()
                {
                    key = CommonExcute.GetStringByName("huchu"),
                    value = "1"
                });
                TypeList = new ObservableCollection<KeyValueInfo>(typeList);
                SelectedType = TypeList.FirstOrDefault();
            }
        }

   
        public HmdManageViewModel()
        {
            this.CommandSearch = new RelayCommand(Search);
            this.CommandAdd = new RelayCommand(Add);
            this.CommandEdit = new RelayCommand(Edit);
            this.CommandDelete = new RelayCommand(Delete);
            this.CommandImport = new RelayCommand(Import);
            this.CommandExport = new RelayCommand(Export);
            this.CommandUpPage = new RelayCommand(UpPage);
            this.CommandDownPage = new RelayCommand(DownPage);
            this.CommandSelectAll = new RelayCommand(SelectAll);
            this.CommandSelectUnAll = new RelayCommand(SelectUnAll);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public ICommand CommandSearch { get; set; }

        /// <summary>
        /// 新增
        /// </summary>
        public ICommand CommandAdd { get; set; }

        /// <summary>
        /// 修改
        /// </summary>
        public ICommand CommandEdit { get; set; }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand CommandDelete { get; set; }


        /// <summary>
        /// 导入
        /// </summary>
        public ICommand CommandImport { get; set; }


        /// <summary>
        /// 导出
        /// </summary>
        public ICommand CommandExport { get; set; }


        /// <summary>
        /// 上一页
        /// </summary>
        public ICommand CommandUpPage { get; set; }


        /// <summary>
        /// 下一页
        /// </summary>
        public ICommand CommandDownPage { get; set; }


        /// <summary>
        /// 全选
        /// </summary>
        public ICommand CommandSelectAll { get; set; }


        /// <summary>
        /// 全消
        /// </summary>
        public ICommand CommandSelectUnAll { get; set; }

        /// <summary>
        /// 查询条件
        /// </summary>
        public List<string> WhereList { get; set; }

        /// <summary>
        /// 查询条件内容
        /// </summary>
        public string WhereContent { get; set; }

        /// <summary>
        /// Doubles single quotes so a value stays inside a '...' literal, e.g. a'b becomes a''b.
        /// Null is returned as null, and string.Format then writes it as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public void Edit()
        {
            if (SelectedHmdManage != null)
            {
                GlobalEdit editWindow = new GlobalEdit(CommonExcute.GetStringByName("xiugai"), CommonExcute.GetStringByName("haoma"), SelectedHmdManage.PhoneNumber);
                editWindow.Owner = Application.Current.MainWindow;
                if (editWindow.ShowDialog() == true)
                {
                    string UpdateContent = editWindow.content;
                    // The ID is written without quotes.
                    string UpdateSql = string.Format("update hmdmanage set `phonenumber`='{0}' where `id` = {1}", EscapeSql(UpdateContent), SelectedHmdManage.ID);
                    if (Global.ProgramType == PType.LAN)
                    {
                        Global.LanDBCommon.ExecuteSql(UpdateSql);
                    }
                    else
                    {
                        SQLiteCommon.ExecuteSql(UpdateSql);
                    }
                    // Search runs on a background task, so Global.InitHmdManage starts before the
                    // list has reloaded. Every write path here calls both.
                    Search();
                    Global.InitHmdManage();
                }
            }
        }


        /// <summary>
        /// 新增
        /// </summary>
        private void Add()
        {
            GlobalEdit editWindow = new GlobalEdit(CommonExcute.GetStringByName("tianjia"), CommonExcute.GetStringByName("haoma"), "");
            editWindow.Owner = Application.Current.MainWindow;
            if (editWindow.ShowDialog() == true)
            {
                string Content = editWindow.content;
                // With no type selected, the type is written as an empty string.
                string InsertSql = string.Format("insert into hmdmanage(`phonenumber`,`type`) values('{0}','{1}')", EscapeSql(Content), SelectedType?.value);
                if (Global.ProgramType == PType.LAN)
                {
                    Global.LanDBCommon.ExecuteSql(InsertSql);
                }
                else
                {
                    SQLiteCommon.ExecuteSql(InsertSql);
                }
                Search();
                Global.InitHmdManage();
            }
        }


        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            if (HmdManageList != null)
            {
                var delDatas = HmdManageList.Where(t => t.IsCheck).ToList();
                // This check keeps an empty "in()" list out of the SQL.
                if (delDatas.Count > 0)
                {
                    if(DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi20"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        var idList = new List<string>();
                        foreach(var item in delDatas)
                        {
                            idList.Add(item.ID);
                        }
                        // IDs are joined without quotes, e.g. "in(3,7,12)".
                        var DelSql = string.Format("delete from hmdmanage where id in({0})", string.Join(",", idList));
                        if (Global.ProgramType == PType.LAN)
                        {
                            Global.LanDBCommon.ExecuteSql(DelSql);
                        }
                        else
                        {
                            SQLiteCommon.ExecuteSql(DelSql);
                        }
                        Search();
                        Global.InitHmdManage();
                    }
                }
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void Import()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls;*.xlsx";
                if (fileDialog.ShowDialog() == true)
                {
                     // The file is read and the database written on a worker task. Message boxes
                     // go through the Dispatcher because they must be shown on the UI thread.
                     // IsBusy is reset in finally, also after the early returns.
                     Task.Factory.StartNew(() =>
                     {
                         try
                         {
                             IsBusy = true;
                             BusyContent = CommonExcute.GetStringByName("zhengzaidaoru");
                             //打开excel表格
                             var dt = CommonExcute.ExcelToDataTable(fileDialog.FileName);
                             if(dt == null)
                             {
                                 Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi17"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                 });
                                 return;
                             }
                             // The number column is found by its localized header, so the sheet
                             // must use the header text of the current language. Export writes the
                             // same header.
                             if(!dt.Columns.Contains(CommonExcute.GetStringByName("haoma")))
                             {
                                 Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("daorushibai")}\r\n{CommonExcute.GetStringByName("meiyouzhaodao")}[{CommonExcute.GetStringByName("haoma")}]{CommonExcute.GetStringByName("lie")}", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                 });
                                 return;
                             }
                             // Import needs a selected type, which Init sets. All imported rows
                             // get this one type.
                             var type = SelectedType.value;
                             var execSqlList = new List<List<string>>();
                             var recordList = new List<string>();

                             int records = 0;
                             foreach (DataRow row in dt.Rows)
                             {
                                 // The flush test runs before a row is added, so each batch holds
                                 // 1001 rows. For example, 2500 rows give batches of 1001, 1001
                                 // and 498. An empty sheet gives no batch and no insert, but the
                                 // list is still refreshed.
                                 if(records > 1000)
                                 {
                                     execSqlList.Add(recordList);
                                     recordList = new List<string>();
                                     records = 0;
                                 }
                                 recordList.Add($"('{EscapeSql(row[CommonExcute.GetStringByName("haoma")].ToString())}','{type}')");
                                 records++;
                             }
                             if(recordList.Count>0)
                             {
                                 execSqlList.Add(recordList);
                                 recordList = new List<string>();
                             }
                             var SQL = string.Empty;
                             foreach (var item in execSqlList)
                             {
                                 // One multi-row insert per batch, each sent as its own ExecuteSql
                                 // call.
                                 SQL = string.Format("insert into hmdmanage(`phonenumber`,`type`) values {0}", string.Join(",", item));
                                 if (Global.ProgramType == PType.LAN)
                                 {
                                     Global.LanDBCommon.ExecuteSql(SQL);
                                 }
                                 else
                                 {
                                     SQLiteCommon.ExecuteSql(SQL);
                                 }
                             }
                             Search();
                             Global.InitHmdManage();
                         }
                         catch (Exception ex)
                         {
                             CommonExcute.WriteException(ex);
                         }
                         finally 
                         {
                             IsBusy = false;                             
                         }

                     });
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            try
            {
                // Export runs only while the current page shows at least one row.
                if (HmdManageList?.Count > 0)
                {
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                    fileDialog.DefaultExt = "xls";
                    if (fileDialog.ShowDialog() == true)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                IsBusy = true;
                                BusyContent = CommonExcute.GetStringByName("zhengzaidaochu");
                                //当前查询条件下的全部号码，列名与导入相同
                                var sql = $"select phonenumber from hmdmanage {WhereContent}";
                                // The filter is the WhereContent of the last Search, so a phone
                                // number typed but not yet searched is not applied.
                                var dt = Global.ProgramType == PType.LAN ? Global.LanDBCommon.GetDataTable(sql) : SQLiteCommon.GetDataTableBySql(sql);
                                dt.Columns[0].ColumnName = CommonExcute.GetStringByName("haoma");
                                CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                            finally
                            {
                                IsBusy = false;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private int currPage;

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrPage
        {
            get { return currPage; }
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }

        private int totalPage;

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }

        /// <summary>
        /// 每页数量 默认40
        /// </summary>
        public int PageSize { get { return pageSize; } set { pageSize = value; RaisePropertyChanged("PageSize"); } }

        private int pageSize = 40;
        /// <summary>
        /// 记录数
        /// </summary>
        private int dataCount;

        /// <summary>
        /// 记录数
        /// </summary>
        public int DataCount
        {
            get { return dataCount; }
            set
            {
                dataCount = value;
                RaisePropertyChanged("DataCount");
            }
        }

        /// <summary>
        /// Page moves keep the current WhereContent and run the query on a task. Only the exception
        /// message is logged.
        /// </summary>
        private void UpPage()
        {
            try
            {
                if (CurrPage > 1)
                {
                    CurrPage -= 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        private void DownPage()
        {
            try
            {
                if (TotalPage > CurrPage)
                {
                    CurrPage += 1;
                    Query();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            if (HmdManageList != null)
            {
                foreach (var item in HmdManageList)
                {
                    item.IsCheck = true;
                }
                // A new collection instance is assigned so the HmdManageList change notification
                // fires and the bound list re-reads every item's IsCheck.
                HmdManageList = new ObservableCollection<HmdManageModel>(HmdManageList);
            }
        }

        /// <summary>
        /// 全消
        /// </summary>
        private void SelectUnAll()
        {
            if (HmdManageList != null)
            {
                foreach (var item in HmdManageList)
                {
                    item.IsCheck = false;
                }
                HmdManageList = new ObservableCollection<HmdManageModel>(HmdManageList);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Search()
        {
            // The filter is rebuilt from scratch on each call, so an empty filter means all rows.
            // WhereContent is either empty or starts with a space, so it can follow the table name
            // directly.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IsBusy = true;
                    BusyContent = CommonExcute.GetStringByName("zhengzaichaxun");
                    WhereList = new List<string>();
                    WhereContent = string.Empty;

                    if (SelectedType != null)
                    {
                        WhereList.Add(string.Format("type = '{0}'", EscapeSql(SelectedType.value)));
                    }
                    if (!string.IsNullOrWhiteSpace(PhoneNumber))
                    {
                        WhereList.Add(string.Format("phonenumber like '%{0}%'", EscapeSql(PhoneNumber)));
                    }
                    if (WhereList.Count > 0)
                    {
                        WhereContent = string.Format(" where {0}", string.Join(" and ", WhereList));
                    }
                    InitQuery();
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });
            
        }

        private void InitQuery()
        {
            try
            {
                // The count is loaded first because UpdatePage resets CurrPage to 1. Query(false)
                // then runs synchronously, since this already runs on a task, so the page loaded
                // matches the new count.
                UpdatePage();
                Query(false);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void UpdatePage()
        {
            try
            {
                var sqlCount = $"select count(*) from hmdmanage  {WhereContent} ";
                var countTable = Global.ProgramType == PType.LAN ? Global.LanDBCommon.GetDataTable(sqlCount) : SQLiteCommon.GetDataTableBySql(sqlCount);
                var tmpDataCount = Convert.ToInt32(countTable.Rows[0][0]);
                DataCount = tmpDataCount;
                // Ceiling division: 85 rows at 40 per page give 2 pages plus 1 for the remainder,
                // 3 in all. Zero rows still give one page, so CurrPage 1 and offset 0 stay valid.
                TotalPage = tmpDataCount / PageSize;
                if (tmpDataCount % PageSize != 0)
                {
                    TotalPage = TotalPage + 1;
                }
                if (TotalPage == 0)
                {
                    TotalPage = 1;
                }
                CurrPage = 1;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        /// <summary>
        /// 查询
        /// </summary>
        private void Query(bool isTask = true)
        {
            try
            {
                if (isTask)
                {
                    Task.Factory.StartNew(QueryExcute);
                }
                else
                {
                    QueryExcute();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        private void QueryExcute()
        {
            try
            {
                var resList = new List<HmdManageModel>();
                // The offset is (CurrPage - 1) * PageSize, so page 3 at 40 per page gives "limit
                // 80,40". A changed PageSize takes effect here, but TotalPage keeps its old value
                // until the next Search.
                var sql = $"select * from hmdmanage  {WhereContent} limit {(CurrPage - 1) * PageSize},{PageSize}";
                var table = Global.ProgramType == PType.LAN ? Global.LanDBCommon.GetDataTable(sql) : SQLiteCommon.GetDataTableBySql(sql);
                foreach (DataRow dr in table.Rows)
                {
                    var hmdModel = new HmdManageModel();
                    hmdModel.ID = dr["id"].ToString();
                    hmdModel.PhoneNumber = dr["phonenumber"].ToString();
                    hmdModel.Type = dr["type"].ToString();
                    // Only "0" maps to the "huru" label. Any other type value shows the "huchu"
                    // label.
                    hmdModel.TypeContent = hmdModel.Type == "0" ? CommonExcute.GetStringByName("huru") : CommonExcute.GetStringByName("huchu");
                    resList.Add(hmdModel);
                }
                // The list is replaced, so every IsCheck starts as false.
                HmdManageList = new ObservableCollection<HmdManageModel>(resList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string busyContent;

        public string BusyContent
        {
            get
            {
                return busyContent;
            }
            set
            {
                busyContent = value;
                RaisePropertyChanged("BusyContent");
            }
        }
    }
}
