/*
 * A view model for the reminder notice dialog shows one stored reminder and lets the user act on
 * it. Init copies the reminder's name, time and content, then picks a single task (dial, SMS or
 * other) and shows only that action's button. Setting ValuePhone keeps the real number and derives
 * the displayed Phone from it, masking it for restricted LAN users when the first matching contact
 * was not created on the phone. Dial and SendSMS use ValuePhone through the connected device and
 * close the dialog, the copy commands put the displayed text on the clipboard, and Enter just
 * closes with true.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    public class TaskRemindNoticeViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set before Enter, Dial or SendSMS run, since they close the dialog through
        /// DialogResult; a null view makes them throw, and the exception is only logged.
        /// </summary>
        public TaskRemindNotice _view;
        /// <summary>
        /// Read only by Init, so later changes to this model are not shown unless Init runs again;
        /// with model null, Init leaves every property unset.
        /// </summary>
        public TaskRemindModel model;
        #region 属性
        private string name;
        private string remindDateTime;
        private string task;
        private string phone;
        private string content;
        /// <summary>
        /// Both Visibility fields start as Visible, the enum's default, so both action buttons show
        /// until Init sets them.
        /// </summary>
        private Visibility dialEnable;
        private Visibility sendSMSEnable;
        private string smsContent;
        private string valuePhone;

        public TaskRemindNoticeViewModel()
        {
            this.CommandCopyPhone = new RelayCommand(CopyPhone, false);
            this.CommandCopySMSContent = new RelayCommand(CopySMSContent, false);
            this.CommandDial = new RelayCommand(Dial, false);
            this.CommandSendSMS = new RelayCommand(SendSMS, false);
            this.CommandEnter = new RelayCommand(Enter, false);
        }

        public ICommand CommandCopyPhone { get; set; }
        public ICommand CommandCopySMSContent { get; set; }
        public ICommand CommandDial { get; set; }
        public ICommand CommandSendSMS { get; set; }
        public ICommand CommandEnter { get; set; }
        #region 事件
        /// <summary>
        /// Closes with true unconditionally, unlike Dial and SendSMS, which close only when a
        /// device is connected.
        /// </summary>
        private void Enter()
        {
            try
            {
                this._view.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SendSMS()
        {
            try
            {
                if (Global.IsDeviceConnected)
                {
                    // The real ValuePhone is sent, not the masked display text; with no connected
                    // device nothing happens and the dialog stays open.
                    CommonExcute.SendSMS(Global.DeviceInfo, this.ValuePhone, this.SMSContent, "");
                    this._view.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Dial()
        {
            try
            {
                if (Global.IsDeviceConnected)
                {
                    // As with SMS, the dial uses the unmasked number and closes the dialog only
                    // when a device is connected.
                    CommonExcute.ManualDial(Global.DeviceInfo, this.ValuePhone);
                    this._view.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void CopyPhone()
        {
            try
            {
                // Copies the displayed Phone, so a masked number is copied masked, not the real
                // ValuePhone.
                Clipboard.SetDataObject(this.Phone);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void CopySMSContent()
        {
            try
            {
                // For a reminder that is not an SMS reminder, Init never sets SMSContent, so null
                // can reach the clipboard call; any exception is caught and logged.
                Clipboard.SetDataObject(this.SMSContent);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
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
                if (this.model != null)
                {
                    this.Name = model.Name;
                    // The stored time text is shown as is, with no parsing, so a malformed value
                    // cannot make Init fail here.
                    this.RemindDateTime = model.RemindDateTime;
                    this.Content = model.Content;
                    // Dial takes precedence when both flags are set; only the dial action is then
                    // offered.
                    if (model.IsDial)
                    {
                        // Assigning ValuePhone also sets Phone through the setter, which for
                        // restricted LAN users queries the contact tables before the dialog shows.
                        this.ValuePhone = model.Phone;
                        this.Task = CommonExcute.GetStringByName("dadianhua");
                        this.DialEnable = Visibility.Visible;
                        this.SendSMSEnable = Visibility.Collapsed;
                    }
                    else if (model.IsSendSMS)
                    {
                        this.ValuePhone = model.Phone;
                        // SMS text is loaded only in this branch, so dial and other reminders keep
                        // whatever SMSContent already held.
                        this.SMSContent = model.SMSContent;
                        this.Task = CommonExcute.GetStringByName("faduanxin");
                        this.DialEnable = Visibility.Collapsed;
                        this.SendSMSEnable = Visibility.Visible;
                    }
                    else
                    {
                        this.ValuePhone = string.Empty;
                        this.Task = CommonExcute.GetStringByName("qita");
                        this.DialEnable = Visibility.Collapsed;
                        // Other reminders have no number to act on, so ValuePhone is cleared and
                        // both action buttons are hidden.
                        this.SendSMSEnable = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion
        public string Name { get => name; set{ name = value;RaisePropertyChanged("Name"); } }
        public string RemindDateTime { get => remindDateTime; set{ remindDateTime = value;RaisePropertyChanged("RemindDateTime"); } }
        public string Task { get => task; set{ task = value;RaisePropertyChanged("Task"); } }
        public string Phone { get => phone; set{ phone = value; RaisePropertyChanged("Phone"); } }
        public string Content { get => content; set{ content = value; RaisePropertyChanged("Content"); } }
        public Visibility DialEnable { get => dialEnable; set{ dialEnable = value; RaisePropertyChanged("DialEnable"); } }
        public Visibility SendSMSEnable { get => sendSMSEnable; set{ sendSMSEnable = value; RaisePropertyChanged("SendSMSEnable"); } }

        public string SMSContent { get => smsContent; set{ smsContent = value; RaisePropertyChanged("SMSContent"); } }

        public string ValuePhone { get => valuePhone;
            set
            {
                // The real number is stored first; Phone receives either the masked or the plain
                // form derived from it.
                valuePhone = value;
                // A null number stores null in ValuePhone but leaves Phone as it was, so earlier
                // display text stays on screen.
                if (value != null)
                {
                    // Masking applies only to restricted LAN users; everyone else sees the plain
                    // number.
                    if (Global.ProgramType == PType.LAN && !Global.IsLookHideNumber && !Global.IsAdmin)
                    {
                        // Single quotes are doubled so the number fits inside the quoted SQL
                        // literals built below.
                        string safeValue = value.Replace("'", "''");
                        List<string> diyPhoneColumnsList = new List<string>();
                        // Adds one equality test per user-defined phone column, all against the
                        // same number.
                        foreach (string col in GlobalDBList.DiyPhoneColumnsList)
                        {
                            diyPhoneColumnsList.Add($"{col} = '{safeValue}'");
                        }
                        // With extra columns a and b and number 123, the condition reads (phone =
                        // '123'  or a = '123' or b = '123'); with none, only phone is tested.
                        string sql = $"select * from contactsinfo where (phone = '{safeValue}' {(diyPhoneColumnsList.Count > 0 ? " or " + string.Join(" or ", diyPhoneColumnsList) : "")})";
                        if (!Global.IsAdmin)
                        {
                            // Limits matches to contacts owned by the logged-in user, or to those
                            // covered by UserMember, which is appended as a raw SQL condition.
                            sql = $"select * from contactsinfo where (phone = '{safeValue}' {(diyPhoneColumnsList.Count > 0 ? " or " + string.Join(" or ", diyPhoneColumnsList) : "")}) and (userid={Global.LoginUser.ID} {(!string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "")})";
                        }
                        System.Data.DataTable dt = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        // If no contact matches, or the first match was created on the phone,
                        // Phone shows the plain number.
                        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                        {
                            // Only the display copy is masked; ValuePhone was stored above with
                            // the real number, so Dial and SendSMS still use it.
                            this.Phone = CommonExcute.GetHideNumber(value);
                        }
                        else
                        {
                            this.Phone = value;
                        }
                    }
                    else
                    {
                        this.Phone = value;
                    }
                }
                // The ValuePhone notification is raised after Phone has been set, so bindings see
                // the display form updated first.
                RaisePropertyChanged("ValuePhone"); } }
        #endregion
    }
}
