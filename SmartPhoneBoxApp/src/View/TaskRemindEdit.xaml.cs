/*
 * Edit window for a task reminder that passes an optional existing model to the view model before
 * Init and then fills in the phone number. For LAN users who may not see hidden numbers and are
 * not admins, the number is looked up in the contacts table and replaced by its hidden form when
 * the matching contact was not created by this program. The view model gets a reference to this
 * window after Init.
 */
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// TaskRemindEdit.xaml 的交互逻辑
    /// </summary>
    public partial class TaskRemindEdit : Window
    {
        private TaskRemindEditViewModel _viewModel;

        private TaskRemindEdit()
        {
            InitializeComponent();

            _viewModel = this.DataContext as TaskRemindEditViewModel;

            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;

            _viewModel.Init();
            // _view is set after Init, so Init runs without a reference to the window.
            _viewModel._view = this;
        }

        public TaskRemindEdit(TaskRemindModel model = null, string diyPhone = "")
        {
            InitializeComponent();

            _viewModel = this.DataContext as TaskRemindEditViewModel;

            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;

            // The model has to be assigned before Init so that Init can see it. A null model is
            // passed through as it is.
            _viewModel.model = model;
            _viewModel.Init();
            _viewModel._view = this;

            if (!string.IsNullOrWhiteSpace(diyPhone))
            {
                //数据从联系人库中获取
                if (Global.ProgramType == PType.LAN && !Global.IsLookHideNumber && !Global.IsAdmin)
                {
                    _viewModel.Phone = diyPhone;
                    // Single quotes are doubled because the number is inserted into SQL text. For
                    // example, O'1 becomes O''1.
                    string safePhone = diyPhone.Replace("'", "''");
                    List<string> oList = new List<string>();
                    // Each column in DiyPhoneColumnsList adds one condition, so with two columns
                    // c1 and c2 the clause becomes (phone = 'x'  or c1 = 'x' or c2 = 'x'). An
                    // empty list leaves only the phone comparison.
                    foreach (var item in GlobalDBList.DiyPhoneColumnsList)
                    {
                        oList.Add(string.Format("{0} = '{1}'", item, safePhone));
                    }
                    string sql = string.Format("select * from contactsinfo where (phone = '{0}' {1})", safePhone, oList.Count > 0 ? " or " + string.Join(" or ", oList) : "");

                    if (!Global.IsAdmin)
                    {
                        // Replaces the query with one that also keeps only rows whose userid is
                        // the login user's ID, or rows that match the UserMember condition when
                        // that is not blank.
                        sql = $"select * from contactsinfo where (phone = '{safePhone}' {(oList.Count > 0 ? " or " + string.Join(" or ", oList) : "")}) " +
                            $"and (userid={Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                    }
                    // Uses SQLite when the program type is Local and the LAN database otherwise.
                    DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);

                    // Only the first matching row is checked. Its smartphoneisowncreate value is
                    // compared case-insensitively with "false".
                    if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                    {
                        // IsAutoSet stays true only while the hidden number is assigned, so the
                        // view model can tell this assignment apart from user input.
                        _viewModel.IsAutoSet = true;
                        _viewModel.Phone = CommonExcute.GetHideNumber(diyPhone);
                        _viewModel.IsAutoSet = false;
                    }
                }
                else
                {
                    // All other cases, namely other program types, users allowed to see hidden
                    // numbers, or admins, take the number unchanged.
                    _viewModel.Phone = diyPhone;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }
    }
}
