/*
 * Backs a standalone SMS conversation view for one phone number. Init marks that number's messages
 * as read and loads the thread from the local SQLite store or the LAN database, chosen by
 * Global.ProgramType. It builds a WPF control for each message on the dispatcher thread, then
 * looks up the contact's name. Send runs on a background task: it picks a device (a numbered MC41
 * channel or Global.DeviceInfo), inserts the message with type "3", calls Init to show it, sends
 * through the SDK or the Ws path, then sets the row to type "1" or "4" and calls Init again. Set
 * Phone, userid, ccid, IsShow and ControlList before calling Init. resendId carries a failed row's
 * id from the resend menu into the next Send.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 独立短信界面ViewModel
    /// </summary>
    public class SMSInterfaceViewModel : ViewModelBase
    {
        /// <summary>
        /// Gates Init: while false, Init runs no query, marks nothing read and builds no controls.
        /// </summary>
        public bool IsShow = false;
        /// <summary>
        /// Init scrolls this viewer to the bottom at its end, inside a dispatcher call. If it is
        /// unset, that call throws and Init ends in its catch block, after the history and contact
        /// name are already updated.
        /// </summary>
        public ScrollViewer ControlList = null;
        /// <summary>
        /// -1 means no explicit user filter. Any other value limits, for non-admins, both the
        /// mark-read update and the history query to rows with this userid.
        /// </summary>
        public int userid = -1;
        /// <summary>
        /// When not blank, Init shows only messages whose ccid equals this value exactly. When
        /// blank, messages from every device are shown.
        /// </summary>
        public string ccid = string.Empty;

        public SMSInterfaceViewModel()
        {
            // Passing an empty string makes Send fall back to the Content property, so this
            // command sends whatever is in the input box.
            this.CommandSend = new RelayCommand(delegate ()
            {
                this.Send("");
            }, false);
        }

        public ICommand CommandSend { get; set; }

        private bool isBusy = false;

        /// <summary>
        /// Set around the synchronous delete in a message's context menu.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string busyConetnt = string.Empty;

        public string BusyContent
        {
            get { return busyConetnt; }
            set
            {
                busyConetnt = value;
                RaisePropertyChanged("BusyContent");
            }
        }

        private string phone;

        /// <summary>
        /// The number as used for queries and for sending. ValuePhone is only the displayed form.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        private string valuePhone;

        /// <summary>
        /// Init first sets this to Phone. It may then replace it with a masked number from
        /// GetHideNumber, depending on the matched contact and the user's rights.
        /// </summary>
        public string ValuePhone
        {
            get { return valuePhone; }
            set
            {
                valuePhone = value;
                RaisePropertyChanged("ValuePhone");
            }
        }

        private string contactsName;

        public string ContactsName
        {
            get { return contactsName; }
            set
            {
                contactsName = value;
                RaisePropertyChanged("ContactsName");
            }
        }

        private string content;
        /// <summary>
        /// Cleared by Send only when the text came from here, so a resend keeps the draft.
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        private ObservableCollection<object> smsHistoryControl;

        /// <summary>
        /// A mixed list holding a date TextBlock and a message StackPanel for each shown message.
        /// Init replaces the whole collection instead of changing it, so the binding gets one
        /// change notification per load.
        /// </summary>
        public ObservableCollection<object> SMSHistoryControl
        {
            get
            {
                return smsHistoryControl;
            }
            set
            {
                smsHistoryControl = value;
                RaisePropertyChanged("SMSHistoryControl");
            }
        }

        private ObservableCollection<string> channelsList = null;

        /// <summary>
        /// MC41 设备通道列表
        /// </summary>
        public ObservableCollection<string> ChannelsList
        {
            get
            {
                return channelsList;
            }
            set
            {
                channelsList = value;
                RaisePropertyChanged("ChannelsList");
            }
        }

        private string selectedChannels = null;

        /// <summary>
        /// MC41 选中的通道
        /// </summary>
        public string SelectedChannels
        {
            get
            {
                return selectedChannels;
            }
            set
            {
                selectedChannels = value;
                RaisePropertyChanged("SelectedChannels");
            }
        }

        /// <summary>
        /// MC41 初始化通道
        /// </summary>
        public void InitMC41Channels()
        {
            // Fills channels "1" to "4" and selects the first channel whose SIM sign string is not
            // "0". For example, MC1 "0", MC2 "0" and MC3 "21" select "3". When MC41 is not
            // connected, neither property is touched.
            try
            {
                if (Global.MC41Connected)
                {
                    this.ChannelsList = new ObservableCollection<string>();
                    this.ChannelsList.Add("1");
                    this.ChannelsList.Add("2");
                    this.ChannelsList.Add("3");
                    this.ChannelsList.Add("4");
                    bool findSignalCard = false;
                    if (Global.MC1SIMSign != "0")
                    {
                        findSignalCard = true;
                        this.SelectedChannels = "1";
                    }
                    else if (Global.MC2SIMSign != "0")
                    {
                        findSignalCard = true;
                        this.SelectedChannels = "2";
                    }
                    else if (Global.MC3SIMSign != "0")
                    {
                        findSignalCard = true;
                        this.SelectedChannels = "3";
                    }
                    else if (Global.MC4SIMSign != "0")
                    {
                        findSignalCard = true;
                        this.SelectedChannels = "4";
                    }
                    // With every sign at "0", channel 1 is chosen so SelectedChannels is never
                    // left null after a connected init.
                    if (!findSignalCard)
                    {
                        this.SelectedChannels = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void Init()
        {
            try
            {
                if (IsShow)
                {
                    // Admins, and callers with userid -1, mark every user's rows for this number
                    // as read. Otherwise only the given user's rows are marked.
                    string sql = string.Format("update smstable set isread = '1' where phone = '{0}'", SqlEscape(this.Phone));
                    if (this.userid != -1 && !Global.IsAdmin)
                    {
                        sql = string.Format("update smstable set isread = '1' where phone = '{0}' and userid = {1}", SqlEscape(this.Phone), this.userid);
                    }
                    int resultnum = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                    // Init runs on background tasks started by Send and by delete. This lock makes
                    // two loads run one after the other instead of interleaving their queries and
                    // control lists.
                    lock (this.sendlock)
                    {
                        string valuephone = this.Phone;
                        // Finds the stored form of the number by its last 10 characters. For
                        // example, Phone "+15550001234" gives "5550001234", and a stored
                        // "15550001234" matches LIKE '%5550001234'. The first row returned wins,
                        // and the query has no ORDER BY. Shorter numbers are used as entered.
                        if (this.Phone.Length >= 10)
                        {
                            string phone10 = this.Phone.Substring(this.Phone.Length - 10, 10);
                            string selectsql = string.Format("select phone from smstable where phone like '%{0}'", SqlEscape(phone10));
                            DataTable resultdttemp = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(selectsql) : Global.LanDBCommon.GetDataTable(selectsql);
                            if (resultdttemp.Rows.Count > 0)
                            {
                                valuephone = resultdttemp.Rows[0][0].ToString();
                            }
                        }
                        // The display starts as the entered Phone, while the stored form in
                        // valuephone drives the history and contact queries.
                        this.ValuePhone = this.Phone;

                        ObservableCollection<object> SMSControlList = new ObservableCollection<object>();

                        sql = string.Empty;
                        List<SMSTable> ddtList = new List<SMSTable>();
                        // Admins see every row for the number. Non-admins see rows for
                        // LoginUser.ID, or for this.userid when it is not -1. Ordering by datetime
                        // as text is chronological because Send writes it as yyyy-MM-dd HH:mm:ss.
                        sql = string.Format("select * from smstable where phone = '{0}' order by datetime ", SqlEscape(valuephone));
                        if (!Global.IsAdmin)
                        {
                            sql = string.Format("select * from smstable where phone = '{0}' and (userid = {1}) order by datetime ", SqlEscape(valuephone), Global.LoginUser.ID);
                            if (this.userid != -1)
                            {
                                sql = string.Format("select * from smstable where phone = '{0}' and userid = {1} order by datetime ", SqlEscape(valuephone), this.userid);
                            }
                        }
                        DataTable ddteTemp = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                        // Copies each row into an SMSTable. Convert.ToInt32 throws on a null id,
                        // and that ends the load in the outer catch.
                        foreach (DataRow r in ddteTemp.Rows)
                        {
                            SMSTable sms = new SMSTable();
                            sms.id = Convert.ToInt32(r["id"]);
                            sms.phone = r["phone"].ToString();
                            sms.content = r["content"].ToString();
                            sms.datetime = r["datetime"].ToString();
                            sms.type = r["type"].ToString();
                            sms.devicename = r["devicename"].ToString();
                            sms.ccid = r["ccid"].ToString();
                            ddtList.Add(sms);
                        }

                        foreach (var item in ddtList)
                        {
                            // 展示CCID来源设备
                            if (!string.IsNullOrWhiteSpace(ccid))
                            {
                                if (item.ccid != ccid) continue;
                            }
                            // WPF controls must be created on the UI thread, and Init runs on
                            // background tasks. Invoke is synchronous, so SMSControlList fills in
                            // datetime order.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                StackPanel stackPanel = new StackPanel();
                                stackPanel.Orientation = Orientation.Vertical;

                                TextBlock dateTextBlock = new TextBlock();
                                dateTextBlock.Height = 25;
                                dateTextBlock.Text = item.datetime;
                                dateTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                                dateTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
                                // The date is a separate entry in the list, placed above its
                                // message bubble.
                                SMSControlList.Add(dateTextBlock);

                                Thickness contentMargin = new Thickness(0, 0, 0, 10);

                                StackPanel panelHH = new StackPanel();
                                panelHH.Orientation = Orientation.Horizontal;
                                Border border = new Border();
                                border.CornerRadius = new CornerRadius(5, 5, 5, 5);
                                border.BorderBrush = new SolidColorBrush(Colors.Gray);
                                border.BorderThickness = new Thickness(0.5);
                                // Type "0" aligns left. Every other type aligns right, which
                                // includes the types "3", "1" and "4" that Send writes.
                                border.HorizontalAlignment = item.type == "0" ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                                panelHH.HorizontalAlignment = item.type == "0" ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                                border.Margin = contentMargin;
                                // With TextWrapping.Wrap on the inner TextBlock, long messages
                                // wrap within 250 pixels instead of widening the list.
                                border.MaxWidth = 250;

                                TextBlock tBlock = new TextBlock();
                                tBlock.TextWrapping = TextWrapping.Wrap;
                                tBlock.VerticalAlignment = VerticalAlignment.Center;
                                tBlock.Text = item.content;
                                Thickness contentThickness = new Thickness(5, 5, 5, 5);
                                tBlock.Margin = contentThickness;
                                ContextMenu copyContentMenu = new ContextMenu();
                                MenuItem copyContentItemCopy = new MenuItem();
                                copyContentItemCopy.Header = CommonExcute.GetStringByName("fuzhi");
                                copyContentItemCopy.Click += (object o, RoutedEventArgs s) =>
                                {
                                    try
                                    {
                                        Clipboard.SetDataObject(item.content);
                                    }
                                    catch (Exception ex)
                                    {
                                        CommonExcute.WriteException(ex);
                                    }
                                };
                                copyContentMenu.Items.Add(copyContentItemCopy);
                                MenuItem copyContentItemDelete = new MenuItem();
                                // The delete item stays visible but disabled when
                                // Global.IsDeleteSMS is false.
                                copyContentItemDelete.IsEnabled = Global.IsDeleteSMS;
                                copyContentItemDelete.Header = CommonExcute.GetStringByName("shanchu");
                                copyContentItemDelete.Click += (object o, RoutedEventArgs s) =>
                                {
                                    // After a Yes, the row is deleted by id on the UI thread, and
                                    // the whole thread is then reloaded by Init on a background
                                    // task. Nothing is removed from the current list directly.
                                    if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi27"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        this.IsBusy = true;
                                        this.BusyContent = CommonExcute.GetStringByName("zhengzaishanchu");
                                        sql = string.Format("delete from smstable where id = '{0}'", item.id);
                                        resultnum = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sql) : Global.LanDBCommon.ExecuteSql(sql);
                                        this.IsBusy = false;
                                        Task.Factory.StartNew(new Action(() => this.Init()));
                                    }
                                };
                                copyContentMenu.Items.Add(copyContentItemDelete);
                                // 重新发送 短信发送的状态为发送失败的情况下
                                if (item.type == "4")
                                {
                                    // Shown only for failed rows (type "4"). The click stores the
                                    // row id and sends the row's text instead of Content.
                                    MenuItem copyContentItemResend = new MenuItem();
                                    copyContentItemResend.Header = CommonExcute.GetStringByName("chongxinfasong");
                                    copyContentItemResend.Click += (object o, RoutedEventArgs s) =>
                                    {
                                        // The failed row is removed by Send once the device checks pass.
                                        this.resendId = item.id;
                                        this.Send(item.content);
                                    };
                                    copyContentMenu.Items.Add(copyContentItemResend);
                                }
                                tBlock.ContextMenu = copyContentMenu;

                                border.Child = tBlock;

                                // 短信发送状态显示
                                if (item.type == "3" || item.type == "4")
                                {
                                    string textstr = string.Empty;
                                    if (item.type == "3") textstr = CommonExcute.GetStringByName("fasongzhong");
                                    else if (item.type == "4") textstr = CommonExcute.GetStringByName("fasongshibai");
                                    TextBlock typeTextBlock = new TextBlock();
                                    Brush typeForeground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                    typeTextBlock.Margin = new Thickness(0, 0, 5, 0);
                                    typeTextBlock.Foreground = typeForeground;
                                    typeTextBlock.VerticalAlignment = VerticalAlignment.Center;
                                    typeTextBlock.HorizontalAlignment = HorizontalAlignment.Right;
                                    typeTextBlock.Height = 25;
                                    typeTextBlock.Text = textstr;

                                    panelHH.Children.Add(typeTextBlock);
                                }

                                panelHH.Children.Add(border);
                                stackPanel.Children.Add(panelHH);

                                // 展示CCID来源设备
                                if (!string.IsNullOrWhiteSpace(item.ccid))
                                {
                                    TextBlock ccidTextBlock = new TextBlock();
                                    Brush ccidForeground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(169, 169, 169));
                                    ccidTextBlock.Foreground = ccidForeground;
                                    ccidTextBlock.Height = 25;
                                    ccidTextBlock.Text = item.ccid;
                                    ccidTextBlock.HorizontalAlignment = border.HorizontalAlignment;

                                    copyContentMenu = new ContextMenu();
                                    copyContentItemCopy = new MenuItem();
                                    copyContentItemCopy.Header = CommonExcute.GetStringByName("fuzhi");
                                    copyContentItemCopy.Click += (object o, RoutedEventArgs s) =>
                                    {
                                        try
                                        {
                                            Clipboard.SetDataObject(item.ccid);
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonExcute.WriteException(ex);
                                        }
                                    };
                                    copyContentMenu.Items.Add(copyContentItemCopy);
                                    ccidTextBlock.ContextMenu = copyContentMenu;

                                    stackPanel.Children.Add(ccidTextBlock);
                                }

                                SMSControlList.Add(stackPanel);
                            }));
                        }
                        // Assigned once after all items are built, so the view switches to the
                        // complete list in one step.
                        this.SMSHistoryControl = SMSControlList;

                        // 初始化联系人显示
                        List<string> diyList = new List<string>();
                        // Each custom phone column is also compared with the stored number. For
                        // example, columns phone2 and phone3 give "(phone = 'x'  or phone2 = 'x'
                        // or phone3 = 'x')".
                        foreach (string diyLable in GlobalDBList.DiyPhoneColumnsList)
                        {
                            diyList.Add(string.Format("{0} = '{1}'", diyLable, SqlEscape(valuephone)));
                        }
                        // With a blank stored number, no contact lookup runs and ContactsName
                        // keeps its previous value.
                        if (!string.IsNullOrWhiteSpace(valuephone))
                        {
                            sql = string.Format("select * from contactsinfo where (phone = '{0}' {1})", SqlEscape(valuephone), diyList.Count > 0 ? " or " + string.Join(" or ", diyList) : "");
                            if (!Global.IsAdmin)
                            {
                                // Non-admins match contacts owned by LoginUser.ID, or by the
                                // Global.UserMember clause when it is set. That clause is appended
                                // as it stands.
                                sql = string.Format("select * from contactsinfo where (phone = '{0}' {3}) and (userid={1} {2})", SqlEscape(valuephone),
                                Global.LoginUser.ID, !string.IsNullOrWhiteSpace(Global.UserMember) ? " or " + Global.UserMember : "" + "" + "" + "", diyList.Count > 0 ? " or " + string.Join(" or ", diyList) : "");

                            }
                            ddteTemp = Global.ProgramType == PType.Local ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                            // Only the first matching contact is used, for both the name and the
                            // masking decision.
                            if (ddteTemp != null && ddteTemp.Rows.Count > 0)
                            {
                                if (!Global.IsAdmin && !Global.IsLookHideNumber)
                                {
                                    // The number is masked only for non-admins without
                                    // IsLookHideNumber, and only when the contact's
                                    // smartphoneisowncreate reads "false" in any letter case.
                                    if (ddteTemp.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == "false")
                                    {
                                        this.ValuePhone = CommonExcute.GetHideNumber(this.Phone);
                                    }
                                }
                                this.ContactsName = ddteTemp.Rows[0]["name"].ToString();
                            }
                            else
                            {
                                this.ContactsName = string.Empty;
                            }
                        }

                        // Scrolls to the newest message after each load, including the reloads
                        // that Send triggers.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ControlList.ScrollToBottom();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Taken only by Init. Send serialises on RealTimeState.SDKLock instead.
        /// </summary>
        private readonly object sendlock = new object();

        /// <summary>
        /// Set by the resend menu item. It is read and cleared at the start of the next Send, so it
        /// applies to that one call only.
        /// </summary>
        private int? resendId = null;

        /// <summary>
        /// SQL 字符串转义
        /// </summary>
        private static string SqlEscape(string value)
        {
            if (value == null) return value;
            string escaped = value.Replace("'", "''");
            // 局域网数据库中反斜杠为字符串转义符
            return Global.ProgramType == PType.Local ? escaped : escaped.Replace("\\", "\\\\");
        }

        private void Send(string smsContent = "")
        {
            // A non-blank argument (a resend) takes priority over the input box.
            string sendText = string.IsNullOrWhiteSpace(smsContent) ? this.Content : smsContent;
            // resendId is cleared before the blank check, so a stored id never carries over to a
            // later, unrelated send.
            int? deleteId = this.resendId;
            this.resendId = null;
            if (string.IsNullOrWhiteSpace(sendText))
                return;
            // Everything after this runs on a background task. Exceptions are logged and shown in
            // a dialog on the UI thread.
            Task.Factory.StartNew(new Action(() =>
            {
                try
                {
                    // When no device is connected, Send does nothing and shows no message.
                    if (Global.IsDeviceConnected)
                    {
                        DeviceInfo sendDeviceInfo = new DeviceInfo();
                        // MC41 选择通道发送
                        if (Global.MC41Connected)
                        {
                            if (!string.IsNullOrWhiteSpace(this.SelectedChannels))
                            {
                                // Channel labels start at 1 and device Channels at 0, so "3"
                                // selects the device with Channels == 2. A label that is not
                                // numeric throws, and the catch handles it.
                                sendDeviceInfo = Global.BasicDeviceList.FirstOrDefault(t => t.Channels == Convert.ToInt32(this.SelectedChannels) - 1);
                                if (sendDeviceInfo == null)
                                {
                                    CommonExcute.WriteLog($"发送短信,通道匹配 {nameof(sendDeviceInfo)} is null");
                                    return;
                                }
                            }
                            else
                            {
                                CommonExcute.WriteLog($"发送短信,通道选择异常 {nameof(this.SelectedChannels)} is null");
                                return;
                            }
                        }
                        else
                        {
                            sendDeviceInfo = Global.DeviceInfo;
                        }
                        // Returns before any database change, so a failed check neither deletes
                        // the resend row nor inserts a new one.
                        if (!CommonExcute.CheckDeviceEnable(sendDeviceInfo, true)) return;
                        if (deleteId.HasValue)
                        {
                            // The failed row is removed just before its text is inserted again as
                            // a new row.
                            string deletesql = string.Format("delete from smstable where id = '{0}'", deleteId.Value);
                            if (Global.ProgramType == PType.Local)
                            {
                                SQLiteCommon.ExecuteSql(deletesql);
                            }
                            else
                            {
                                Global.LanDBCommon.ExecuteSql(deletesql);
                            }
                        }
                        bool result = false;
                        DateTime dt = default(DateTime);
                        // Held across the insert, both Init calls, the device send and the status
                        // update. The inner lock on the same object in the AT query is re-entered
                        // by this thread, which Monitor allows.
                        lock (RealTimeState.SDKLock)
                        {
                            // This timestamp, at second precision, is written with the row and
                            // later used with phone to find that row again for the type "1" or "4"
                            // update.
                            dt = DateTime.Now;

                            string sendsql = string.Empty;
                            string phone = this.Phone;

                            // Normalises the number to a stored form that shares its last 10
                            // characters, so the new row joins the existing thread. When several
                            // rows match, the last one in the loop wins. This lookup always reads
                            // the SQLite store.
                            if (phone.Length >= 10)
                            {
                                List<SMSState> myStateList = new List<SMSState>();
                                DataTable smsInfoTable = SQLiteCommon.GetDataTableBySql("select * from smstable group by phone having max(datetime)");
                                foreach (DataRow row in smsInfoTable.Rows)
                                {
                                    SMSState newState = new SMSState();
                                    newState.index = smsInfoTable.Rows.IndexOf(row) + 1;
                                    newState.id = Convert.ToInt32(row["id"]);
                                    newState.phone = row["phone"].ToString();
                                    newState.content = row["content"].ToString();
                                    myStateList.Add(newState);
                                }

                                bool phonematch = false;
                                string tempphone = string.Empty;
                                foreach (SMSState t in myStateList)
                                {
                                    if (t.phone.Length >= 10)
                                    {
                                        string pp = t.phone.Substring(t.phone.Length - 10, 10);
                                        string pp1 = phone.Substring(phone.Length - 10, 10);

                                        if (pp == pp1)
                                        {
                                            phonematch = true;
                                            tempphone = t.phone;
                                        }
                                    }
                                }

                                if (phonematch)
                                {
                                    phone = tempphone;
                                }
                            }

                            // The row starts as type "3". The LAN form also writes ischeck, index
                            // and userid, and string.Format renders the bool there as the bare
                            // word False.
                            sendsql = string.Format("insert into smstable(phone,content,datetime,type,devicename,ccid) values('{0}','{1}','{2}','{3}','{4}','{5}')", SqlEscape(phone), SqlEscape(sendText), dt.ToString("yyyy-MM-dd HH:mm:ss"), "3", SqlEscape(sendDeviceInfo.deviceName), SqlEscape(sendDeviceInfo.CCID));
                            if (Global.ProgramType == PType.LAN)
                            {
                                sendsql = string.Format("insert into smstable(phone,content,datetime,type,ischeck,`index`,userid,devicename,ccid) values('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}','{8}')",
                                    SqlEscape(phone), SqlEscape(sendText), dt.ToString("yyyy-MM-dd HH:mm:ss"), "3", false, 0, Global.LoginUser.ID, SqlEscape(sendDeviceInfo.deviceName), SqlEscape(sendDeviceInfo.CCID));
                            }
                            int sendnum = Global.ProgramType == PType.Local ? SQLiteCommon.ExecuteSql(sendsql) : Global.LanDBCommon.ExecuteSql(sendsql);
                            // A failed insert is only logged. The message is still sent, and the
                            // later status update then matches no row.
                            if (sendnum == 0)
                            {
                                CommonExcute.WriteLog(string.Format("sql error sql = [{0}]", sendsql));
                            }
                            if (string.IsNullOrWhiteSpace(smsContent))
                            {
                                this.Content = string.Empty;
                            }
                            // Reloads so the new row appears right away with its type "3" status
                            // label.
                            this.Init();

                            // The device gets a number derived from the entered Phone, not from
                            // the normalised stored form.
                            string sendPhone = CommonExcute.GetSendSMSPhone(this.Phone);

                            // SDK devices get the text as UTF-8 bytes, and the outcome is logged
                            // before and after the call. Ws devices take the string through
                            // WsCommonExcute.
                            if (!CommonExcute.IsWsDevice(sendDeviceInfo))
                            {
                                CommonExcute.WriteLog($"Send {nameof(SmartPhoneBoxSDK.SendSMS_Multi)}({sendDeviceInfo.deviceName},{sendPhone},\"{sendText}\")");
                                result = SmartPhoneBoxSDK.SendSMS_Multi(sendDeviceInfo.deviceName, sendPhone, Encoding.UTF8.GetBytes(sendText));
                                CommonExcute.WriteLog($"Return {nameof(SmartPhoneBoxSDK.SendSMS_Multi)} {result}");
                            }
                            else
                            {
                                result = WsCommonExcute.Ws_SendSMS(sendPhone, sendText);
                            }
                            if (result)
                            {
                                // Counter updates run on their own task so they do not hold up the
                                // status update under SDKLock.
                                Task.Factory.StartNew(new Action(() =>
                                {
                                    //  发送成功的短信 重置短信发送异常计数
                                    CommonExcute.DeleteSMSErrorCount();
                                    //  统计24小时内短信发送成功数
                                    CommonExcute.InsertSuccessSMSCount(sendDeviceInfo.deviceName);
                                }));

                                sendsql = string.Format("update smstable set type = '1' where phone = '{0}' and datetime = '{1}' ", SqlEscape(phone), dt.ToString("yyyy-MM-dd HH:mm:ss"));
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sendsql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sendsql);
                                }
                            }
                            else
                            {
                                // On failure, the fail counter is updated in the background,
                                // SMSManageViewModel.RefreshLocal is set, and the row is changed
                                // to type "4", which enables its resend menu.
                                Task.Factory.StartNew(new Action(() =>
                                {
                                    // 统计24小时内短信发送失败数
                                    CommonExcute.InsertFailSMSCount(sendDeviceInfo.deviceName);
                                }));
                                SMSManageViewModel.RefreshLocal = true;
                                sendsql = string.Format("update smstable set type = '4' where phone = '{0}' and datetime = '{1}'", SqlEscape(phone), dt.ToString("yyyy-MM-dd HH:mm:ss"));
                                if (Global.ProgramType != PType.Local)
                                {
                                    Global.LanDBCommon.ExecuteSql(sendsql);
                                }
                                else
                                {
                                    SQLiteCommon.ExecuteSql(sendsql);
                                }

                                CommonExcute.WriteLog("短信发送失败 SMSErrorCount +1");

                                // Looked up by device name and may be null. The null-conditional
                                // chain then puts empty values into the ccid and imei filters
                                // below.
                                AutoCallState autoCallState = Global.AutoCallList.FirstOrDefault(t => t.deviceInfo.deviceName == sendDeviceInfo.deviceName);

                                CommonExcute.InsertSMSErrorCount(sendDeviceInfo.deviceName);

                                // Counts today's error rows for this device's CCID and IMEI in the
                                // SQLite store, after InsertSMSErrorCount has added the new one.
                                sendsql = $"select count(*) from smserrorcount where datetime='{DateTime.Now.ToString("yyyy-MM-dd")}' and ccid = '{autoCallState?.CCID?.Replace("'", "''")}' and imei = '{autoCallState?.IMEI?.Replace("'", "''")}'";
                                int smsErrorCount = Convert.ToInt32(SQLiteCommon.GetDataTableBySql(sendsql).Rows[0][0]);

                                string errorMsg = "";
                                if (!CommonExcute.IsWsDevice(sendDeviceInfo))
                                {
                                    lock (RealTimeState.SDKLock)
                                    {
                                        CommonExcute.WriteLog($"Send {nameof(SmartPhoneBoxSDK.ExcuteAtCommand_Multi)}({sendDeviceInfo.deviceName},atget)");
                                        // The SDK returns an unmanaged ANSI string. It is copied
                                        // to a managed string before being released with
                                        // SmartPhoneBoxSDK.Free.
                                        IntPtr retAtPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(sendDeviceInfo.deviceName, "atget");
                                        errorMsg = Marshal.PtrToStringAnsi(retAtPtr);
                                        SmartPhoneBoxSDK.Free(retAtPtr);
                                        CommonExcute.WriteLog($"Return {nameof(SmartPhoneBoxSDK.ExcuteAtCommand_Multi)} [{errorMsg}]");
                                    }
                                }
                                else
                                {
                                    errorMsg = WsCommonExcute.Ws_AT("atget");
                                }
                                // Removes line breaks so the reply fits inside the brackets of the
                                // single-line dialog text.
                                errorMsg = errorMsg?.Replace("\r", "")?.Replace("\n", "");

                                CommonExcute.WriteLog("SendSMS_Multi false errorMsg =  " + errorMsg);

                                // 获取主进程最新的信号值
                                Global.OnTimerTick(null, null);
                                Thread.Sleep(1000);
                                // Reads the signal for the channel used. For example, MC41 channel
                                // "2" with MC2SIMSign "12" gives 12. A sign that is not numeric
                                // throws into the catch. An unlisted channel leaves 0.
                                int sims = 0;
                                if (Global.MC41Connected)
                                {
                                    switch (this.SelectedChannels)
                                    {
                                        case "1":
                                            sims = Convert.ToInt32(Global.MC1SIMSign);
                                            break;
                                        case "2":
                                            sims = Convert.ToInt32(Global.MC2SIMSign);
                                            break;
                                        case "3":
                                            sims = Convert.ToInt32(Global.MC3SIMSign);
                                            break;
                                        case "4":
                                            sims = Convert.ToInt32(Global.MC4SIMSign);
                                            break;
                                    }
                                } else
                                {
                                    sims = Global.Sim1SignalDisplayValue;
                                }
                                // At 15 or below, the dialog uses resource string tishi44. Above
                                // 15, it uses fasongduanxinshibai. Both show the AT reply in
                                // brackets.
                                if (sims <= 15)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi44") + "[" + errorMsg + "]", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }));

                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("fasongduanxinshibai") + "[" + errorMsg + "]", CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                    }));
                                }
                            }

                            // Reloads so the row shows its final status, with no label for type
                            // "1" and the failure label for type "4".
                            this.Init();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the task is logged and shown in a dialog. Later steps are
                    // skipped, so a row may stay at type "3".
                    CommonExcute.WriteException(ex);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        DialogWindow.ShowMessage(ex.Message, CommonExcute.GetStringByName("yichang"), MessageBoxButton.OK, MessageType.Error);
                    }));
                }
            }));
        }
    }
}
