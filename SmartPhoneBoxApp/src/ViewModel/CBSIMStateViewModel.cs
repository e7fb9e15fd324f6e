/*
 * Backs a WPF page that lists the SIM slots of a SIMCB device, switches the active slot through
 * the native SmartPhoneBoxSDK, and stores one phone number per SIM CCID in the SQLite table
 * ccidphonenumber. Init runs on a worker task: it picks the SIMCB device and the device that
 * reports the SIM service, queries the active slot and the per-slot insertion states under
 * RealTimeState.SDKLock, and rebuilds SIMStateList as ready-made UI rows on the dispatcher. The
 * fields cbDeviceInfo, excuteDeviceInfo, currSIMModel, simStateModel and cbsimcount are filled by
 * Init and then read by the per-slot switch buttons, SwitchSIM and CheckAllCCID, so Init has to
 * complete before those actions can work. Save, SwitchSIM and CheckAllCCID can each end by calling
 * Init again, which redraws the page from fresh device state. Init, SwitchSIM and CheckAllCCID run
 * on worker tasks; each sets Global.IsBusy and Global.BusyIndicateMsg on entry and clears IsBusy
 * in its finally block.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using System.Data;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using Microsoft.Win32;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// View model for the SIM slot page; INavigate lets the page's navigation reload it on entry.
    /// </summary>
    public class CBSIMStateViewModel : ViewModelBase, INavigate
    {
        /// <summary>
        /// The device whose name is passed to every SIMCB_* SDK call. Init sets it from simCBName;
        /// when simCBName is blank, the value from an earlier Init is left in place.
        /// </summary>
        private DeviceInfo cbDeviceInfo;
        /// <summary>
        /// The device whose SIM service is polled after a switch and whose CCID is shown for the
        /// active slot. For the EV and CB types listed in Init it is the same object as
        /// cbDeviceInfo; otherwise it is Global.DeviceInfo, the only basic device, or the device
        /// bound to the SIMCB.
        /// </summary>
        private DeviceInfo excuteDeviceInfo;
        /// <summary>
        /// Managed copy of the SIMCB_GetCurSIM_Multi result; its simid is the zero-based index of
        /// the active slot and is compared directly with the slot loop index i.
        /// </summary>
        private SIMCBCur currSIMModel;
        /// <summary>
        /// Managed copy of the SIMCB_GetCurState_Multi result; state[i] == 1 means slot i holds a
        /// card, and any other value is drawn as empty.
        /// </summary>
        private SIMCBState simStateModel;
        /// <summary>
        /// Number of slots to draw and to scan, chosen by device type in Init (for example 5 for
        /// the EV785 family, 7 for EV780MC, 16 for CB16). Device types outside those branches do
        /// not assign it, so it keeps its earlier value, which is 0 on a fresh instance and
        /// produces no rows.
        /// </summary>
        private int cbsimcount;

        private string currPhoneNumber;
        private ObservableCollection<object> simStateList;
        private string currCCID;
        /// <summary>
        /// In-memory copy of every ccid/phone row, rebuilt by InitCCIDPhoneNumber and searched by
        /// CCID when Init fills in the phone number for each slot.
        /// </summary>
        private List<CCIDPhoneNumberInfo> ccidPhoneNumberList;

        public CBSIMStateViewModel()
        {
            // Refresh is bound straight to Init, so the same reload that runs on navigation can be
            // triggered again from the page.
            CommandSave = new RelayCommand(Save);
            CommandCheckAllCCID = new RelayCommand(CheckAllCCID);
            CommandRefresh = new RelayCommand(Init);
        }

        public ICommand CommandRefresh { get; set; }
        public ICommand CommandSave { get; set; }
        public ICommand CommandCheckAllCCID { get; set; }

        /// <summary>
        /// 切SIM卡
        /// </summary>
        private void CheckAllCCID()
        {
            // Runs on a worker task because a single slot can block for minutes: up to three
            // switch attempts one second apart, a 10-second settle, then up to 60 polls three
            // seconds apart, which is roughly three minutes per slot when the CCID never appears.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuanka");
                    var switchsign = false;
                    var checksign = false;
                    var samesign = false;
                    // Looked up by the SIMCB device name; when nothing matches, CCIDs that are
                    // read still update excuteDeviceInfo.CCID but are not recorded per slot.
                    var devicecbcarinfo = GlobalDBList.DeviceCBCarList.FirstOrDefault(t => t.devicename == this.cbDeviceInfo.deviceName);
                    // A count of 0, for example when Init did not recognise the device type, skips
                    // the whole scan, including the final Init refresh. The loop also depends on
                    // currSIMModel and simStateModel from an earlier successful Init.
                    if (this.cbsimcount > 0)
                    {
                        for (var i = 0; i < this.cbsimcount; i++)
                        {
                            // Visits only slots that hold a card and are not already active.
                            // Example: cbsimcount 5, simid 0, state {1,0,1,1,0} visits indices 2
                            // and 3, shown to the user as [3] and [4].
                            if (i != this.currSIMModel.simid && this.simStateModel.state[i] == 1)
                            {
                                // Slot numbers in the busy message are one-based, matching the
                                // SIM1..SIMn labels drawn by Init.
                                Global.BusyIndicateMsg = string.Format("{0} [{1}]", CommonExcute.GetStringByName("zhengzaihuanka"), i + 1);
                                // Up to three switch attempts, with a one-second pause after each
                                // failure; if all three fail, switchsign stays false and this slot
                                // is passed over without any message.
                                for (var j = 0; j < 3; j++)
                                {
                                    CommonExcute.WriteLog(string.Format("Send SIMCB_SwitchID_Multi({0},{1})", this.cbDeviceInfo.deviceName, (byte)i));
                                    switchsign = SmartPhoneBoxSDK.SIMCB_SwitchID_Multi(this.cbDeviceInfo.deviceName, (byte)i);
                                    CommonExcute.WriteLog("Return SIMCB_SwitchID_Multi " + switchsign.ToString());
                                    if (switchsign)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                    }
                                }
                                if (switchsign)
                                {
                                    // Only devices whose type is in Global.MergeCBList are polled
                                    // for the new CCID. samesign is never reset inside the loop,
                                    // so once it is set it stays true for the remaining slots.
                                    if (Global.MergeCBList.Any(t => t == this.excuteDeviceInfo.deviceType))
                                    {
                                        samesign = true;
                                    }
                                    if (samesign)
                                    {
                                        // Gives the module ten seconds after the switch before the
                                        // first poll; the polls that follow are spaced three
                                        // seconds apart, 60 times at most.
                                        System.Threading.Thread.Sleep(10000);
                                        for (var j = 0; j < 60; j++)
                                        {
                                            // If another part of the app clears IsBusy or the
                                            // device disconnects, the whole method returns at
                                            // once. The remaining slots and the closing Init are
                                            // skipped, and the finally block still clears IsBusy.
                                            if (Global.IsBusy && Global.IsDeviceConnected)
                                            {
                                                var pSIMService = new IntPtr();
                                                CommonExcute.WriteLog(string.Format("Send GetSIMService_Multi({0},IntPtr)", this.excuteDeviceInfo.deviceName));
                                                // The SDK fills pSIMService with a native buffer.
                                                // The struct has to be copied out with
                                                // PtrToStructure before SmartPhoneBoxSDK.Free
                                                // releases the buffer; reading it afterwards would
                                                // touch freed memory.
                                                var getsimservice = SmartPhoneBoxSDK.GetSIMService_Multi(this.excuteDeviceInfo.deviceName, ref pSIMService);
                                                CommonExcute.WriteLog("Return GetSIMService_Multi " + getsimservice.ToString());
                                                if (getsimservice)
                                                {
                                                    SIMService_t sIMServiceModel = new SIMService_t();
                                                    sIMServiceModel = (SIMService_t)Marshal.PtrToStructure(pSIMService, typeof(SIMService_t));
                                                    SmartPhoneBoxSDK.Free(pSIMService);
                                                    CommonExcute.WriteLog(string.Format("GetSIMService_Multi Model: {0}", sIMServiceModel.ObjectToString()));
                                                    // A blank sim_ccid means the module has not read the
                                                    // card yet, so polling continues after the
                                                    // three-second sleep.
                                                    if (!string.IsNullOrWhiteSpace(sIMServiceModel.sim_ccid))
                                                    {
                                                        this.excuteDeviceInfo.CCID = sIMServiceModel.sim_ccid;
                                                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhucewangluo");
                                                        checksign = true;
                                                        if (devicecbcarinfo != null)
                                                        {
                                                            // The per-slot list is indexed by slot number.
                                                            // Writing a new entry that holds only the ccid
                                                            // replaces whatever entry was stored for slot i
                                                            // before.
                                                            devicecbcarinfo.listccidphonenumber[i] = new CCIDPhoneNumberInfo()
                                                            {
                                                                ccid = this.excuteDeviceInfo.CCID,
                                                            };
                                                        }
                                                        break;
                                                    }
                                                }
                                                System.Threading.Thread.Sleep(3000);
                                            }
                                            else
                                            {
                                                return;
                                            }
                                        }
                                        // If no poll returned a CCID, an error is shown and the
                                        // scan stops there. The slots not yet visited stay
                                        // unscanned and the closing Init refresh does not run.
                                        if (!checksign)
                                        {
                                            // The dialog is a UI element, so it is created through
                                            // the dispatcher; this code runs on a thread-pool
                                            // thread.
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("chongqimokuaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                            }));
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // After the loop the device is left on the last slot that was switched to.
                        // Init then queries the device again, so the page shows that slot as
                        // active along with any CCIDs recorded during the scan.
                        System.Threading.Thread.Sleep(3000);
                        this.Init();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only written to the log; the user sees no message, and IsBusy is
                    // cleared in finally.
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }
        /// <summary>
        /// Stores the phone number typed for the current CCID. Unlike the other actions it runs
        /// synchronously on the thread that executes the command, and only its message boxes go
        /// through the dispatcher.
        /// </summary>
        private void Save()
        {
            try
            {
                // When Init did not set CurrCCID, for example because no SIMCB device was found,
                // the current device's CCID is used instead. If both are blank, Save does nothing
                // and shows no message.
                if (string.IsNullOrWhiteSpace(this.CurrCCID))
                {
                    this.CurrCCID = Global.DeviceInfo?.CCID;
                }
                if (!string.IsNullOrWhiteSpace(this.CurrCCID))
                {
                    // Single quotes are doubled so each value can sit inside a quoted SQL literal;
                    // for example a'b becomes a''b. A null phone number skips Replace, and
                    // string.Format writes null as an empty string, so the stored phone becomes
                    // ''.
                    var ccid = this.CurrCCID.Replace("'", "''");
                    var phone = this.CurrPhoneNumber?.Replace("'", "''");
                    string sql = string.Empty;
                    // The select decides between update and insert, so the table keeps one row per
                    // ccid as long as every write goes through this path.
                    sql = string.Format("select * from ccidphonenumber where ccid = '{0}'", ccid);
                    var dttemp = SQLiteCommon.GetDataTableBySql(sql);
                    if (dttemp.Rows.Count > 0)
                    {
                        sql = string.Format("update ccidphonenumber set phone = '{0}' where ccid = '{1}'", phone, ccid);
                    }
                    else
                    {
                        sql = string.Format("insert into ccidphonenumber(ccid,phone) values('{0}','{1}')", ccid, phone);
                    }
                    // Any positive result counts as success. The list is reloaded synchronously
                    // before Init starts its task, so the refreshed page looks up the new number.
                    if (SQLiteCommon.ExecuteSql(sql) > 0)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Info);
                        }));
                        //获取手机CCID 对应手机号数据集
                        this.InitCCIDPhoneNumber();

                        //重新刷新卡的CCID，与CCID对应的手机号显示
                        this.Init();
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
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
        /// Replaces the list before querying, so when the query throws, the list is left empty or
        /// partly filled instead of null. The backing field is assigned directly, so
        /// CCIDPhoneNumberList raises no change notification. A DBNull value in a column becomes an
        /// empty string through ToString.
        /// </summary>
        public void InitCCIDPhoneNumber()
        {
            try
            {
                this.ccidPhoneNumberList = new List<CCIDPhoneNumberInfo>();
                var dttemp = SQLiteCommon.GetDataTableBySql("select * from ccidphonenumber");
                foreach (DataRow dr in dttemp.Rows)
                {
                    var ccidphonenumber = new CCIDPhoneNumberInfo();
                    ccidphonenumber.ccid = dr["ccid"].ToString();
                    ccidphonenumber.phonenumber = dr["phone"].ToString();
                    this.ccidPhoneNumberList.Add(ccidphonenumber);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Picks the SIMCB device and the reporting device, reads the active slot and the slot
        /// states from the SDK, and rebuilds the slot rows. Every early return still clears IsBusy
        /// through the finally block.
        /// </summary>
        public void Init()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiazai");
                    // Clearing the rows first means any early return, or a failed SDK query,
                    // leaves the page showing no slots instead of stale ones.
                    this.SIMStateList = new ObservableCollection<object>();
                    if (!Global.IsCBConnected)
                    {
                        this.SIMStateList = new ObservableCollection<object>();
                    }
                    var simCBName = string.Empty;
                    // CurrCCID is cleared here and set again only when the active slot is drawn,
                    // or in the else branch when no SIMCB device is found.
                    this.CurrCCID = string.Empty;

                    // Three ways to find the SIMCB name. If the current device is itself a merged
                    // or CB type, its own name is used. If there are several SIMCB devices, or one
                    // SIMCB and several basic devices, every SIMCB must be bound, and the binding
                    // for the current device decides. Otherwise, when a CB is connected, the first
                    // SIMCB is used.
                    if (Global.MergeCBList.Any(t => t == Global.DeviceInfo.deviceType) || Global.CBList.Any(t => t == Global.DeviceInfo.deviceType))
                    {
                        simCBName = Global.DeviceInfo.deviceName;
                    }
                    else if (Global.SIMCBList.Count > 1 || (Global.SIMCBList.Count > 0 && Global.BasicDeviceList.Count > 1))
                    {
                        foreach (var item in Global.SIMCBList)
                        {
                            // A single unbound SIMCB stops the whole load with an error, even when
                            // the current device is bound to a different SIMCB.
                            if (!Global.SIMCBBindingList.Any(t => t.simcbname == item.deviceName))
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingbangdingxianka"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                                return;
                            }
                        }
                        // Yields null when the current device has no binding; the blank check
                        // below then leaves cbDeviceInfo untouched.
                        simCBName = Global.SIMCBBindingList.FirstOrDefault(t => t.devicename == Global.DeviceInfo.deviceName)?.simcbname;
                    }
                    else if (Global.IsCBConnected)
                    {
                        simCBName = Global.SIMCBList.FirstOrDefault()?.deviceName;
                    }

                    if (!string.IsNullOrWhiteSpace(simCBName))
                    {
                        this.cbDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == simCBName);
                    }
                    if (this.cbDeviceInfo != null)
                    {
                        ObservableCollection<object> tempList = new ObservableCollection<object>();
                        // For these device types the SIMCB device also reports its own SIM
                        // service, so it serves both roles and the slot count is fixed by type.
                        if (this.cbDeviceInfo.deviceType == DeviceType.EV785M || this.cbDeviceInfo.deviceType == DeviceType.EV785 ||
                            this.cbDeviceInfo.deviceType == DeviceType.EV785B || this.cbDeviceInfo.deviceType == DeviceType.EV785C ||
                            this.cbDeviceInfo.deviceType == DeviceType.EV785A || this.cbDeviceInfo.deviceType == DeviceType.EV785E)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 5;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.EV780MC)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 7;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.EV784)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 4;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.EV702)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 2;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.EV782 || this.cbDeviceInfo.deviceType == DeviceType.EV782C ||
                            this.cbDeviceInfo.deviceType == DeviceType.EV782E || this.cbDeviceInfo.deviceType == DeviceType.EV782F)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 2;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.CB08)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 8;
                        }
                        else if (this.cbDeviceInfo.deviceType == DeviceType.CB16)
                        {
                            this.excuteDeviceInfo = this.cbDeviceInfo;
                            this.cbsimcount = 16;
                        }
                        else if (Global.DeviceInfo.deviceName != this.cbDeviceInfo.deviceName)
                        {
                            this.excuteDeviceInfo = Global.DeviceInfo;
                        }
                        else if (Global.BasicDeviceList.Count == 1)
                        {
                            this.excuteDeviceInfo = Global.BasicDeviceList.FirstOrDefault();
                        }
                        else if (Global.BasicDeviceList.Count > 1)
                        {
                            // Nested lookup: the binding whose simcbname matches gives a device
                            // name, and that name is looked up in DeviceList. A missing binding
                            // gives null, which is caught by the check below.
                            this.excuteDeviceInfo = Global.DeviceList.FirstOrDefault(p => p.deviceName == Global.SIMCBBindingList.FirstOrDefault(t => t.simcbname == this.cbDeviceInfo.deviceName)?.devicename);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingbangdingxianka"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                            return;
                        }
                        if (this.excuteDeviceInfo == null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingbangdingxianka"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                            return;
                        }

                        var getcsim = false;
                        var getstate = false;
                        var pSIMCBCurModel = new IntPtr();
                        var pSIMCBStateModel = new IntPtr();
                        // Both queries are made under the shared SDK lock, so other code that
                        // takes the same lock cannot issue SDK calls between them.
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog(string.Format("Send SIMCB_GetCurSIM_Multi({0},IntPtr)", this.cbDeviceInfo.deviceName));
                            getcsim = SmartPhoneBoxSDK.SIMCB_GetCurSIM_Multi(this.cbDeviceInfo.deviceName, ref pSIMCBCurModel);
                            CommonExcute.WriteLog("Return SIMCB_GetCurSIM_Multi " + getcsim.ToString());

                            CommonExcute.WriteLog(string.Format("Send SIMCB_GetCurState_Multi({0},IntPtr)", this.cbDeviceInfo.deviceName));
                            getstate = SmartPhoneBoxSDK.SIMCB_GetCurState_Multi(this.cbDeviceInfo.deviceName, ref pSIMCBStateModel);
                            CommonExcute.WriteLog("Return SIMCB_GetCurState_Multi " + getstate.ToString());
                        }
                        DeviceCBCarInfo deviceCBCarModel = GlobalDBList.DeviceCBCarList.FirstOrDefault(t => t.devicename == simCBName);
                        // The CCID list is reloaded when it was never loaded, is empty, or its
                        // first row has a blank phone number. InitSIMNumber is then called for the
                        // SIMCB device at the same time.
                        if (this.ccidPhoneNumberList == null || this.ccidPhoneNumberList.Count == 0 || string.IsNullOrWhiteSpace(this.ccidPhoneNumberList[0].phonenumber))
                        {
                            //获取手机CCID 对应手机号数据集
                            this.InitCCIDPhoneNumber();
                            CommonExcute.InitSIMNumber(cbDeviceInfo);
                        }
                        // The non-short-circuit & is used here; both calls have already run, and
                        // only a result where both succeed is used. Otherwise SIMStateList stays
                        // the empty collection set above.
                        if (getcsim & getstate)
                        {
                            // Each struct is copied before its native buffer is freed. simid and
                            // state are then read from these managed copies, including later by
                            // CheckAllCCID.
                            this.currSIMModel = (SIMCBCur)Marshal.PtrToStructure(pSIMCBCurModel, typeof(SIMCBCur));
                            SmartPhoneBoxSDK.Free(pSIMCBCurModel);
                            this.simStateModel = (SIMCBState)Marshal.PtrToStructure(pSIMCBStateModel, typeof(SIMCBState));
                            SmartPhoneBoxSDK.Free(pSIMCBStateModel);
                            // The StackPanels, Images and Buttons are dispatcher objects, so they
                            // are created on the UI thread that will show them.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Each slot adds four rows to tempList: header with icons and
                                // switch button, insertion state, CCID, and phone number. For
                                // example, 5 slots give 20 entries.
                                for (var i = 0; i < this.cbsimcount; i++)
                                {
                                    StackPanel sp1 = new StackPanel();
                                    sp1.Margin = new System.Windows.Thickness(0, 20, 0, 0);
                                    sp1.Height = 30;
                                    sp1.Orientation = Orientation.Horizontal;
                                    TextBlock tb1 = new TextBlock();
                                    tb1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    tb1.Text = string.Format("SIM{0}", i + 1);
                                    sp1.Children.Add(tb1);
                                    Image im1 = new Image();
                                    im1.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                    im1.Height = 15;
                                    im1.Width = 25;
                                    // The icons use relative pack URIs, so the image files are
                                    // resolved from the application's own resources.
                                    if (this.simStateModel.state[i] == 1)
                                    {
                                        im1.Source = new BitmapImage(new Uri("/Icon/havesim.png", UriKind.Relative));
                                    }
                                    else
                                    {
                                        im1.Source = new BitmapImage(new Uri("/Icon/notsim.png", UriKind.Relative));
                                    }
                                    sp1.Children.Add(im1);
                                    if (i == this.currSIMModel.simid)
                                    {
                                        Image im2 = new Image();
                                        im2.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                        im2.Height = 15;
                                        im2.Width = 15;
                                        im2.Source = new BitmapImage(new Uri("/Icon/currsim.png", UriKind.Relative));
                                        sp1.Children.Add(im2);
                                    }
                                    // A switch button appears only for a slot that holds a card
                                    // and is not already active.
                                    if (this.simStateModel.state[i] == 1 && i != this.currSIMModel.simid)
                                    {
                                        Button btnswitch = new Button();
                                        // The button carries the zero-based slot index as its
                                        // Content (the slot labelled SIM3 carries "2"). The
                                        // handler parses that back instead of using i, which a
                                        // lambda in a for loop would share across all iterations.
                                        btnswitch.Content = i.ToString();
                                        btnswitch.Height = 15;
                                        btnswitch.Width = 15;
                                        btnswitch.Style = Application.Current.Resources["ChangeButton"] as Style;
                                        btnswitch.Margin = new Thickness(10, 0, 0, 0);
                                        btnswitch.ToolTip = CommonExcute.GetStringByName("qiehuan");
                                        btnswitch.Click += (s, a) =>
                                        {
                                            var index = Convert.ToInt32(btnswitch.Content);
                                            // Passes the fields as they are at click time; isInit
                                            // keeps its default of true, so the page reloads after
                                            // the switch.
                                            this.SwitchSIM(this.excuteDeviceInfo, this.cbDeviceInfo, index);
                                        };
                                        sp1.Children.Add(btnswitch);
                                    }
                                    tempList.Add(sp1);
                                    StackPanel sp2 = new StackPanel();
                                    sp2.Height = 20;
                                    sp2.Orientation = Orientation.Horizontal;
                                    TextBlock tb2 = new TextBlock();
                                    tb2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    tb2.Text = CommonExcute.GetStringByName("chakazhuangtai:");
                                    sp2.Children.Add(tb2);
                                    TextBlock tb3 = new TextBlock();
                                    tb3.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                    tb3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    if (this.simStateModel.state[i] == 1)
                                    {
                                        tb3.Text = CommonExcute.GetStringByName("yicharu");
                                    }
                                    else
                                    {
                                        tb3.Text = CommonExcute.GetStringByName("weicharu");
                                    }
                                    sp2.Children.Add(tb3);
                                    if (i == this.currSIMModel.simid)
                                    {
                                        TextBlock tb4 = new TextBlock();
                                        tb4.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        tb4.Text = CommonExcute.GetStringByName("(zhengzaishiyong)");
                                        sp2.Children.Add(tb4);
                                    }
                                    tempList.Add(sp2);
                                    StackPanel sp3 = new StackPanel();
                                    sp3.Orientation = Orientation.Horizontal;
                                    sp3.Height = 20;
                                    TextBlock tb5 = new TextBlock();
                                    tb5.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    tb5.Text = "CCID :";
                                    sp3.Children.Add(tb5);
                                    // For the active slot, the CCID comes live from the reporting
                                    // device. It overwrites the stored per-slot entry when that
                                    // entry is missing or holds a different CCID, which drops any
                                    // phone number held in that entry. CurrCCID is set so that
                                    // Save targets this card.
                                    if (this.currSIMModel.simid == i)
                                    {
                                        TextBlock tb51 = new TextBlock();
                                        tb51.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                        tb51.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        tb51.Text = this.excuteDeviceInfo.CCID;
                                        sp3.Children.Add(tb51);

                                        if (deviceCBCarModel.listccidphonenumber[i] == null || deviceCBCarModel.listccidphonenumber[i].ccid != this.excuteDeviceInfo.CCID)
                                        {
                                            deviceCBCarModel.listccidphonenumber[i] = new CCIDPhoneNumberInfo()
                                            {
                                                ccid = this.excuteDeviceInfo.CCID
                                            };
                                        }
                                        this.CurrCCID = this.excuteDeviceInfo.CCID;
                                    }
                                    else if (deviceCBCarModel.listccidphonenumber[i] != null)
                                    {
                                        TextBlock tb52 = new TextBlock();
                                        tb52.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                        tb52.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        tb52.Text = deviceCBCarModel.listccidphonenumber[i].ccid;
                                        sp3.Children.Add(tb52);
                                    }
                                    tempList.Add(sp3);
                                    StackPanel sp4 = new StackPanel();
                                    sp4.Orientation = Orientation.Horizontal;
                                    sp4.Height = 20;
                                    TextBlock tb6 = new TextBlock();
                                    tb6.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    tb6.Text = CommonExcute.GetStringByName("shoujihaoma:");
                                    sp4.Children.Add(tb6);
                                    // The phone number is found by the slot's recorded CCID. For
                                    // the active slot, CurrPhoneNumber is set even when no row
                                    // matches, which clears it to null.
                                    if (deviceCBCarModel.listccidphonenumber[i] != null)
                                    {
                                        var temp = this.ccidPhoneNumberList.FirstOrDefault(t => t.ccid == deviceCBCarModel.listccidphonenumber[i].ccid);
                                        if (temp != null)
                                        {
                                            TextBlock tb7 = new TextBlock();
                                            tb7.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                            tb7.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                            tb7.Text = temp.phonenumber;
                                            sp4.Children.Add(tb7);
                                        }
                                        if (this.currSIMModel.simid == i)
                                        {
                                            this.CurrPhoneNumber = temp?.phonenumber;
                                        }
                                    }
                                    tempList.Add(sp4);

                                }
                                // The whole collection is assigned once, so the binding gets a
                                // single change notification instead of one per added row.
                                SIMStateList = tempList;
                            }));
                        }
                    }
                    else
                    {
                        // Without a SIMCB device, the page falls back to the current device's CCID
                        // and its stored number; CurrPhoneNumber is left unchanged when no row
                        // matches.
                        this.CurrCCID = Global.DeviceInfo?.CCID;
                        if (!string.IsNullOrWhiteSpace(CurrCCID))
                        {
                            var temp = this.ccidPhoneNumberList.FirstOrDefault(t => t.ccid == CurrCCID);
                            if (temp != null)
                            {
                                this.CurrPhoneNumber = temp.phonenumber;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged; whatever rows were already assigned stay on screen.
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }
        /// <summary>
        /// 切SIM卡
        /// </summary>
        private void SwitchSIM(DeviceInfo excuteDeviceInfo, DeviceInfo cbDeviceInfo, int index, bool isInit = true)
        {
            // Switches the SIMCB device to one slot and, for merged device types, waits until the
            // new card is read and registered. Unlike CheckAllCCID, the switch is tried once,
            // under the SDK lock, and polling starts without the ten-second settle.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuanka");
                    var switchsign = false;
                    var simcardsign = false;
                    var changesign = false;
                    var samesign = false;
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog(string.Format("Send SIMCB_SwitchID_Multi({0},{1})", cbDeviceInfo.deviceName, (byte)index));
                        switchsign = SmartPhoneBoxSDK.SIMCB_SwitchID_Multi(cbDeviceInfo.deviceName, (byte)index);
                        CommonExcute.WriteLog("Return SIMCB_SwitchID_Multi " + switchsign.ToString());
                    }
                    // Merged types are the ones whose SIM service reports the new card; only for
                    // them does the polling below run.
                    if (Global.MergeCBList.Any(t => t == excuteDeviceInfo.deviceType))
                    {
                        samesign = true;
                    }
                    if (switchsign)
                    {
                        if (samesign)
                        {
                            var getsimservicesign = false;
                            // Polling has two stages. The first non-blank ccid marks the card as
                            // read (simcardsign). A ccid together with a non-blank
                            // service_provider marks it as registered (changesign) and ends the
                            // loop. At most 60 polls three seconds apart, about three minutes.
                            for (var j = 0; j < 60; j++)
                            {
                                // If IsBusy is cleared elsewhere or the device disconnects, the
                                // method returns. The status refresh, the error dialogs and the
                                // reload below are all skipped.
                                if (Global.IsBusy && Global.IsDeviceConnected)
                                {
                                    var pSIMService = new IntPtr();
                                    CommonExcute.WriteLog(string.Format("Send GetSIMService_Multi({0},IntPtr)", excuteDeviceInfo.deviceName));
                                    var getsimservice = SmartPhoneBoxSDK.GetSIMService_Multi(excuteDeviceInfo.deviceName, ref pSIMService);
                                    CommonExcute.WriteLog("Return GetSIMService_Multi " + getsimservice.ToString());
                                    if (getsimservice)
                                    {
                                        SIMService_t sIMServiceModel = new SIMService_t();
                                        sIMServiceModel = (SIMService_t)Marshal.PtrToStructure(pSIMService, typeof(SIMService_t));
                                        // The SDK buffer is released right after the struct is
                                        // copied out, on every successful poll.
                                        SmartPhoneBoxSDK.Free(pSIMService);
                                        CommonExcute.WriteLog(string.Format("GetSIMService_Multi Model: {0}", sIMServiceModel.ObjectToString()));
                                        if (!string.IsNullOrWhiteSpace(sIMServiceModel.sim_ccid))
                                        {
                                            excuteDeviceInfo.CCID = sIMServiceModel.sim_ccid;
                                            // getsimservicesign makes CheckCloudManageSIMPin run
                                            // only once per switch, even though both branches can
                                            // match in the same poll and later polls repeat the
                                            // first branch.
                                            if (!getsimservicesign)
                                            {
                                                CommonExcute.CheckCloudManageSIMPin(excuteDeviceInfo);
                                                getsimservicesign = true;
                                            }
                                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaizhucewangluo");
                                            simcardsign = true;
                                        }
                                        if (!string.IsNullOrWhiteSpace(sIMServiceModel.sim_ccid) && !string.IsNullOrWhiteSpace(sIMServiceModel.service_provider))
                                        {
                                            excuteDeviceInfo.CCID = sIMServiceModel.sim_ccid;
                                            if (!getsimservicesign)
                                            {
                                                CommonExcute.CheckCloudManageSIMPin(excuteDeviceInfo);
                                                getsimservicesign = true;
                                            }
                                            simcardsign = true;
                                            changesign = true;
                                            break;
                                        }
                                    }

                                    System.Threading.Thread.Sleep(3000);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            // Clears the cached service name and runs the global timer handler
                            // directly, with null sender and args, so the shared status is
                            // recomputed right away.
                            Global.SIMServiceName = string.Empty;
                            Global.OnTimerTick(null, null);
                            // The two checks are independent. A card that never reported a CCID
                            // also has changesign false, so it produces both error messages one
                            // after the other.
                            if (!simcardsign)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("chongqimokuaishibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                            if (!changesign)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("zhucewangluoshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                                }));
                            }
                            // A caller can pass isInit false to skip the reload and the operator
                            // refresh; the switch buttons built in Init use the default of true.
                            if (isInit)
                            {
                                this.Init();
                                Global.InitOperatorInfo();
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("huankashibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                            }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        public string CurrPhoneNumber
        {
            // CurrPhoneNumber is bound for editing and is what Save writes. Init sets it from
            // worker threads in its else branch and on the dispatcher for the active slot.
            get { return currPhoneNumber; }
            set
            {
                currPhoneNumber = value;
                RaisePropertyChanged("CurrPhoneNumber");
            }
        }

        public ObservableCollection<object> SIMStateList
        {
            // Holds ready-built StackPanel rows, four per slot, instead of data items. They are
            // created on the dispatcher and replaced as a whole by each successful Init.
            get { return simStateList; }
            set
            {
                simStateList = value;
                RaisePropertyChanged("SIMStateList");
            }
        }

        public string CurrCCID
        {
            // The CCID that Save uses as its key. It is blank while Init is running and is filled
            // only for the active slot or the fallback device.
            get { return currCCID; }
            set
            {
                currCCID = value;
                RaisePropertyChanged("CurrCCID");
            }
        }

        public List<CCIDPhoneNumberInfo> CCIDPhoneNumberList
        {
            // A change notification is raised only when the list is set through this property;
            // InitCCIDPhoneNumber assigns the field and raises none.
            get { return ccidPhoneNumberList; }
            set
            {
                ccidPhoneNumberList = value;
                RaisePropertyChanged("CCIDPhoneNumberList");
            }
        }

        #region 实现导航的接口

        public bool OnNavigatedFrom()
        {
            // Leaving the page is always allowed; no pending work is checked.
            return true;
        }

        public void OnNavigatedTo()
        {
            // Every visit reloads the device state and redraws the slots on a new worker task.
            Init();
        }

        #endregion
    }
}
