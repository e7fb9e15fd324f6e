using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 任务提醒列表: all rows of taskremind (CommonExcute.GetTaskRemindList), shown page by page.
    /// Adding and editing go through TaskRemindEdit; every change reloads Global's list that the
    /// reminder listener reads.
    /// </summary>
    public class TaskRemindViewModel : ViewModelBase
    {
        private List<TaskRemindModel> allList = new List<TaskRemindModel>();
        private List<TaskRemindModel> taskRemindList;
        private TaskRemindModel selectedTaskRemind;
        private string diyPhone;
        private int currPage = 1;
        private int totalPage = 1;
        private int pageSize = 40;
        private int dataCount;

        public TaskRemindViewModel()
        {
            // An empty number opens the dialog without a preset phone.
            CommandAdd = new RelayCommand(() => Add(string.Empty));
            CommandEdit = new RelayCommand(Edit);
            CommandDelete = new RelayCommand(Delete);
            CommandSearch = new RelayCommand(Search);
            // Paging past either end is ignored by ShowPage's range check, so these buttons do
            // nothing at page 1 or at the last page.
            CommandUpPage = new RelayCommand(() => ShowPage(CurrPage - 1));
            CommandDownPage = new RelayCommand(() => ShowPage(CurrPage + 1));
        }

        public ICommand CommandAdd { get; set; }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandDelete { get; set; }
        public ICommand CommandSearch { get; set; }
        public ICommand CommandUpPage { get; set; }
        public ICommand CommandDownPage { get; set; }

        /// <summary>
        /// Both window constructors set it, so the list is reloaded each time the window opens; a
        /// non-blank number is added as a new reminder once the window has loaded.
        /// </summary>
        public string DiyPhone
        {
            get { return diyPhone; }
            set
            {
                diyPhone = value;
                // Any assignment reloads from the database, even one that repeats the current
                // value.
                Search();
            }
        }

        /// <summary>
        /// 新增提醒
        /// </summary>
        public void Add(string phone)
        {
            try
            {
                TaskRemindEdit form = new TaskRemindEdit(null, phone) { Owner = Application.Current.MainWindow };
                if (form.ShowDialog() == true)
                {
                    // Global's list is what the reminder listener reads, so it is reloaded as well
                    // as this view. Otherwise the listener would keep the old rows.
                    Global.InitTaskRemindList();
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 编辑选中提醒
        /// </summary>
        public void Edit()
        {
            try
            {
                if (SelectedTaskRemind == null) return;
                TaskRemindEdit form = new TaskRemindEdit(SelectedTaskRemind) { Owner = Application.Current.MainWindow };
                //"重新提醒"后直接关闭时对话框返回false，也要重新加载监听的列表
                form.ShowDialog();
                Global.InitTaskRemindList();
                Search();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Delete()
        {
            try
            {
                if (SelectedTaskRemind == null) return;
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Question) == MessageBoxResult.OK)
                {
                    // Global's list is reloaded after the delete, so the removed reminder no
                    // longer reaches the listener.
                    SQLiteCommon.ExecuteSql("delete from taskremind where id = @id", new SQLiteParameter("@id", SelectedTaskRemind.ID));
                    Global.InitTaskRemindList();
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 查询，回到第一页
        /// </summary>
        public void Search()
        {
            // The empty filter loads every row. Paging then works in memory on allList.
            allList = CommonExcute.GetTaskRemindList("");
            DataCount = allList.Count;
            // This is ceiling division with at least one page. At size 40, 0 rows give 1 page, 40
            // rows give 1, and 41 rows give 2.
            TotalPage = Math.Max(1, (DataCount + PageSize - 1) / PageSize);
            // The view always returns to page 1, because the old page number may now exceed
            // TotalPage.
            ShowPage(1);
        }

        private void ShowPage(int page)
        {
            // Out-of-range requests are dropped, which keeps CurrPage within 1..TotalPage.
            if (page < 1 || page > TotalPage) return;
            CurrPage = page;
            // Page 3 at size 40 skips 80 rows and takes rows 81–120, or fewer on the last page.
            TaskRemindList = allList.Skip((page - 1) * PageSize).Take(PageSize).ToList();
        }

        public List<TaskRemindModel> TaskRemindList
        {
            get { return taskRemindList; }
            set
            {
                taskRemindList = value;
                RaisePropertyChanged("TaskRemindList");
            }
        }

        public TaskRemindModel SelectedTaskRemind
        {
            get { return selectedTaskRemind; }
            set
            {
                selectedTaskRemind = value;
                RaisePropertyChanged("SelectedTaskRemind");
            }
        }

        public int CurrPage
        {
            get { return currPage; }
            set
            {
                currPage = value;
                RaisePropertyChanged("CurrPage");
            }
        }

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
        /// Set from the page-size box; 0 would divide by zero, so values below 1 count as 1.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                // TotalPage is only recomputed by Search, which applies the new size.
                pageSize = Math.Max(1, value);
                RaisePropertyChanged("PageSize");
            }
        }

        public int DataCount
        {
            get { return dataCount; }
            set
            {
                dataCount = value;
                RaisePropertyChanged("DataCount");
            }
        }
    }
}
