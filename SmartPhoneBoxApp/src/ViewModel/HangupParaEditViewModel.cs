/*
 * Holds one hang-up parameter row (ID, State, Content) for an edit dialog and writes it to the
 * SQLite table recognhanguppara. The Type field decides whether Save updates the row with this ID
 * or inserts a new row. EditForm is the dialog that Save closes with DialogResult true once a row
 * is written. Neither field is assigned in this class, so both must be set before Save runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class HangupParaEditViewModel : ViewModelBase, INavigate
    {
        public HangupParaEditViewModel()
        {
            // Save only starts a background task, so the command returns at once.
            SaveCommand = new RelayCommand(() =>
            {
                Save();
            });
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public EditType Type;
        /// <summary>
        /// 编辑窗体
        /// </summary>
        public HangupParaEdit EditForm;

        private int id;
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        private string state;
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                RaisePropertyChanged("State");
            }
        }

        private string content;
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        public void Save()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaibaocun");

                    // If either field is blank, nothing is written and no message is shown; the
                    // dialog stays open and finally clears the busy flag.
                    if (!string.IsNullOrWhiteSpace(Content) && !string.IsNullOrWhiteSpace(State))
                    {
                        string sql = string.Empty;
                        bool isExists = false;
                        // Line breaks in Content become commas, so multi-line keyword text is
                        // stored on one line. Single quotes are doubled so they stay inside the
                        // SQL string literal. For example, "a" plus a newline plus "it's" becomes
                        // "a,it''s", which stores a,it's.
                        string safeContent = Content.Replace("\r\n", ",").Replace("'", "''");
                        string safeState = State.Replace("'", "''");
                        // A Type other than Modify or Add leaves isExists false, which shows the
                        // save-failed message.
                        if (Type == EditType.Modify)
                        {
                            // An update that matches no row returns 0 and counts as a failure.
                            sql = $"update recognhanguppara set content = '{safeContent}',state = '{safeState}' where id = {ID}";
                            isExists = SQLiteCommon.ExecuteSql(sql) > 0;
                        }
                        else if (Type == EditType.Add)
                        {
                            sql = $"insert into recognhanguppara(content,state) values('{safeContent}','{safeState}')";
                            isExists = SQLiteCommon.ExecuteSql(sql) > 0;
                        }
                        if (isExists)
                        {
                            // Config.InitHangupPara runs first, then setting DialogResult to true
                            // closes the modal dialog and tells the caller to reload.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Config.InitHangupPara();
                                EditForm.DialogResult = true;
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"),
                                                         CommonExcute.GetStringByName("cuowu"),
                                                         MessageBoxButton.OK, MessageType.Error);
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is shown to the user and also logged; the dialog stays
                    // open for another attempt.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogWindow.ShowMessage(ex.Message,
                                                 CommonExcute.GetStringByName("cuowu"),
                                                 MessageBoxButton.OK, MessageType.Error);
                    });
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Always allows navigating away.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            bool isDeviceConnected = Global.IsDeviceConnected;
        }
    }
}
