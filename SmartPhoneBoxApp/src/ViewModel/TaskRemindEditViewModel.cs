/*
 * Backs a dialog for creating or editing one task reminder stored in the SQLite taskremind table.
 * Init fills the bound properties from model, or resets them when model is null, and may mask the
 * phone number. Save runs SaveCheck, copies the properties back into model, then inserts or
 * updates a row and sets the view's DialogResult. RemindAgain clears a reminder's executed state.
 * The Phone and ValuePhone pair keeps the text on screen apart from the number written to the
 * database, so model and _view must be assigned before Init or Save run.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class TaskRemindEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Save sets DialogResult on this field, so a null view raises an exception there, which
        /// the catch in Save logs.
        /// </summary>
        public TaskRemindEdit _view;
        /// <summary>
        /// A null model means a new reminder, and an ID of 0 makes Save insert rather than update.
        /// </summary>
        public TaskRemindModel model;
        #region 属性
        private string name;
        private string excuteDateTime;
        private DateTime remindDateTime;
        private bool isOther = false;
        private bool isDial = false;
        private bool isSendSMS = false;
        private string smsContent;
        private string content;
        private bool isExcute = false;
        private string phone;
        /// <summary>
        /// While true, the Phone setter keeps text containing '*' instead of clearing it; Init sets
        /// it only around the masking assignment.
        /// </summary>
        public bool IsAutoSet = false;
        /// <summary>
        /// Holds the last unmasked number; Save stores this rather than Phone.
        /// </summary>
        private string valuePhone;

        public TaskRemindEditViewModel()
        {
            // No canExecute predicate is passed, so both commands stay enabled and the checks
            // happen inside the methods.
            this.CommandSave = new RelayCommand(Save, false);
            this.CommandRemindAgain = new RelayCommand(RemindAgain, false);
        }

        public ICommand CommandSave { get; set; }
        public ICommand CommandRemindAgain { get; set; }
        #region 事件
        /// <summary>
        /// 重新提醒
        /// </summary>
        private void RemindAgain()
        {
            try
            {
                // Nothing changes unless the user confirms with OK.
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingchongxintixingma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Info, null, 0) == MessageBoxResult.OK)
                {
                    // A reminder whose time has already passed cannot be re-armed, and the
                    // database row is left as it was.
                    if (this.RemindDateTime < DateTime.Now)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tixiangshijianbunengxiaoyudangqianshijian"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                        }));
                        return;
                    }
                    // The bool formats as "False", which clears the executed flag and time for
                    // this row; model must be non-null, which holds when IsExcute was loaded as
                    // true by Init.
                    SQLiteCommon.ExecuteSql(string.Format("update taskremind set isexcute = '{0}',excutedatetime='{1}' where id = {2}", false, string.Empty, model.ID));
                    // Updating the bound state also empties ExcuteState and collapses
                    // RemindAgainEnable through the IsExcute setter.
                    this.IsExcute = false;
                    this.ExcuteDateTime = string.Empty;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            try
            {
                if (SaveCheck())
                {
                    string sql = string.Empty;

                    if (model == null)
                    {
                        model = new TaskRemindModel();
                        // The creation time is set only for a new model, so later edits keep the
                        // original value.
                        model.CreateDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    model.Name = this.Name;
                    // Stored as text, so 2:05 PM is saved as "... 14:05:00"; Init parses it back
                    // with Convert.ToDateTime.
                    model.RemindDateTime = this.RemindDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    model.IsDial = this.IsDial;
                    model.IsSendSMS = this.IsSendSMS;
                    // ValuePhone is used so that a masked display number is not written back.
                    model.Phone = this.ValuePhone;
                    model.SMSContent = this.SMSContent;
                    model.Content = this.Content;
                    if (model.ID == 0)
                    {
                        // Doubling single quotes keeps text such as it's inside the literal as
                        // it''s; only Phone is coalesced from null to empty first.
                        sql = string.Format("insert into taskremind(name,content,reminddatetime,createdatetime,isexcute,isdial,issendsms,phone,smscontent) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')", model.Name.Replace("'", "''"), model.Content.Replace("'", "''"), model.RemindDateTime, model.CreateDateTime, model.IsExcute, model.IsDial, model.IsSendSMS, (model.Phone ?? string.Empty).Replace("'", "''"), model.SMSContent.Replace("'", "''"));
                    }
                    else
                    {
                        // The update leaves isexcute and createdatetime untouched.
                        sql = string.Format("update taskremind set name='{0}',content='{1}',reminddatetime='{2}',isdial='{3}',issendsms='{4}',phone='{5}',smscontent='{6}' where id = {7}", model.Name.Replace("'", "''"), model.Content.Replace("'", "''"), model.RemindDateTime, model.IsDial, model.IsSendSMS, (model.Phone ?? string.Empty).Replace("'", "''"), model.SMSContent.Replace("'", "''"), model.ID);
                    }
                    SQLiteCommon.ExecuteSql(sql);
                    // Setting DialogResult reports success to the view that opened the dialog.
                    this._view.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing one warning and
        /// returning false.
        /// </summary>
        private bool SaveCheck()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tixingmingchengbunengweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                    }));

                    return false;
                }
                // An already executed reminder may keep a past time, so it can still be edited
                // after it has fired.
                if (this.RemindDateTime < DateTime.Now && !this.IsExcute)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tixiangshijianbunengxiaoyudangqianshijian"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                    }));

                    return false;
                }
                // Checks the displayed Phone, so a masked number counts as present.
                if (this.IsDial && string.IsNullOrWhiteSpace(this.Phone))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("dianhuabunengweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                    }));

                    return false;
                }
                if (this.IsSendSMS)
                {
                    if (string.IsNullOrWhiteSpace(this.SMSContent) || string.IsNullOrWhiteSpace(this.Phone))
                    {
                        // When both phone and SMS text are blank, only the phone warning is shown.
                        if (string.IsNullOrWhiteSpace(this.Phone))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("dianhuabunengweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("duanxinneirongbunengweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Warning, null, 0);
                            }));
                        }
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }

            return true;
        }
        #endregion
        #region 方法
        /// <summary>
        /// 界面初始化
        /// </summary>
        public void Init()
        {
            try
            {
                if (model != null)
                {
                    this.Name = model.Name;
                    this.RemindDateTime = Convert.ToDateTime(model.RemindDateTime);
                    this.IsDial = model.IsDial;
                    this.IsSendSMS = model.IsSendSMS;
                    // IsOther is true only when the reminder neither dials nor sends an SMS.
                    this.IsOther = !model.IsDial && !model.IsSendSMS;
                    this.Phone = model.Phone;
                    this.SMSContent = model.SMSContent;
                    this.Content = model.Content;
                    this.IsExcute = model.IsExcute;
                    // The executed time is shown only for reminders marked as executed.
                    if (model.IsExcute)
                    {
                        this.ExcuteDateTime = model.ExcuteDateTime;
                    }
                    else
                    {
                        this.ExcuteDateTime = string.Empty;
                    }

                    // Masking applies only in LAN mode, for users who are not admins and are not
                    // allowed to see hidden numbers.
                    if (Global.ProgramType == PType.LAN && !Global.IsLookHideNumber && !Global.IsAdmin)
                    {
                        string safePhone = (Phone ?? string.Empty).Replace("'", "''");
                        List<string> diyPhoneColumnsList = new List<string>();
                        foreach (string col in GlobalDBList.DiyPhoneColumnsList)
                        {
                            // With extra columns A and B, the filter becomes (phone = 'x' or A =
                            // 'x' or B = 'x').
                            diyPhoneColumnsList.Add($"{col} = '{safePhone}'");
                        }
                        string sql = $"select * from contactsinfo where (phone = '{safePhone}' {(diyPhoneColumnsList.Count > 0 ? " or " + string.Join(" or ", diyPhoneColumnsList) : "")})";
                        if (!Global.IsAdmin)
                        {
                            // Narrows the match to contacts of the logged-in user, or those
                            // matched by the UserMember clause appended as it stands.
                            sql = $"select * from contactsinfo where (phone = '{safePhone}' {(diyPhoneColumnsList.Count > 0 ? " or " + string.Join(" or ", diyPhoneColumnsList) : "")}) and (userid={Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                        }
                        System.Data.DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        // Only the first matching contact decides; the number is masked when its
                        // smartphoneisowncreate value reads "false" in any case.
                        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                        {
                            // IsAutoSet brackets this assignment so the setter keeps a masked
                            // value containing '*', while ValuePhone keeps the real number set a
                            // few lines earlier.
                            IsAutoSet = true;
                            this.Phone = CommonExcute.GetHideNumber(this.Phone);
                            IsAutoSet = false;
                        }
                    }
                }
                else
                {
                    this.Name = string.Empty;
                    // A new reminder starts at the current time, which SaveCheck rejects once the
                    // clock moves on, so a later time has to be chosen.
                    this.RemindDateTime = DateTime.Now;
                    this.IsDial = false;
                    this.IsSendSMS = false;
                    this.IsOther = true;
                    this.Phone = string.Empty;
                    this.SMSContent = string.Empty;
                    this.Content = string.Empty;
                    this.IsExcute = false;
                    this.ExcuteDateTime = string.Empty;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion
        /// <summary>
        /// Each setter raises change notification even when the value is unchanged.
        /// </summary>
        public string Name { get => name; set { name = value; RaisePropertyChanged("Name"); } }
        public string ExcuteDateTime { get => excuteDateTime; set { excuteDateTime = value; RaisePropertyChanged("ExcuteDateTime"); } }
        public DateTime RemindDateTime { get => remindDateTime; set { remindDateTime = value; RaisePropertyChanged("RemindDateTime"); } }
        public bool IsOther
        {
            get => isOther;
            set
            {
                isOther = value;
                RaisePropertyChanged("IsOther");
            }
        }
        public bool IsDial
        {
            get => isDial;
            set
            {
                isDial = value;
                RaisePropertyChanged("IsDial");
                // PhoneEnable is derived from IsDial, so it is re-raised here.
                RaisePropertyChanged("PhoneEnable");
            }
        }
        public bool IsSendSMS
        {
            get => isSendSMS;
            set
            {
                isSendSMS = value;
                RaisePropertyChanged("IsSendSMS");
                // IsSendSMS drives both PhoneEnable and SMSContentEnable, so both are re-raised.
                RaisePropertyChanged("PhoneEnable");
                RaisePropertyChanged("SMSContentEnable");
            }
        }
        public bool PhoneEnable => this.IsDial || this.IsSendSMS;
        public bool SMSContentEnable => this.IsSendSMS;

        public string SMSContent { get => smsContent; set { smsContent = value; RaisePropertyChanged("SMSContent"); } }
        public string Content { get => content; set { content = value; RaisePropertyChanged("Content"); } }
        public bool IsExcute
        {
            get => isExcute;
            set
            {
                isExcute = value;
                RaisePropertyChanged("IsExcute");
                // ExcuteState and RemindAgainEnable are computed from IsExcute and need refreshing
                // with it.
                RaisePropertyChanged("ExcuteState");
                RaisePropertyChanged("RemindAgainEnable");
            }
        }
        public string Phone
        {
            get => phone;
            set
            {
                // Typed "13900" is copied into ValuePhone; typed "139*" clears both Phone and
                // ValuePhone unless IsAutoSet is true; null sets Phone to null and leaves
                // ValuePhone alone.
                if(value != null)
                {
                    if(!value.Contains("*"))
                    {
                        this.ValuePhone = value;
                    }
                    else if (!IsAutoSet)
                    {
                        value=string.Empty;
                        this.ValuePhone = string.Empty;
                    }
                }
                phone = value; RaisePropertyChanged("Phone");
            }
        }
        /// <summary>
        /// Gives empty text for pending reminders and a localized label for executed ones.
        /// </summary>
        public string ExcuteState
        {
            get
            {
                if (!this.IsExcute)
                {
                    return string.Empty;
                }
                else
                {
                    return CommonExcute.GetStringByName("yitixing");
                }
            }
        }
        /// <summary>
        /// Shows the remind-again control only for executed reminders.
        /// </summary>
        public Visibility RemindAgainEnable
        {
            get
            {
                if (this.IsExcute)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public string ValuePhone { get => valuePhone; set { valuePhone = value; RaisePropertyChanged("ValuePhone"); } }
        #endregion
    }
}
