/*
 * View model behind the device management page. It reads device and module information, checks,
 * downloads and flashes firmware, resets devices to factory settings, syncs the clock, runs a call
 * test, and manages SIM PINs that are kept in a local ccidpin table. Most commands hand their work
 * to a Task and report back through Application.Current.Dispatcher, while Global.IsBusy and
 * Global.BusyIndicateMsg drive a shared busy overlay that these tasks set and clear. Firmware
 * moves from a check that stores a URL and MD5 (CheckUpdate, MCCheckUpdate, AutoCheckUpdate), to a
 * download that fills SelectFileName or an MCn file name, to UpdateDevice or MCUpdateDevice, and
 * both of those end in mUpdateDevice. PIN commands first read the active card's CCID, then take a
 * PIN from the typed box or from the stored row, and send AT commands whose success rewrites that
 * row.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Provides OnNavigatedFrom and OnNavigatedTo for Infrastructure.INavigate, and entering the
    /// page is what triggers the first read of device information. GetDeviceManageViewModel hands
    /// out one shared instance, but the constructor is public, so callers that use new get a
    /// separate object with its own fields. Static state such as Global.IsBusy, Global.IsUpdateing
    /// and Global.DeviceInfo is shared by every instance either way.
    /// </summary>
    public class DeviceManageViewModel : ViewModelBase, Infrastructure.INavigate
    {
        #region 参数定义
        /// <summary>
        /// Cached instance returned by GetDeviceManageViewModel. It is created on the first request
        /// and then kept for the life of the process, so every page that goes through that method
        /// sees the same fields, selected files and PIN boxes.
        /// </summary>
        private static DeviceManageViewModel thisModel = null;
        #endregion

        #region 构造函数
        /// <summary>
        /// Only wires the commands and reads nothing from the device, so a new instance shows empty
        /// values until OnNavigatedTo or Init runs. The parameterless commands act on the connected
        /// device. The RelayCommand&lt;string&gt; ones pass the bound parameter on to pick one
        /// module.
        /// </summary>
        public DeviceManageViewModel()
        {
            this.ResfactoryCommand = new RelayCommand(() => this.Resfactory());
            this.SelectFileCommand = new RelayCommand(() => this.SelectFile());
            this.UpdateDeviceCommand = new RelayCommand(() => this.UpdateDevice());
            this.CheckUpdateCommand = new RelayCommand(() => this.CheckUpdate());
            this.CommandDownload = new RelayCommand(() => this.Download());
            this.CommandSyncTime = new RelayCommand(() => this.SyncTime());
            this.CommandLastUpdateCheck = new RelayCommand(() => this.LastUpdateCheck());
            this.CommandNewUpdateCheck = new RelayCommand(() => this.NewUpdateCheck());
            // These commands take method groups instead of lambdas. When executed, both forms just
            // call the private method with no arguments.
            this.CommandStartAutoUpdate = new RelayCommand(StartAutoUpdate);
            this.CommandStopAutoUpdate = new RelayCommand(StopAutoUpdate);
            // The string parameter comes from the view. The methods below only recognise MC1, MC2,
            // MC3, MC4 and MC41. Any other value matches no case in their switches, so the
            // defaults set before each switch stay in place.
            this.CommandMCResfactory = new RelayCommand<string>((o) => MCResfactory(o));
            this.CommandMCCheckUpdate = new RelayCommand<string>((o) => MCCheckUpdate(o));
            this.CommandMCSelectFile = new RelayCommand<string>((o) => MCSelectFile(o));
            this.CommandMCUpdateDevice = new RelayCommand<string>((o) => MCUpdateDevice(o));
            this.CommandMCDownload = new RelayCommand<string>((o) => MCDownload(o));
            this.CommandAutoUpdateAllDevice = new RelayCommand(AutoUpdateAllDevice);
            this.CommandFileManage = new RelayCommand(FileManage);
            this.CommandSetCurrSimPin = new RelayCommand(SetCurrSimPin);
            this.CommandCloseCurrSimPin = new RelayCommand(CloseCurrSimPin);
            this.CommandUpdateCurrSimPin = new RelayCommand(UpdateCurrSimPin);
            this.CommandUpdateAllSimPin = new RelayCommand(UpdateAllSimPin);
            this.CommandSetAllSimPin = new RelayCommand(SetAllSimPin);
            this.CommandCloseAllSimPin = new RelayCommand(CloseAllSimPin);
            this.CommandExportSimPin = new RelayCommand(ExportSimPin);
            this.CommandSelectPinState = new RelayCommand(SelectPinState);
            this.CommandImportSimPin = new RelayCommand(ImportSimPin);
            this.CommandCopyDeviceName = new RelayCommand(CopyDeviceName);
            this.CommandFJVersionTest = new RelayCommand(FJVersionTest);
        }
        #endregion

        #region 对外数据字段定义

        /// <summary>
        /// Factory reset of the connected device. Resfactory shows a confirmation first and ignores
        /// MT7688 devices.
        /// </summary>
        public ICommand ResfactoryCommand { get; set; }

        public ICommand SelectFileCommand { get; set; }

        public ICommand UpdateDeviceCommand { get; set; }

        public ICommand CheckUpdateCommand { get; set; }

        public ICommand CommandDownload { get; set; }

        public ICommand CommandSyncTime { get; set; }

        public ICommand CommandLastUpdateCheck { get; set; }

        public ICommand CommandNewUpdateCheck { get; set; }

        public ICommand CommandStartAutoUpdate { get; set; }

        public ICommand CommandStopAutoUpdate { get; set; }

        /// <summary>
        /// The MC-prefixed commands each act on one module chosen by the string parameter. MC1 to
        /// MC4 map to channels 0 to 3 and MC41 maps to the AS04 module.
        /// </summary>
        public ICommand CommandMCResfactory { get; set; }

        public ICommand CommandMCCheckUpdate { get; set; }

        public ICommand CommandMCSelectFile { get; set; }

        public ICommand CommandMCUpdateDevice { get; set; }

        public ICommand CommandMCDownload { get; set; }

        /// <summary>
        /// Runs the check, download and flash for every module one after another, with no dialog
        /// between them.
        /// </summary>
        public ICommand CommandAutoUpdateAllDevice { get; set; }

        public ICommand CommandFileManage { get; set; }

        public ICommand CommandSetCurrSimPin { get; set; }

        public ICommand CommandCloseCurrSimPin { get; set; }

        public ICommand CommandUpdateCurrSimPin { get; set; }

        public ICommand CommandUpdateAllSimPin { get; set; }

        public ICommand CommandSetAllSimPin { get; set; }

        public ICommand CommandCloseAllSimPin { get; set; }

        public ICommand CommandExportSimPin { get; set; }

        public ICommand CommandSelectPinState { get; set; }

        public ICommand CommandImportSimPin { get; set; }

        public ICommand CommandCopyDeviceName { get; set; }

        /// <summary>
        /// Runs the call-based feature test in FJVersionTest and shows its outcome through
        /// FJVersionTestContent.
        /// </summary>
        public ICommand CommandFJVersionTest { get; set; }

        #endregion

        /// <summary>
        /// Every query in this class is built by string interpolation, so every user-supplied or
        /// device-supplied value must pass through here first.
        /// </summary>
        private static string SqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. A null
            // input stays null and interpolates as an empty string.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Draws the PIN from RandomNumberGenerator. Each call creates its own generator, and the
        /// using block disposes it once the four bytes have been read.
        /// </summary>
        private static string CreateRandomPin()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                // Four bytes read as an unsigned 32-bit value give a number from 0 to 4294967295,
                // which the modulo below folds into the four-digit range.
                var bytes = new byte[4];
                rng.GetBytes(bytes);
                // The modulo gives 0 to 8998, so the PIN is always four digits, from 1000 to 9998.
                // For example, a random value of 9000 gives 9000 % 8999 = 1, so the PIN is 1001.
                return (1000 + (int)(BitConverter.ToUInt32(bytes, 0) % 8999)).ToString();
            }
        }

        /// <summary>
        /// Temporarily turns the feature on, places a test call, and reads the result from whether
        /// the call reaches CONNECTED. It then writes the device's own stored flag back, so the
        /// test does not change the device setting.
        /// </summary>
        private void FJVersionTest()
        {
            // Runs on a pool thread, so the waits below, which can add up to 10 s and then 90 s,
            // do not hold the UI thread. FJVersionTestContent is written from this thread on every
            // path.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Busy is set before the connection check. Even the disconnected branch shows
                    // the overlay briefly, and the finally clears it.
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiceshi");

                    // A disconnected device goes straight to the failure text. No SDK call is made
                    // and the device flag is not touched.
                    if (Global.IsDeviceConnected)
                    {
                        // Forced to 1 for the duration of the test. The original value is restored
                        // from Global.DeviceInfo.IsFjVersion after the call.
                        bool outSetFjVersionBool = true;
                        // The byte sent here is 1 because the flag was just forced to true. The
                        // same expression appears in the log line and in the call, so the log
                        // matches what was sent.
                        CommonExcute.WriteLog($"Send SetFJVersion_Multi({Global.DeviceInfo.deviceName},{(outSetFjVersionBool ? (byte)1 : (byte)0)})");
                        var setFjVersionResult = SmartPhoneBoxSDK.SetFJVersion_Multi(Global.DeviceInfo.deviceName, outSetFjVersionBool ? (byte)1 : (byte)0);
                        CommonExcute.WriteLog($"Return SetFJVersion_Multi [{setFjVersionResult}]");

                        // When the SDK refuses the temporary switch, no call is placed and no
                        // restore call is sent. The failure text is shown.
                        if (setFjVersionResult)
                        {
                            bool dialResult = false;
                            // The number dialled for the test is fixed and is passed to whichever
                            // dial variant is chosen below.
                            var dialTestPhone = "114";
                            // Uses the password dial only when cloud management, its device
                            // password and a SIM PIN are all configured. The log line masks the
                            // password with stars.
                            if (Global.TempCloudManage.IsEnable && Global.TempCloudManage.DevicePasswordEnable && !string.IsNullOrWhiteSpace(Global.TempCloudManage.DHBSIMPIN))
                            {
                                CommonExcute.WriteLog($"Send PasswordDial_Multi({Global.DeviceInfo.deviceName},{dialTestPhone},****)");
                                dialResult = SmartPhoneBoxSDK.PasswordDial_Multi(Global.DeviceInfo.deviceName, dialTestPhone, Global.TempCloudManage.DevicePassword);
                                CommonExcute.WriteLog("Return PasswordDial_Multi " + dialResult);
                            }
                            else
                            {
                                CommonExcute.WriteLog($"Send Dial_Multi({Global.DeviceInfo.deviceName},{dialTestPhone})");
                                dialResult = SmartPhoneBoxSDK.Dial_Multi(Global.DeviceInfo.deviceName, dialTestPhone);
                                CommonExcute.WriteLog("Return Dial_Multi " + dialResult);
                            }
                            // A false return from the dial call skips both waits and the hang-up,
                            // and leads straight to the failure text.
                            if (dialResult)
                            {
                                // Reset so that the result now means "call left the idle state"
                                // rather than "dial command accepted".
                                dialResult = false;
                                // Waits up to 10 × 1 s for the device to report OUTGOING or
                                // CONNECTED. These states come from Global.DeviceInfo, which is
                                // updated elsewhere while this loop sleeps.
                                for (int i = 0; i < 10; i++)
                                {
                                    if (Global.DeviceInfo.deviceWorkState == DeivceWorkState.OUTGOING || Global.DeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                                    {
                                        dialResult = true;
                                        break;
                                    }
                                    Thread.Sleep(1000);
                                }

                                // Reaching OUTGOING or CONNECTED within the first 10 s is what
                                // allows the second, longer wait for CONNECTED.
                                if (dialResult)
                                {
                                    dialResult = false;
                                    // The second stage waits up to 30 × 3 s = 90 s for CONNECTED.
                                    // An outgoing call that never connects is reported as
                                    // "wufanji", not as a failure.
                                    for (int i = 0; i < 30; i++)
                                    {
                                        if (Global.DeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                                        {
                                            dialResult = true;
                                            break;
                                        }
                                        Thread.Sleep(3000);
                                    }

                                    // CONNECTED within the 90 s shows youfanji. A call that stayed
                                    // OUTGOING shows wufanji.
                                    if (dialResult)
                                    {
                                        FJVersionTestContent = CommonExcute.GetStringByName("youfanji");
                                    }
                                    else
                                    {
                                        FJVersionTestContent = CommonExcute.GetStringByName("wufanji");
                                    }

                                    // Hangs up only on the path where the call actually started.
                                    // The failure paths never reach this.
                                    bool hangUpResult;
                                    // The hang-up result is only logged. The test outcome text has
                                    // already been set above, so a failed hang-up does not change
                                    // what the user sees.
                                    CommonExcute.WriteLog($"Send HangUp_Multi({Global.DeviceInfo.deviceName})");
                                    hangUpResult = SmartPhoneBoxSDK.HangUp_Multi(Global.DeviceInfo.deviceName);
                                    CommonExcute.WriteLog("Return HangUp_Multi " + hangUpResult);
                                }
                                else
                                {
                                    // Neither OUTGOING nor CONNECTED was seen within 10 s of a
                                    // dial the device accepted.
                                    FJVersionTestContent = CommonExcute.GetStringByName("jianceshibai");
                                }
                            }
                            else
                            {
                                FJVersionTestContent = CommonExcute.GetStringByName("jianceshibai");
                            }

                            // Runs whether or not the dial succeeded, so the feature flag is put
                            // back after every test that got past the first SetFJVersion call.
                            CommonExcute.WriteLog($"Send SetFJVersion_Multi({Global.DeviceInfo.deviceName},{(Global.DeviceInfo.IsFjVersion ? (byte)1 : (byte)0)})");
                            setFjVersionResult = SmartPhoneBoxSDK.SetFJVersion_Multi(Global.DeviceInfo.deviceName, Global.DeviceInfo.IsFjVersion ? (byte)1 : (byte)0);
                            CommonExcute.WriteLog($"Return SetFJVersion_Multi [{setFjVersionResult}]");
                        }
                        else
                        {
                            FJVersionTestContent = CommonExcute.GetStringByName("jianceshibai");
                        }
                    }
                    else
                    {
                        // A disconnected device is reported with the same failure text as a failed
                        // dial, so the text alone does not tell the two apart.
                        FJVersionTestContent = CommonExcute.GetStringByName("jianceshibai");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the SDK, the string lookup or the log writer all end here.
                    // The user sees them only as a failed test.
                    CommonExcute.WriteException(ex);
                    FJVersionTestContent = CommonExcute.GetStringByName("jianceshibai");
                }
                finally
                {
                    // Cleared in the finally so the overlay ends on every path, including the
                    // early disconnected one.
                    Global.IsBusy = false;
                }
            });
        }


        /// <summary>
        /// Copies the serial number, not the device name, despite the command's name.
        /// </summary>
        private void CopyDeviceName()
        {
            // Copies from this view model's ProductInfo, so the value is whatever the last Init or
            // OnNavigatedTo read. The command runs on the UI thread, which the clipboard call
            // requires.
            Clipboard.SetDataObject(this.DeviceInfo.serial_num);
        }

        /// <summary>
        /// 导入PIN SIM卡信息
        /// </summary>
        private void ImportSimPin()
        {
            // This try only covers the dialog and starting the task. Failures inside the
            // background work are caught by the task's own handler and shown from there.
            try
            {
                // Both .xls and .xlsx are offered in the filter. How each one is parsed is left to
                // CommonExcute.ExcelToDataTable.
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls;*.xlsx";
                // Cancelling the dialog ends the command with no message and no database change.
                if (fileDialog.ShowDialog() == true)
                {
                    // The file is parsed and written on a worker thread. The dialog result is read
                    // before the thread starts, so FileName is already fixed.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The sheet must have columns named ccid, pin, isenable and
                            // updatetime. A missing column throws on the row indexer and is
                            // reported through the catch as an import failure.
                            var excelDataTable = CommonExcute.ExcelToDataTable(fileDialog.FileName);
                            // A null table or a table with no rows shows the failure message, and
                            // ccidpin is left unchanged.
                            if (excelDataTable != null && excelDataTable.Rows.Count > 0)
                            {
                                // Import replaces data: every CCID in the sheet is first removed
                                // from ccidpin and then re-inserted. Rows for CCIDs not in the
                                // sheet are left untouched.
                                var updateCcidList = new List<string>();
                                foreach (DataRow dataRow in excelDataTable.Rows)
                                {
                                    // Each CCID is quoted and escaped here so the list can be
                                    // joined straight into the IN clause. For example, CCIDs A and
                                    // B become ccid in ('A','B').
                                    updateCcidList.Add("'" + SqlValue(dataRow["ccid"].ToString()) + "'");
                                }
                                // One IN list holds all rows, so a sheet with the same CCID twice
                                // still deletes once and then inserts both rows.
                                var insertSqlList = new List<string>();
                                // All insert statements are built before anything is deleted. A
                                // row with a missing column therefore throws here, before the
                                // table is touched.
                                foreach (DataRow dataRow in excelDataTable.Rows)
                                {
                                    // Every column is stored as the text from the cell's ToString,
                                    // so isenable and updatetime keep whatever form the sheet
                                    // used. For example, a numeric cell 1 is stored as 1 and a
                                    // date cell as its default string form.
                                    insertSqlList.Add($"insert into ccidpin(ccid,pin,isenable,updatetime) values('{SqlValue(dataRow["ccid"].ToString())}','{SqlValue(dataRow["pin"].ToString())}','{SqlValue(dataRow["isenable"].ToString())}','{SqlValue(dataRow["updatetime"].ToString())}')");
                                }
                                // The delete runs first and each insert runs as its own statement.
                                // If an insert fails part-way, the CCIDs after it stay deleted
                                // while the rows before it are already written.
                                var sql = $"delete from ccidpin where ccid in ({string.Join(",", updateCcidList)})";
                                SQLiteCommon.ExecuteSql(sql);
                                foreach (var insertSql in insertSqlList)
                                {
                                    SQLiteCommon.ExecuteSql(insertSql);
                                }
                                // Dialogs have to be shown on the UI thread, so every message from
                                // this task goes through the dispatcher. Invoke waits until the
                                // dialog is closed before the task goes on to its finally.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daoruwancheng"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushibai"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The exception message is appended to the failure text, so the
                                // user sees why the import stopped, for example a missing column
                                // name.
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("daorushibai") + ex.Message, CommonExcute.GetStringByName("tishi"));
                            });
                        }
                        finally
                        {
                            // Busy is never set to true in this method, but it is cleared here on
                            // every outcome.
                            Global.IsBusy = false;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Only errors from the dialog itself reach here, and they are logged without a
                // message.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Queries whether the SIM lock is on for the card currently in use. It only shows the
        /// result and stores nothing.
        /// </summary>
        private void SelectPinState()
        {
            // When no device is connected the command does nothing and shows no message.
            if (Global.IsDeviceConnected)
            {
                // The AT query and the waits between tries run on a pool thread. Only the result
                // dialogs come back to the UI thread.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");

                        bool result = false;
                        // Holds the last raw reply. After the loop it is parsed only when one of
                        // the attempts contained ok.
                        string tool = string.Empty;

                        //查询PIN状态
                        string queryPinState = "at+clck=\"SC\",2";
                        // Up to 3 attempts, 1 s apart. Any reply containing "ok"
                        // (case-insensitive) counts as an answer.
                        for (int i = 0; i < 3; i++)
                        {
                            CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo?.deviceName},{queryPinState})");
                            // The SDK returns a native ANSI string. It is copied into a managed
                            // string first and then given back to SmartPhoneBoxSDK.Free, so the
                            // copy has to come before the Free.
                            IntPtr excuteAtCommand_MultiPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo?.deviceName, queryPinState);
                            tool = Marshal.PtrToStringAnsi(excuteAtCommand_MultiPtr);
                            SmartPhoneBoxSDK.Free(excuteAtCommand_MultiPtr);
                            CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + tool);
                            // A blank or null reply counts as no answer. Only the reply that
                            // contains ok is kept for parsing.
                            if (!string.IsNullOrWhiteSpace(tool) && tool.ToLower().Contains("ok"))
                            {
                                result = true;
                                break;
                            }
                            Thread.Sleep(1000);
                        }
                        if (result)
                        {
                            // Strips the reply down to the bare status field. For example, "+CLCK:
                            // 1\r\n\r\nOK" becomes "1", which means enabled. Anything else,
                            // including "0", is shown as disabled.
                            tool = tool.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("OK", "").Replace("+CLCK:", "");
                            bool isEnable = tool == "1";
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (isEnable)
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qiyong"), CommonExcute.GetStringByName("tishi"));
                                }
                                else
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("tingyong"), CommonExcute.GetStringByName("tishi"));
                                }
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // All three tries came back without ok. The failure is shown as an
                                // error and nothing is stored.
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged. Unlike the success and failure branches, the
                        // user sees no message.
                        CommonExcute.WriteException(ex);
                    }
                    finally
                    {
                        Global.IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// 导出PIN SIM卡信息
        /// </summary>
        private void ExportSimPin()
        {
            try
            {
                // Only .xls is offered, matching DefaultExt. The sheet itself is written by
                // CommonExcute.DataTableToExcel.
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = $"{CommonExcute.GetStringByName("excelwenjian")}|*.xls";
                fileDialog.DefaultExt = "xls";
                if (fileDialog.ShowDialog() == true)
                {
                    // The table is read on the UI thread so the empty case can show its message
                    // directly. Only the file write runs in the background.
                    string sql = $"select * from ccidpin";
                    // select * exports every column of ccidpin, including the ccid, pin, isenable
                    // and updatetime columns that ImportSimPin reads back. A file exported here
                    // can therefore be imported again as it is.
                    var dt = SQLiteCommon.GetDataTableBySql(sql);
                    // With no stored PINs, no file is created and the user is told there is
                    // nothing to export.
                    if (dt.Rows.Count > 0)
                    {
                        // Only the file write runs on the pool thread. The table read above has
                        // already finished on the UI thread.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");
                                CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                                // Busy is cleared before the success dialog so the overlay is gone
                                // while the message is open. The finally clears it again on the
                                // error path.
                                Global.IsBusy = false;

                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochuwancheng"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("daochushibai") + ex.Message, CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            finally
                            {
                                Global.IsBusy = false;
                            }
                        });
                    }
                    else
                    {
                        // Runs on the UI thread directly, since this branch never left it.
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyoukedaochushuju"), CommonExcute.GetStringByName("tishi"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or from the table read are logged here with no message to
                // the user.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 关闭所有SIM卡PIN
        /// </summary>
        private void CloseAllSimPin()
        {
            // Nothing runs and no message appears when the device is disconnected or is not one of
            // the three multi-slot types.
            if (Global.IsDeviceConnected)
            {
                // Only these device types have the switchable multi-SIM slots used below.
                if (Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C)
                {
                    // The connection and type checks inside repeat the outer ones with the same
                    // values, so they lead to the same branch.
                    try
                    {
                        if (Global.IsDeviceConnected)
                        {
                            if (Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C)
                            {
                                // The whole slot walk, with up to 90 s per switched slot, runs on
                                // one pool thread. The busy text is updated with the slot number
                                // as it goes.
                                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        Global.IsBusy = true;
                                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiquxiao");

                                        // CBState is copied once at the start. Each entry is 1 for
                                        // an occupied slot and 0 for empty, indexed 0–4 by slot.
                                        List<byte> tmpCBStatus = Global.DeviceInfo.CBState.ToList();
                                        // Stays IntPtr.Zero unless the SDK fills it. It is only
                                        // marshalled when the call reports success.
                                        IntPtr cur_simPtr = IntPtr.Zero;
                                        int curSimid = -1;
                                        CommonExcute.WriteLog($"Send SIMCB_GetCurSIM_Multi({Global.DeviceInfo?.deviceName},IntPtr)");
                                        // The SDK fills cur_simPtr with a native SIMCBCur that is
                                        // marshalled and then freed. simid is a 0-based slot
                                        // index, as the tmpCBStatus lookups and the SIM{curSimid +
                                        // 1} label show.
                                        var isGet = SmartPhoneBoxSDK.SIMCB_GetCurSIM_Multi(Global.DeviceInfo?.deviceName, ref cur_simPtr);
                                        CommonExcute.WriteLog("Return SIMCB_GetCurSIM_Multi " + isGet);
                                        var setPinResult = new List<string>();
                                        if (isGet)
                                        {
                                            SIMCBCur cur_sim = (SIMCBCur)Marshal.PtrToStructure(cur_simPtr, typeof(SIMCBCur));
                                            SmartPhoneBoxSDK.Free(cur_simPtr);
                                            // The slot already active is handled first without
                                            // switching. The loop below then skips it and reuses
                                            // its result.
                                            curSimid = cur_sim.simid;
                                            string currResult = string.Empty;
                                            IntPtr service_info = IntPtr.Zero;
                                            string simCcidCode = string.Empty;
                                            // The busy text numbers slots from 1, so simid 0 shows
                                            // as SIM1.
                                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiquxiao")} [SIM{curSimid + 1}]";
                                            // simid must be a valid index into tmpCBStatus. An
                                            // out-of-range value throws, and the catch below only
                                            // logs it, with no summary shown.
                                            if (tmpCBStatus[curSimid] == 1)
                                            {
                                                // The active card needs no switch, so only 3 CCID
                                                // reads, 1 s apart, are tried.
                                                for (int num = 0; num < 3; num++)
                                                {
                                                    CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                                    // service_info is reused for each attempt. Every
                                                    // successful read is marshalled into SIMService_t
                                                    // and freed before the CCID is checked.
                                                    bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                                    CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                                    if (isResult)
                                                    {
                                                        SIMService_t service_t = default(SIMService_t);
                                                        service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                                        SmartPhoneBoxSDK.Free(service_info);
                                                        CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                                        // A blank CCID counts as not ready yet, so the loop
                                                        // waits and asks again until the tries run out.
                                                        if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                                        {
                                                            simCcidCode = service_t.sim_ccid;
                                                            break;
                                                        }
                                                    }
                                                    Thread.Sleep(1000);
                                                }
                                                // With no CCID the card's stored PIN cannot be
                                                // looked up, so the slot is reported as a CCID read
                                                // failure and no AT command is sent.
                                                if (!string.IsNullOrWhiteSpace(simCcidCode))
                                                {
                                                    // A PIN typed in OldPin is applied to every card.
                                                    // Only when it is blank does each card fall back to
                                                    // the PIN stored for its CCID.
                                                    string currOldPin = OldPin;
                                                    // The typed PIN is checked first. The ccidpin row is
                                                    // only read when the box is blank, and its first row
                                                    // is used.
                                                    if (string.IsNullOrWhiteSpace(currOldPin))
                                                    {
                                                        var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                                        if (simPinDt.Rows.Count > 0)
                                                        {
                                                            currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                                        }
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(currOldPin))
                                                    {
                                                        // CloseSimPin also writes the ccidpin row on
                                                        // success, so the stored isenable flag follows the
                                                        // card.
                                                        var isResult = CloseSimPin(Global.DeviceInfo, simCcidCode, currOldPin);
                                                        currResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                                    }
                                                    else
                                                    {
                                                        // Neither the box nor the table had a PIN for this
                                                        // card, so no command is sent to it.
                                                        currResult = CommonExcute.GetStringByName("jiupinweikong");
                                                    }
                                                }
                                                else
                                                {
                                                    currResult = CommonExcute.GetStringByName("duquccidshibai");
                                                }
                                            }
                                            else
                                            {
                                                // An empty active slot is reported without sending
                                                // any AT command.
                                                currResult = CommonExcute.GetStringByName("wuka");
                                            }

                                            // Switching slots is done in index order, so the
                                            // device is left on the last occupied slot that was
                                            // switched to.
                                            for (int i = 0; i < 5; i++)
                                            {
                                                string switchResult = string.Empty;
                                                // The active slot was handled above without a
                                                // switch, so here it only contributes its stored
                                                // result.
                                                if (i != curSimid)
                                                {
                                                    // An empty slot is skipped without switching, which
                                                    // saves the 90 s CCID wait.
                                                    if (tmpCBStatus[i] == 0)
                                                    {
                                                        switchResult = CommonExcute.GetStringByName("wuka");
                                                    }
                                                    else
                                                    {
                                                        Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiquxiao")} [SIM{i + 1}]";
                                                        CommonExcute.WriteLog($"Send SIMCB_SwitchID_Multi({Global.DeviceInfo?.deviceName},{i})");
                                                        // Switching changes which card the modem talks to,
                                                        // so the CCID read and the AT command that follow
                                                        // apply to slot i.
                                                        var isSwitch = SmartPhoneBoxSDK.SIMCB_SwitchID_Multi(Global.DeviceInfo?.deviceName, (byte)i);
                                                        CommonExcute.WriteLog("Return SIMCB_SwitchID_Multi " + isSwitch);
                                                        if (isSwitch)
                                                        {
                                                            // Cleared so that a CCID left from the previous slot
                                                            // cannot be taken for this one's when the poll times
                                                            // out.
                                                            simCcidCode = string.Empty;
                                                            // After a switch the card may take a while to
                                                            // register, so the CCID is polled up to 30 × 3 s =
                                                            // 90 s.
                                                            for (int num = 0; num < 30; num++)
                                                            {
                                                                CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                                                bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                                                CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                                                if (isResult)
                                                                {
                                                                    SIMService_t service_t = default(SIMService_t);
                                                                    service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                                                    SmartPhoneBoxSDK.Free(service_info);
                                                                    CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                                                    if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                                                    {
                                                                        simCcidCode = service_t.sim_ccid;
                                                                        break;
                                                                    }
                                                                }
                                                                // The sleep follows every failed or blank read. A
                                                                // slot that never reports a CCID holds the run for
                                                                // the full wait before the next slot.
                                                                Thread.Sleep(3000);
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(simCcidCode))
                                                            {
                                                                string currOldPin = OldPin;
                                                                if (string.IsNullOrWhiteSpace(currOldPin))
                                                                {
                                                                    var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                                                    if (simPinDt.Rows.Count > 0)
                                                                    {
                                                                        currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                                                    }
                                                                }
                                                                // When no PIN is known for a switched card,
                                                                // switchResult stays empty and the slot shows a
                                                                // blank result.
                                                                if (!string.IsNullOrWhiteSpace(currOldPin))
                                                                {
                                                                    var isResult = CloseSimPin(Global.DeviceInfo, simCcidCode, currOldPin);
                                                                    switchResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The switch worked but no CCID appeared within the
                                                                // wait, so no PIN is tried for this card.
                                                                switchResult = CommonExcute.GetStringByName("duquccidshibai");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The slot could not be switched to. The device
                                                            // stays on whichever slot it was on before, and the
                                                            // walk moves on to the next index.
                                                            switchResult = CommonExcute.GetStringByName("huankashibai");
                                                        }
                                                    }
                                                    // Exactly one entry is added per index 0–4. This
                                                    // keeps setPinResult[i] valid in the summary loop
                                                    // below.
                                                    setPinResult.Add(switchResult);
                                                }
                                                else
                                                {
                                                    // The active slot's result goes in at its own index,
                                                    // which keeps the list in slot order.
                                                    setPinResult.Add(currResult);
                                                }
                                            }

                                            // Builds one line of five SIMn:result entries, each
                                            // followed by a comma, so the text always ends with a
                                            // comma. An empty result shows as SIMn: with nothing
                                            // after it.
                                            string endResult = string.Empty;
                                            for (int i = 0; i < 5; i++)
                                            {
                                                endResult += $"SIM{i + 1}:{setPinResult[i]},";
                                            }
                                            // One dialog summarises all five slots after the walk.
                                            // Nothing is shown while the slots are being
                                            // processed.
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                DialogWindow.ShowMessage(endResult, CommonExcute.GetStringByName("tishi"));
                                            });
                                        }
                                        else
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                // Reached when the active slot cannot be read. No
                                                // slot is touched in that case.
                                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("duqushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                            });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors inside the task are logged only, so a run that
                                        // fails part-way shows no summary. Slots already handled
                                        // keep the changes made to them.
                                        CommonExcute.WriteException(ex);
                                    }
                                    finally
                                    {
                                        Global.IsBusy = false;
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only errors thrown while starting the task land here.
                        CommonExcute.WriteException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 设置全部SIM卡PIN
        /// </summary>
        private void SetAllSimPin()
        {
            // Same walk over five slots as CloseAllSimPin, but each occupied card gets the lock
            // turned on with SetSimPin. The PIN still comes from the box or from the card's stored
            // row.
            if (Global.IsDeviceConnected)
            {
                if (Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C)
                {
                    // Nothing runs and no message appears when the device is disconnected or is
                    // not a multi-slot type.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishezhi");


                            // Copy of slot occupancy taken at the start. A card inserted or
                            // removed during the run is judged by this copy, not by the live
                            // state.
                            List<byte> tmpCBStatus = Global.DeviceInfo.CBState.ToList();
                            IntPtr cur_simPtr = IntPtr.Zero;
                            int curSimid = -1;
                            CommonExcute.WriteLog($"Send SIMCB_GetCurSIM_Multi({Global.DeviceInfo?.deviceName},IntPtr)");
                            var isGet = SmartPhoneBoxSDK.SIMCB_GetCurSIM_Multi(Global.DeviceInfo?.deviceName, ref cur_simPtr);
                            CommonExcute.WriteLog("Return SIMCB_GetCurSIM_Multi " + isGet);
                            // Collects one result string per slot index 0–4 for the summary
                            // dialog.
                            var setPinResult = new List<string>();
                            if (isGet)
                            {
                                SIMCBCur cur_sim = (SIMCBCur)Marshal.PtrToStructure(cur_simPtr, typeof(SIMCBCur));
                                SmartPhoneBoxSDK.Free(cur_simPtr);
                                curSimid = cur_sim.simid;
                                string currResult = string.Empty;
                                IntPtr service_info = IntPtr.Zero;
                                string simCcidCode = string.Empty;
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishezhi")} [SIM{curSimid + 1}]";
                                // The active slot is tried first, with only 3 CCID reads 1 s
                                // apart, because no switch was made.
                                if (tmpCBStatus[curSimid] == 1)
                                {
                                    for (int num = 0; num < 3; num++)
                                    {
                                        CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                        bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                        CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                        if (isResult)
                                        {
                                            SIMService_t service_t = default(SIMService_t);
                                            service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                            SmartPhoneBoxSDK.Free(service_info);
                                            CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                            if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                            {
                                                simCcidCode = service_t.sim_ccid;
                                                break;
                                            }
                                        }
                                        Thread.Sleep(1000);
                                    }
                                    if (!string.IsNullOrWhiteSpace(simCcidCode))
                                    {
                                        string currOldPin = OldPin;
                                        if (string.IsNullOrWhiteSpace(currOldPin))
                                        {
                                            var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                            if (simPinDt.Rows.Count > 0)
                                            {
                                                currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                            }
                                        }
                                        if (!string.IsNullOrWhiteSpace(currOldPin))
                                        {
                                            // Enabling the lock needs the card's current PIN. The
                                            // same PIN is stored for the CCID if no row exists
                                            // yet.
                                            var isResult = SetSimPin(Global.DeviceInfo, simCcidCode, currOldPin);
                                            currResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                        }
                                        else
                                        {
                                            currResult = CommonExcute.GetStringByName("jiupinweikong");
                                        }
                                    }
                                    else
                                    {
                                        currResult = CommonExcute.GetStringByName("duquccidshibai");
                                    }
                                }
                                else
                                {
                                    currResult = CommonExcute.GetStringByName("wuka");
                                }

                                // Each index adds exactly one entry, so setPinResult ends with
                                // five entries in slot order and the summary loop's indexing
                                // holds.
                                for (int i = 0; i < 5; i++)
                                {
                                    string switchResult = string.Empty;
                                    if (i != curSimid)
                                    {
                                        if (tmpCBStatus[i] == 0)
                                        {
                                            switchResult = CommonExcute.GetStringByName("wuka");
                                        }
                                        else
                                        {
                                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishezhi")} [SIM{i + 1}]";
                                            CommonExcute.WriteLog($"Send SIMCB_SwitchID_Multi({Global.DeviceInfo?.deviceName},{i})");
                                            // The slot index is cast to byte for the SDK. Values
                                            // 0–4 fit without change.
                                            var isSwitch = SmartPhoneBoxSDK.SIMCB_SwitchID_Multi(Global.DeviceInfo?.deviceName, (byte)i);
                                            CommonExcute.WriteLog("Return SIMCB_SwitchID_Multi " + isSwitch);
                                            if (isSwitch)
                                            {
                                                // Cleared so that a CCID from the previously handled
                                                // card is not reused when this slot never answers.
                                                simCcidCode = string.Empty;
                                                for (int num = 0; num < 30; num++)
                                                {
                                                    CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                                    bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                                    CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                                    if (isResult)
                                                    {
                                                        SIMService_t service_t = default(SIMService_t);
                                                        service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                                        SmartPhoneBoxSDK.Free(service_info);
                                                        CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                                        if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                                        {
                                                            simCcidCode = service_t.sim_ccid;
                                                            break;
                                                        }
                                                    }
                                                    Thread.Sleep(3000);
                                                }
                                                if (!string.IsNullOrWhiteSpace(simCcidCode))
                                                {
                                                    string currOldPin = OldPin;
                                                    if (string.IsNullOrWhiteSpace(currOldPin))
                                                    {
                                                        var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                                        if (simPinDt.Rows.Count > 0)
                                                        {
                                                            currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                                        }
                                                    }
                                                    // When no PIN is known for the switched card,
                                                    // switchResult stays empty and its summary entry is
                                                    // blank.
                                                    if (!string.IsNullOrWhiteSpace(currOldPin))
                                                    {
                                                        var isResult = SetSimPin(Global.DeviceInfo, simCcidCode, currOldPin);
                                                        switchResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                                    }
                                                }
                                                else
                                                {
                                                    switchResult = CommonExcute.GetStringByName("duquccidshibai");
                                                }
                                            }
                                            else
                                            {
                                                switchResult = CommonExcute.GetStringByName("huankashibai");
                                            }
                                        }
                                        setPinResult.Add(switchResult);
                                    }
                                    else
                                    {
                                        setPinResult.Add(currResult);
                                    }
                                }

                                // Same five-entry summary as CloseAllSimPin, with the lock-on
                                // results.
                                string endResult = string.Empty;
                                for (int i = 0; i < 5; i++)
                                {
                                    endResult += $"SIM{i + 1}:{setPinResult[i]},";
                                }
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(endResult, CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The active slot could not be read, so no slot was switched
                                    // and no lock was set.
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("duqushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged only. Slots already handled keep their new lock
                            // state and rows.
                            CommonExcute.WriteException(ex);
                        }
                        finally
                        {
                            Global.IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 全部修改PIN
        /// </summary>
        private void UpdateAllSimPin()
        {
            // Changes the PIN on every occupied slot of a multi-slot device. Each card's current
            // PIN comes from the typed old PIN or from its stored row.
            if (Global.IsDeviceConnected)
            {
                if (Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C)
                {
                    // The run can take up to 90 s per switched slot, so it stays off the UI thread
                    // and shows the slot number in the busy text.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiugai");

                            string currentNewPin = string.Empty;
                            // NewPin is read once here, so edits to the box during the run do not
                            // change the PIN being applied.
                            currentNewPin = NewPin;
                            // One random PIN is drawn before the loop, so every card in this run
                            // gets the same new PIN.
                            if (IsRandomPin)
                            {
                                currentNewPin = CreateRandomPin();
                            }

                            // Stops before touching the device when no new PIN is available, for
                            // example when NewPin is blank and random is off.
                            if (!string.IsNullOrWhiteSpace(currentNewPin))
                            {
                                // Slot occupancy is read only after a new PIN has been settled, so
                                // nothing is touched on the device when the PIN is missing.
                                List<byte> tmpCBStatus = Global.DeviceInfo.CBState.ToList();
                                IntPtr cur_simPtr = IntPtr.Zero;
                                int curSimid = -1;
                                CommonExcute.WriteLog($"Send SIMCB_GetCurSIM_Multi({Global.DeviceInfo?.deviceName},IntPtr)");
                                var isGet = SmartPhoneBoxSDK.SIMCB_GetCurSIM_Multi(Global.DeviceInfo?.deviceName, ref cur_simPtr);
                                CommonExcute.WriteLog("Return SIMCB_GetCurSIM_Multi " + isGet);
                                // One result per slot index, filled in the same order as the other
                                // bulk PIN commands.
                                var updatePinResult = new List<string>();
                                if (isGet)
                                {
                                    SIMCBCur cur_sim = (SIMCBCur)Marshal.PtrToStructure(cur_simPtr, typeof(SIMCBCur));
                                    SmartPhoneBoxSDK.Free(cur_simPtr);
                                    curSimid = cur_sim.simid;
                                    string currResult = string.Empty;
                                    IntPtr service_info = IntPtr.Zero;
                                    string simCcidCode = string.Empty;
                                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaixiugai")} [SIM{curSimid + 1}]";
                                    // An active slot with no card is marked empty, and the walk
                                    // still goes on to the other slots.
                                    if (tmpCBStatus[curSimid] == 1)
                                    {
                                        for (int num = 0; num < 3; num++)
                                        {
                                            CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                            bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                            CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                            if (isResult)
                                            {
                                                SIMService_t service_t = default(SIMService_t);
                                                service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                                SmartPhoneBoxSDK.Free(service_info);
                                                CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                                if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                                {
                                                    simCcidCode = service_t.sim_ccid;
                                                    break;
                                                }
                                            }
                                            Thread.Sleep(1000);
                                        }
                                        if (!string.IsNullOrWhiteSpace(simCcidCode))
                                        {
                                            string currOldPin = OldPin;
                                            if (string.IsNullOrWhiteSpace(currOldPin))
                                            {
                                                var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                                if (simPinDt.Rows.Count > 0)
                                                {
                                                    currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                                }
                                            }
                                            if (!string.IsNullOrWhiteSpace(currOldPin))
                                            {
                                                // Puk is passed along but is only used when the old
                                                // PIN is blank. This branch is reached only with an
                                                // old PIN, so here the change always goes through
                                                // the old-PIN path.
                                                var isResult = UpdateSimPin(Global.DeviceInfo, simCcidCode, currOldPin, Puk, currentNewPin);
                                                currResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                            }
                                            else
                                            {
                                                currResult = CommonExcute.GetStringByName("jiupinweikong");
                                            }
                                        }
                                        else
                                        {
                                            currResult = CommonExcute.GetStringByName("duquccidshibai");
                                        }
                                    }
                                    else
                                    {
                                        currResult = CommonExcute.GetStringByName("wuka");
                                    }

                                    // The other slots are switched to in index order. The device
                                    // is left on the last occupied slot it switched to, not on the
                                    // one that was active at the start.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        string switchResult = string.Empty;
                                        if (i != curSimid)
                                        {
                                            if (tmpCBStatus[i] == 0)
                                            {
                                                switchResult = CommonExcute.GetStringByName("wuka");
                                            }
                                            else
                                            {
                                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaixiugai")} [SIM{i + 1}]";
                                                CommonExcute.WriteLog($"Send SIMCB_SwitchID_Multi({Global.DeviceInfo?.deviceName},{i})");
                                                var isSwitch = SmartPhoneBoxSDK.SIMCB_SwitchID_Multi(Global.DeviceInfo?.deviceName, (byte)i);
                                                CommonExcute.WriteLog("Return SIMCB_SwitchID_Multi " + isSwitch);
                                                if (isSwitch)
                                                {
                                                    simCcidCode = string.Empty;
                                                    // Up to 30 CCID reads, 3 s apart, after each switch.
                                                    // The first non-blank CCID ends the wait.
                                                    for (int num = 0; num < 30; num++)
                                                    {
                                                        CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                                        bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                                                        CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                                                        if (isResult)
                                                        {
                                                            SIMService_t service_t = default(SIMService_t);
                                                            service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                                            SmartPhoneBoxSDK.Free(service_info);
                                                            CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                                            if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                                            {
                                                                simCcidCode = service_t.sim_ccid;
                                                                break;
                                                            }
                                                        }
                                                        Thread.Sleep(3000);
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(simCcidCode))
                                                    {
                                                        string currOldPin = OldPin;
                                                        if (string.IsNullOrWhiteSpace(currOldPin))
                                                        {
                                                            var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(simCcidCode)}'");
                                                            if (simPinDt.Rows.Count > 0)
                                                            {
                                                                currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                                            }
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(currOldPin))
                                                        {
                                                            // Switched cards go through the same UpdateSimPin
                                                            // call. Each one's stored row gets the shared new
                                                            // PIN when its card accepts the change.
                                                            var isResult = UpdateSimPin(Global.DeviceInfo, simCcidCode, currOldPin, Puk, currentNewPin);
                                                            switchResult = isResult ? CommonExcute.GetStringByName("chenggong") : CommonExcute.GetStringByName("shibai");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        switchResult = CommonExcute.GetStringByName("duquccidshibai");
                                                    }
                                                }
                                                else
                                                {
                                                    // The switch failed, so this card keeps its PIN and
                                                    // its stored row is not changed.
                                                    switchResult = CommonExcute.GetStringByName("huankashibai");
                                                }
                                            }
                                            updatePinResult.Add(switchResult);
                                        }
                                        else
                                        {
                                            // The active slot's result from before the loop goes
                                            // in at its own index.
                                            updatePinResult.Add(currResult);
                                        }
                                    }

                                    string endResult = string.Empty;
                                    for (int i = 0; i < 5; i++)
                                    {
                                        endResult += $"SIM{i + 1}:{updatePinResult[i]},";
                                    }
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // With IsRandomPin on, the generated PIN is not shown in
                                        // this summary. It is kept only in the ccidpin rows that
                                        // UpdateSimPin writes for the cards that accepted it.
                                        DialogWindow.ShowMessage(endResult, CommonExcute.GetStringByName("tishi"));
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("duqushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                    });
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Shown before any device call, when no new PIN could be
                                    // chosen from the box or the random option.
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingshurupin"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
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
            }
        }

        /// <summary>
        /// Changes the PIN of the active card. Unlike the bulk version, a PUK alone is accepted
        /// when no old PIN is known.
        /// </summary>
        private void UpdateCurrSimPin()
        {
            // Unlike the bulk versions there is no device-type check, so the active card of any
            // connected device is used.
            if (Global.IsDeviceConnected)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiugai");

                        //读取CCID
                        string ccid = string.Empty;
                        // Reused for each CCID read. Each successful read is freed right after it
                        // is marshalled.
                        IntPtr service_info = IntPtr.Zero;
                        // The CCID is the key for the stored PIN, so nothing is sent to the card
                        // until it has been read. That read gets 3 tries, 1 s apart.
                        for (int num = 0; num < 3; num++)
                        {
                            CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                            CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                            if (isResult)
                            {
                                SIMService_t service_t = default(SIMService_t);
                                service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                SmartPhoneBoxSDK.Free(service_info);
                                CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                {
                                    ccid = service_t.sim_ccid;
                                    break;
                                }
                            }
                            Thread.Sleep(1000);
                        }
                        // Without a CCID there is no key for the stored PIN row, so the run ends
                        // with the read failure message.
                        if (!string.IsNullOrWhiteSpace(ccid))
                        {
                            // The typed old PIN wins. The table is only read when the box is
                            // blank.
                            string currOldPin = OldPin;
                            if (string.IsNullOrWhiteSpace(currOldPin))
                            {
                                var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'");
                                if (simPinDt.Rows.Count > 0)
                                {
                                    currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                }
                            }
                            // Either credential is enough. UpdateSimPin uses the old PIN when
                            // present and otherwise unblocks with the PUK.
                            if (!string.IsNullOrWhiteSpace(currOldPin) || !string.IsNullOrWhiteSpace(Puk))
                            {
                                // The new PIN is chosen only after the credentials check, so a
                                // random PIN is drawn only when it will actually be used.
                                string currentNewPin = string.Empty;
                                currentNewPin = NewPin;
                                if (IsRandomPin)
                                {
                                    currentNewPin = CreateRandomPin();
                                }

                                // NewPin is blank and random is off, so the user is asked for a
                                // PIN and nothing is sent.
                                if (!string.IsNullOrWhiteSpace(currentNewPin))
                                {
                                    // currOldPin may be blank here when only the PUK was given.
                                    // UpdateSimPin then takes its PUK route, and on success stores
                                    // the new PIN for this CCID.
                                    var isUpdate = UpdateSimPin(Global.DeviceInfo, ccid, currOldPin, Puk, currentNewPin);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (isUpdate)
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"));
                                        }
                                        else
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                        }
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingshurupin"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                    });
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The message names both the old PIN and the PUK, since either
                                    // one would have been enough.
                                    DialogWindow.ShowMessage($"{CommonExcute.GetStringByName("qingshurujiupin")} / PUK", CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                        else
                        {
                            // No CCID could be read in three tries, so nothing was sent to the
                            // card.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("duquccidshibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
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
        }

        /// <summary>
        /// Turns the PIN lock off on the active card, using the typed old PIN or else the PIN
        /// stored for its CCID.
        /// </summary>
        private void CloseCurrSimPin()
        {
            // No device-type check is made. The lock is changed on whichever card is active.
            if (Global.IsDeviceConnected)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiquxiao");

                        //读取CCID
                        string ccid = string.Empty;
                        IntPtr service_info = IntPtr.Zero;
                        // Three CCID reads, 1 s apart. The first non-blank value ends the loop.
                        for (int num = 0; num < 3; num++)
                        {
                            CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                            CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                            if (isResult)
                            {
                                SIMService_t service_t = default(SIMService_t);
                                service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                SmartPhoneBoxSDK.Free(service_info);
                                CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                {
                                    ccid = service_t.sim_ccid;
                                    break;
                                }
                            }
                            Thread.Sleep(1000);
                        }
                        if (!string.IsNullOrWhiteSpace(ccid))
                        {
                            // A typed old PIN is used as it is, even if the table holds a
                            // different PIN for this card.
                            string currOldPin = OldPin;
                            if (string.IsNullOrWhiteSpace(currOldPin))
                            {
                                var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'");
                                if (simPinDt.Rows.Count > 0)
                                {
                                    currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                }
                            }
                            // A blank PIN after the lookup means neither the box nor the table had
                            // one, so no command is sent.
                            if (!string.IsNullOrWhiteSpace(currOldPin))
                            {
                                // On success CloseSimPin also marks the row disabled, or inserts
                                // it with this PIN if none exists.
                                var isClose = CloseSimPin(Global.DeviceInfo, ccid, currOldPin);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (isClose)
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"));
                                    }
                                    else
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                    }
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingshurujiupin"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("duquccidshibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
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
        }

        /// <summary>
        /// Turns the PIN lock on for the active card, using the typed old PIN or else the PIN
        /// stored for its CCID.
        /// </summary>
        private void SetCurrSimPin()
        {
            // Mirror of CloseCurrSimPin. Only the busy text and the call to SetSimPin differ.
            if (Global.IsDeviceConnected)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaishezhi");

                        //读取CCID
                        string ccid = string.Empty;
                        IntPtr service_info = IntPtr.Zero;
                        for (int num = 0; num < 3; num++)
                        {
                            CommonExcute.WriteLog($"Send GetSIMService_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                            bool isResult = SmartPhoneBoxSDK.GetSIMService_Multi(Global.DeviceInfo.deviceName, ref service_info);
                            CommonExcute.WriteLog("Return GetSIMService_Multi " + isResult);
                            if (isResult)
                            {
                                SIMService_t service_t = default(SIMService_t);
                                service_t = (SIMService_t)Marshal.PtrToStructure(service_info, typeof(SIMService_t));
                                SmartPhoneBoxSDK.Free(service_info);
                                CommonExcute.WriteLog($"GetSIMService_Multi Model: {CommonExcute.ObjectToString(service_t)}");
                                if (!string.IsNullOrWhiteSpace(service_t.sim_ccid))
                                {
                                    ccid = service_t.sim_ccid;
                                    break;
                                }
                            }
                            Thread.Sleep(1000);
                        }
                        if (!string.IsNullOrWhiteSpace(ccid))
                        {
                            // PIN choice follows the same order as the other single-card commands:
                            // the box first, then the stored row.
                            string currOldPin = OldPin;
                            if (string.IsNullOrWhiteSpace(currOldPin))
                            {
                                var simPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'");
                                if (simPinDt.Rows.Count > 0)
                                {
                                    currOldPin = simPinDt.Rows[0]["pin"].ToString();
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(currOldPin))
                            {
                                // On success SetSimPin marks the row enabled, or inserts it with
                                // the PIN that the card just accepted.
                                var isSet = SetSimPin(Global.DeviceInfo, ccid, currOldPin);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (isSet)
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"));
                                    }
                                    else
                                    {
                                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("shibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                    }
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("qingshurujiupin"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("duquccidshibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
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
        }

        /// <summary>
        /// Sends the lock-enable command with the given PIN and, on an "ok" reply, records the card
        /// as enabled. Returns false on any error.
        /// </summary>
        private bool SetSimPin(DeviceInfo excuteDeviceInfo, string ccid, string tmpOldPin)
        {
            // Starts false, so an exception before or during the AT call returns false and leaves
            // the table alone. An exception in the table write after an ok reply still returns
            // true, because the flag was already set.
            bool setResult = false;
            try
            {
                // In AT+CLCK with facility SC, mode 1 asks the card to turn the SIM lock on, and
                // the card checks the PIN given as the third value.
                var setPinCommand = $"at+clck=\"SC\",1,\"{tmpOldPin}\"";
                // The command is logged with the PIN replaced by stars. The real command is in
                // setPinCommand.
                CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({(excuteDeviceInfo?.deviceName)},at+clck=\"SC\",1,\"****\")");
                IntPtr excuteAtCommand_MultiPtr2 = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo?.deviceName, setPinCommand);
                // The native reply is copied to a managed string before SmartPhoneBoxSDK.Free
                // releases it.
                var setPinTool2 = Marshal.PtrToStringAnsi(excuteAtCommand_MultiPtr2);
                SmartPhoneBoxSDK.Free(excuteAtCommand_MultiPtr2);
                CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + setPinTool2);
                // Any reply that contains ok in any letter case passes. A reply with only an error
                // code and no ok fails.
                if (!string.IsNullOrWhiteSpace(setPinTool2) && setPinTool2.ToLower().Contains("ok"))
                {
                    setResult = true;
                }
                if (setResult)
                {
                    string sql = string.Empty;
                    // The lookup by CCID decides between an update and an insert, so each CCID
                    // keeps at most the rows written elsewhere plus none added here.
                    var tmpPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'");
                    // When rows exist, the update touches every row with this CCID, so rows
                    // repeated by an import all get the new flag.
                    if (tmpPinDt.Rows.Count > 0)
                    {
                        // An existing row keeps its stored PIN. Only the enabled flag and the time
                        // change.
                        sql = $"update ccidpin set isenable='{"1"}',updatetime='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}' where ccid = '{SqlValue(ccid)}'";
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        // The first time a CCID is seen, the PIN just proven correct by the card
                        // is stored with it.
                        sql = $"insert into ccidpin(ccid,pin,isenable,updatetime) values('{SqlValue(ccid)}','{SqlValue(tmpOldPin)}','{"1"}','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}')";
                        SQLiteCommon.ExecuteSql(sql);

                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return setResult;
        }

        /// <summary>
        /// Mirror of SetSimPin with mode 0. On success the card is recorded as disabled, keeping or
        /// inserting the PIN that was used.
        /// </summary>
        private bool CloseSimPin(DeviceInfo excuteDeviceInfo, string ccid, string tmpOldPin)
        {
            bool setResult = false;
            try
            {
                // Mode 0 in the same AT+CLCK form asks the card to turn the lock off. The card
                // checks the PIN before it agrees.
                var colosePinCommand = $"at+clck=\"SC\",0,\"{tmpOldPin}\"";
                CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({(excuteDeviceInfo?.deviceName)},at+clck=\"SC\",0,\"****\")");
                IntPtr excuteAtCommand_MultiPtr2 = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo?.deviceName, colosePinCommand);
                var setPinTool2 = Marshal.PtrToStringAnsi(excuteAtCommand_MultiPtr2);
                SmartPhoneBoxSDK.Free(excuteAtCommand_MultiPtr2);
                CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + setPinTool2);
                // Same ok test as SetSimPin. Only a reply containing ok updates the table.
                if (!string.IsNullOrWhiteSpace(setPinTool2) && setPinTool2.ToLower().Contains("ok"))
                {
                    setResult = true;
                }
                if (setResult)
                {
                    string sql = string.Empty;
                    var tmpPinDt = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'");
                    if (tmpPinDt.Rows.Count > 0)
                    {
                        // As in SetSimPin, an existing row keeps its stored PIN. Only isenable
                        // becomes 0 and the time changes.
                        sql = $"update ccidpin set isenable='{"0"}',updatetime='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}' where ccid = '{SqlValue(ccid)}'";
                        SQLiteCommon.ExecuteSql(sql);
                    }
                    else
                    {
                        // A card seen for the first time is stored with the PIN it just accepted
                        // and a disabled flag.
                        sql = $"insert into ccidpin(ccid,pin,isenable,updatetime) values('{SqlValue(ccid)}','{SqlValue(tmpOldPin)}','{"0"}','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}')";
                        SQLiteCommon.ExecuteSql(sql);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return setResult;
        }

        /// <summary>
        /// Changes the card PIN by one of two routes. Mode 0 uses the old PIN; mode 1 uses the PUK
        /// with the new PIN. When both are blank, mode stays -1, nothing is sent and false is
        /// returned.
        /// </summary>
        private bool UpdateSimPin(DeviceInfo excuteDeviceInfo, string ccid, string tmpOldPin, string tmpPuk, string tmpNewPin)
        {
            // Stays false unless the card's reply contains ok, and is then recomputed below as the
            // outcome of the table write.
            bool setResult = false;
            try
            {
                //获取当前PIN
                int mode = -1;
                string pinStatus = string.Empty;
                string updatePinCommand = string.Empty;
                string queryPinCommand = string.Empty;
                string queryPinResult = string.Empty;
                // Lock-state query, the same command SelectPinState sends.
                string queryPinCommand2 = "at+clck=\"SC\",2";
                bool queryResult = false;
                // The old PIN wins when both are given, though the OldPin and Puk setters normally
                // keep only one of them filled.
                if (!string.IsNullOrWhiteSpace(tmpOldPin))
                {
                    mode = 0;
                }
                else if (!string.IsNullOrWhiteSpace(tmpPuk))
                {
                    mode = 1;
                }
                // The PIN-change command is only accepted while the lock is on, so the lock state
                // is queried first and the lock enabled if needed.
                if (mode == 0)
                {
                    //查询PIN状态
                    for (int i = 0; i < 3; i++)
                    {
                        // This query is sent to Global.DeviceInfo's name, not excuteDeviceInfo's.
                        // Every caller in this class passes Global.DeviceInfo, so both name the
                        // same device.
                        CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo?.deviceName},{queryPinCommand2})");
                        IntPtr queryPinResultPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo?.deviceName, queryPinCommand2);
                        queryPinResult = Marshal.PtrToStringAnsi(queryPinResultPtr);
                        SmartPhoneBoxSDK.Free(queryPinResultPtr);
                        CommonExcute.WriteLog("Return ExcuteAtCommand_Multi " + queryPinResult);
                        if (!string.IsNullOrWhiteSpace(queryPinResult) && queryPinResult.ToLower().Contains("ok"))
                        {
                            queryResult = true;
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    // If all three queries fail, the lock is not turned on first, and the change
                    // command below is still sent.
                    if (queryResult)
                    {
                        // Same stripping as in SelectPinState. A bare "1" means the lock is
                        // already on.
                        queryPinResult = queryPinResult.Replace(" ", "").Replace("\r", "").Replace("\n", "").Replace("OK", "").Replace("+CLCK:", "");
                        // For example, a reply of "+CLCK: 0" followed by OK strips to "0", so the
                        // lock is turned on before the change is sent.
                        var isClosePin = queryPinResult == "1";
                        if (!isClosePin)
                        {
                            // The result is ignored. The change below is attempted either way and
                            // its own reply decides success.
                            SetSimPin(excuteDeviceInfo, ccid, tmpOldPin);
                        }
                    }
                    // AT+CPWD with facility sc changes the PIN from the old value to the new one.
                    updatePinCommand = $"at+cpwd=\"sc\",\"{tmpOldPin}\",\"{tmpNewPin}\"";
                    CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({(excuteDeviceInfo?.deviceName)},at+cpwd=\"sc\",\"****\",\"****\")");
                    // The reply to the change is not written to the log, unlike the query and lock
                    // replies. Only its ok test decides success.
                    IntPtr excuteAtCommand_MultiPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo?.deviceName, updatePinCommand);
                    var updatePinResult = Marshal.PtrToStringAnsi(excuteAtCommand_MultiPtr);
                    SmartPhoneBoxSDK.Free(excuteAtCommand_MultiPtr);
                    if (!string.IsNullOrWhiteSpace(updatePinResult) && updatePinResult.ToLower().Contains("ok"))
                    {
                        setResult = true;
                    }
                }
                else if (mode == 1)
                {
                    //修改PIN
                    updatePinCommand = $"at+cpin=\"{tmpPuk}\",\"{tmpNewPin}\"";
                    // AT+CPIN with two values sends the PUK together with the PIN to set, the form
                    // used to unblock a card.
                    CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({(excuteDeviceInfo?.deviceName)},at+cpin=\"****\",\"****\")");
                    IntPtr excuteAtCommand_MultiPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(excuteDeviceInfo?.deviceName, updatePinCommand);
                    var updatePinResult = Marshal.PtrToStringAnsi(excuteAtCommand_MultiPtr);
                    SmartPhoneBoxSDK.Free(excuteAtCommand_MultiPtr);
                    // This route does not query or enable the lock first. The card's reply alone
                    // decides success.
                    if (!string.IsNullOrWhiteSpace(updatePinResult) && updatePinResult.ToLower().Contains("ok"))
                    {
                        setResult = true;
                    }
                }
                if (setResult)
                {
                    //入库
                    setResult = SQLiteCommon.GetDataTableBySql($"select * from ccidpin where ccid = '{SqlValue(ccid)}'").Rows.Count > 0;
                    // setResult is reused here to mean that a row exists, then forced back to true
                    // after an insert. The method therefore returns true whenever the card
                    // accepted the change and the table write did not throw.
                    if (setResult)
                    {
                        // Stores the new PIN and marks the lock enabled, because both routes leave
                        // the card locked with the new PIN.
                        SQLiteCommon.ExecuteSql($"update ccidpin set isenable='{"1"}',updatetime='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',pin='{SqlValue(tmpNewPin)}' where ccid = '{SqlValue(ccid)}'");
                    }
                    else
                    {
                        // A card with no row yet gets one holding the new PIN and an enabled flag.
                        SQLiteCommon.ExecuteSql($"insert into ccidpin(ccid,pin,isenable,updatetime) values('{SqlValue(ccid)}','{SqlValue(tmpNewPin)}','{"1"}','{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}')");
                        setResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed table write is logged here. The return value is whatever setResult held
                // when the exception was thrown.
                CommonExcute.WriteException(ex);
            }
            return setResult;
        }

        /// <summary>
        /// 文件管理(影响MT7688)
        /// </summary>
        private void FileManage()
        {
            // Opens the file manager as a modal child of the main window. ShowDialog blocks this
            // command until the window closes.
            try
            {
                var fileManage = new View.FileManage()
                {
                    Owner = Application.Current.MainWindow
                };
                fileManage.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 全自动升级所有模块
        /// </summary>
        private void AutoUpdateAllDevice()
        {
            // Works through the four channels and then the AS04 module. For each one it fetches
            // release info, downloads the file when the version differs, and flashes it on this
            // same task, so only one module is flashed at a time.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    // IsUpdateing makes Init return at once, so a page reload during the run does
                    // not query modules that may be restarting.
                    Global.IsUpdateing = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("tishi24");
                    string excuteChannelName = string.Empty;
                    // Set when any module offered a different version, even if its download or
                    // flash then failed.
                    bool isNewUpdate = false;
                    bool isUpdateFailed = false;
                    // Index 0–3 are channels 1–4 and index 4 is the AS04 module. Each index is
                    // handled even if no matching device exists.
                    for (int i = 0; i < 5; i++)
                    {
                        ProductInfo excuteProductInfo = new ProductInfo();
                        // AS04 is excluded here because it is looked up by type instead in case 4.
                        DeviceInfo excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.Channels == i && t.deviceType != DeviceType.AS04);
                        switch (i)
                        {
                            case 0:
                                excuteChannelName = CommonExcute.GetStringByName("yilu");
                                excuteProductInfo = this.MC1ProductInfo;
                                break;
                            case 1:
                                excuteChannelName = CommonExcute.GetStringByName("erlu");
                                excuteProductInfo = this.MC2ProductInfo;
                                break;
                            case 2:
                                excuteChannelName = CommonExcute.GetStringByName("sanlu");
                                excuteProductInfo = this.MC3ProductInfo;
                                break;
                            case 3:
                                excuteChannelName = CommonExcute.GetStringByName("silu");
                                excuteProductInfo = this.MC4ProductInfo;
                                break;
                            case 4:
                                excuteChannelName = "AS04";
                                excuteProductInfo = this.MC41ProductInfo;
                                excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.AS04);
                                break;
                            default:
                                break;
                        }
                        // A channel with no device in Global.DeviceList is skipped, but the 30 s
                        // pause below still applies to it.
                        if (excuteDeviceInfo != null)
                        {
                            Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("tishi24")} {excuteChannelName}";
                            // A module whose info was never read keeps an empty ProductInfo. Its
                            // blank model_name skips it with no message.
                            if (!string.IsNullOrWhiteSpace(excuteProductInfo.model_name))
                            {
                                // GetUrlByDeviceType turns the model name into the release-info
                                // address. A blank result also skips the module silently.
                                var tmpUrl = CommonExcute.GetUrlByDeviceType(excuteProductInfo.model_name);
                                if (!string.IsNullOrWhiteSpace(tmpUrl))
                                {
                                    // A blank reply from the server skips the module without
                                    // marking a failure.
                                    var tmpResult = CommonExcute.GetInfoByURL(tmpUrl);
                                    if (!string.IsNullOrWhiteSpace(tmpResult))
                                    {
                                        // A reply that does not parse also skips the module
                                        // silently. Only a failed download or flash sets
                                        // isUpdateFailed.
                                        var tmpData = CommonExcute.StringToObject<DeviceServerResult>(tmpResult);
                                        if (tmpData != null)
                                        {
                                            // Any version difference counts as newer. A differing
                                            // version sets isNewUpdate even if the download then
                                            // fails.
                                            if (tmpData.data.version_num != excuteProductInfo.sw_version)
                                            {
                                                isNewUpdate = true;
                                                string updatePath = $"TempDown{Path.DirectorySeparatorChar}DeviceDown";
                                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaixiazai")} {excuteChannelName}";
                                                // Download is given the expected MD5 from the server
                                                // reply. A blank return is treated as a failed
                                                // download.
                                                string updateFileName = CommonExcute.Download(tmpData.data.download_url, updatePath, tmpData.data.filemd5);
                                                if (!string.IsNullOrWhiteSpace(updateFileName))
                                                {
                                                    // The update record is written before flashing.
                                                    // CheckDeviceUpdateState closes it after the device
                                                    // comes back.
                                                    WriteDeviceUpdateLog(updateFileName, excuteProductInfo, excuteDeviceInfo);
                                                    CommonExcute.WriteLog($"[{excuteDeviceInfo.deviceName}] 升级设备固件[{updateFileName}]");
                                                    // Runs synchronously so the channels are flashed one
                                                    // at a time. mUpdateDevice clears the busy and
                                                    // updating flags in its finally.
                                                    mUpdateDevice(false, excuteProductInfo, excuteDeviceInfo, updateFileName, $" {excuteChannelName}");
                                                    // mUpdateDevice resets lastUpdateSucceeded at its
                                                    // start and sets it only on success, so the value
                                                    // reflects this module's flash alone.
                                                    if (!lastUpdateSucceeded)
                                                    {
                                                        isUpdateFailed = true;
                                                    }
                                                }
                                                else
                                                {
                                                    isUpdateFailed = true;
                                                    CommonExcute.WriteLog($"{tmpData.data.download_url} {"下载失败"}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //防止设备暂时掉线
                        if (i != 4)
                        {
                            // The 30 s pause follows every channel except the last, even when
                            // nothing was flashed, so a full run always takes at least 4 × 30 s =
                            // 120 s.
                            int s = 30;
                            for (int num = 0; num < s; num++)
                            {
                                // Busy and IsUpdateing are set again every second, because
                                // mUpdateDevice clears both in its finally after each flash.
                                Global.IsBusy = true;
                                Global.IsUpdateing = true;
                                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishengji")} {excuteChannelName} {s - num}s";
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    // One dialog sums up the whole run once all five entries have been handled.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A failure outranks success, so one failed module shows the failure text
                        // even if others updated.
                        if (isUpdateFailed)
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                        }
                        else if (isNewUpdate)
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjichenggong"), CommonExcute.GetStringByName("tishi"));
                        }
                        else
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("dangqiangujianyishizuixinbanben"), CommonExcute.GetStringByName("tishi"));
                        }
                    });
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsUpdateing = false;
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 下载模块升级文件
        /// </summary>
        /// <param name="type"></param>
        private void MCDownload(string type)
        {
            // Downloads the file that MCCheckUpdate found for one module, using the URL and MD5 it
            // stored for that type.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");

                    string fileMd5Hash = string.Empty;
                    string download_url = string.Empty;
                    var currentResult = string.Empty;
                    string selectFileName = string.Empty;
                    // Stays false on both outcomes, so the download button is disabled after any
                    // attempt until the next check enables it again.
                    bool currDwonloadEnable = false;

                    string updatePath = $"TempDown{Path.DirectorySeparatorChar}DeviceDown";
                    // CreateDirectory does nothing when the folder already exists. Unlike
                    // Download, this method does not delete old files first.
                    Directory.CreateDirectory(updatePath);

                    // Picks the URL and MD5 stored for this type by the last MCCheckUpdate. Both
                    // stay blank for an unknown type.
                    switch (type)
                    {
                        case "MC1":
                            fileMd5Hash = MC1FileMD5Hash;
                            // mc1URL is blank unless the last MCCheckUpdate for MC1 found a
                            // different version, since that method stores a blank URL otherwise.
                            download_url = this.mc1URL;
                            break;
                        case "MC2":
                            fileMd5Hash = MC2FileMD5Hash;
                            download_url = this.mc2URL;
                            break;
                        case "MC3":
                            fileMd5Hash = MC3FileMD5Hash;
                            download_url = this.mc3URL;
                            break;
                        case "MC4":
                            fileMd5Hash = MC4FileMD5Hash;
                            download_url = this.mc4URL;
                            break;
                        case "MC41":
                            fileMd5Hash = MC41FileMD5Hash;
                            download_url = this.mc41URL;
                            break;
                        default:
                            break;
                    }
                    // An unknown type leaves the URL empty. What Download does then decides the
                    // result shown.
                    string tmp = CommonExcute.Download(download_url, updatePath, fileMd5Hash);
                    // A non-blank return is the path of the saved file and becomes this module's
                    // selected file.
                    if (!string.IsNullOrWhiteSpace(tmp))
                    {
                        currentResult = CommonExcute.GetStringByName("xiazaiwancheng");
                        selectFileName = tmp;
                        currDwonloadEnable = false;
                    }
                    else
                    {
                        currentResult = CommonExcute.GetStringByName("xiazaishibai");
                    }


                    // Status, button state and file name are written for the type on both
                    // outcomes.
                    switch (type)
                    {
                        case "MC1":
                            MC1UpdateContent = currentResult;
                            MC1DownloadEnable = currDwonloadEnable;
                            // On failure selectFileName is still empty, so this also clears any
                            // file picked earlier for the module.
                            MC1SelectFileName = selectFileName;
                            break;
                        case "MC2":
                            MC2UpdateContent = currentResult;
                            MC2DownloadEnable = currDwonloadEnable;
                            MC2SelectFileName = selectFileName;
                            break;
                        case "MC3":
                            MC3UpdateContent = currentResult;
                            MC3DownloadEnable = currDwonloadEnable;
                            MC3SelectFileName = selectFileName;
                            break;
                        case "MC4":
                            MC4UpdateContent = currentResult;
                            MC4DownloadEnable = currDwonloadEnable;
                            MC4SelectFileName = selectFileName;
                            break;
                        case "MC41":
                            MC41UpdateContent = currentResult;
                            MC41DownloadEnable = currDwonloadEnable;
                            MC41SelectFileName = selectFileName;
                            break;
                        default:
                            break;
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

        /// <summary>
        /// Factory reset of one channel module, chosen by type. The device is looked up before the
        /// confirmation dialog is shown.
        /// </summary>
        private void MCResfactory(string type)
        {
            try
            {
                // Stays null when no module matches or the type is unknown. The reset task then
                // throws on deviceName, and that exception is only logged.
                DeviceInfo excuteDevice = null;
                switch (type)
                {
                    case "MC1":
                        // Only the first channel excludes AS04 by type. MC2 to MC4 match on
                        // Channels alone.
                        excuteDevice = Global.DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                        break;
                    case "MC2":
                        excuteDevice = Global.DeviceList.FirstOrDefault(t => t.Channels == 1);
                        break;
                    case "MC3":
                        excuteDevice = Global.DeviceList.FirstOrDefault(t => t.Channels == 2);
                        break;
                    case "MC4":
                        excuteDevice = Global.DeviceList.FirstOrDefault(t => t.Channels == 3);
                        break;
                    case "MC41":
                        excuteDevice = Global.DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.AS04);
                        break;
                    default:
                        break;
                }

                // ShowMessage is called directly here, so this method must run on the UI thread,
                // as it does when invoked as a command.
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifuchuchangqueren"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    // Only the SDK reset and its result dialog run on the pool thread.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuifuchuchangshezhi");
                            bool isSuccess = false;

                            // The SDK lock keeps this call from overlapping the polling reads done
                            // under the same lock.
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"Send ResetToFactoryConfig_Multi({excuteDevice.deviceName})");
                                isSuccess = SmartPhoneBoxSDK.ResetToFactoryConfig_Multi(excuteDevice.deviceName);
                                CommonExcute.WriteLog("Return ResetToFactoryConfig_Multi " + isSuccess);
                            }
                            // The SDK's return value alone decides which message is shown. The
                            // module info on the page is not reread.
                            if (isSuccess)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifuchenggong"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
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
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs on the calling thread, so the network request blocks the UI while it runs.
        /// </summary>
        private void MCCheckUpdate(string type)
        {
            try
            {

                // Busy is set and cleared on this same thread around a blocking network call.
                Global.IsBusy = true;
                Global.BusyIndicateMsg = CommonExcute.GetStringByName("tishi24");
                // Replaced in the switch for known types. An unknown type keeps this empty
                // ProductInfo, whose blank model_name goes to GetUrlByDeviceType as it is.
                ProductInfo excuteProductInfo = new ProductInfo();
                var currentResult = string.Empty;
                string tmpFileMD5Hash = string.Empty;
                string tmpDownloadUrl = string.Empty;
                bool tmpIsDownload = false;
                switch (type)
                {
                    case "MC1":
                        excuteProductInfo = MC1ProductInfo;
                        break;
                    case "MC2":
                        excuteProductInfo = MC2ProductInfo;
                        break;
                    case "MC3":
                        excuteProductInfo = MC3ProductInfo;
                        break;
                    case "MC4":
                        excuteProductInfo = this.MC4ProductInfo;
                        break;
                    case "MC41":
                        excuteProductInfo = this.MC41ProductInfo;
                        break;
                    default:
                        break;
                }

                // A blank URL reports the lookup failure. The MD5 and URL stored for the type are
                // then cleared by the switch below.
                var tmpUrl = CommonExcute.GetUrlByDeviceType(excuteProductInfo.model_name);
                if (!string.IsNullOrWhiteSpace(tmpUrl))
                {
                    var tmpCurrValue = CommonExcute.GetInfoByURL(tmpUrl);
                    if (!string.IsNullOrWhiteSpace(tmpCurrValue))
                    {
                        // A reply that cannot be parsed gives the conversion failure text and
                        // disables the download for this type.
                        var tmpResult = CommonExcute.StringToObject<DeviceServerResult>(tmpCurrValue);
                        if (tmpResult != null)
                        {
                            // The MD5 is saved even when no update is offered, so a later download
                            // of that channel can still be verified.
                            tmpFileMD5Hash = tmpResult.data.filemd5;
                            // Versions are compared as plain strings, so an older server version
                            // is offered just like a newer one.
                            if (tmpResult.data.version_num != excuteProductInfo.sw_version)
                            {
                                // The server's description becomes the status text shown for the
                                // module.
                                currentResult = tmpResult.data.description;
                                tmpDownloadUrl = tmpResult.data.download_url;
                                tmpIsDownload = true;
                            }
                            else
                            {
                                currentResult = CommonExcute.GetStringByName("dangqiangujianyishizuixinbanben");
                            }
                        }
                        else
                        {
                            currentResult = CommonExcute.GetStringByName("gengxinxinxizhuanhuanshibai");
                        }
                    }
                    else
                    {
                        currentResult = CommonExcute.GetStringByName("huoqugengxinshibai");
                    }
                }
                else
                {
                    currentResult = CommonExcute.GetStringByName("huoqushebeigengxinurlshibai");
                }

                // All four values are written on every path, so a failed check also disables the
                // download button and blanks the URL for the type.
                switch (type)
                {
                    case "MC1":
                        MC1UpdateContent = currentResult;
                        MC1FileMD5Hash = tmpFileMD5Hash;
                        mc1URL = tmpDownloadUrl;
                        MC1DownloadEnable = tmpIsDownload;
                        break;
                    case "MC2":
                        MC2UpdateContent = currentResult;
                        MC2FileMD5Hash = tmpFileMD5Hash;
                        mc2URL = tmpDownloadUrl;
                        MC2DownloadEnable = tmpIsDownload;
                        break;
                    case "MC3":
                        MC3UpdateContent = currentResult;
                        MC3FileMD5Hash = tmpFileMD5Hash;
                        mc3URL = tmpDownloadUrl;
                        MC3DownloadEnable = tmpIsDownload;
                        break;
                    case "MC4":
                        MC4UpdateContent = currentResult;
                        MC4FileMD5Hash = tmpFileMD5Hash;
                        mc4URL = tmpDownloadUrl;
                        MC4DownloadEnable = tmpIsDownload;
                        break;
                    case "MC41":
                        MC41UpdateContent = currentResult;
                        MC41FileMD5Hash = tmpFileMD5Hash;
                        mc41URL = tmpDownloadUrl;
                        MC41DownloadEnable = tmpIsDownload;
                        break;
                    default:
                        break;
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
        }

        /// <summary>
        /// Stores the chosen .bin path for one module, and MCUpdateDevice reads it back later.
        /// Cancelling the dialog keeps the previous choice, and an unknown type stores nothing.
        /// </summary>
        private void MCSelectFile(string type)
        {
            try
            {
                // Holds the chosen path until the switch copies it into the property for the type.
                var SelectFileNameValue = string.Empty;
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = $"{CommonExcute.GetStringByName("binwenjian")}|*.bin";
                dialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                // The dialog is shown on the calling thread, so this runs as a UI command.
                if (dialog.ShowDialog() == true)
                {
                    SelectFileNameValue = dialog.FileName;
                    switch (type)
                    {
                        case "MC1":
                            MC1SelectFileName = SelectFileNameValue;
                            break;
                        case "MC2":
                            MC2SelectFileName = SelectFileNameValue;
                            break;
                        case "MC3":
                            MC3SelectFileName = SelectFileNameValue;
                            break;
                        case "MC4":
                            MC4SelectFileName = SelectFileNameValue;
                            break;
                        case "MC41":
                            MC41SelectFileName = SelectFileNameValue;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Flashes one channel with the file chosen for it, then rereads the module info and clears
        /// that channel's fields.
        /// </summary>
        private void MCUpdateDevice(string type)
        {
            try
            {
                var tempSelectFileName = string.Empty;
                // The device lookups match those in MCResfactory. MC2 to MC4 match on Channels
                // alone, while MC1 also excludes the AS04 type.
                DeviceInfo excuteDeviceInfo = null;
                ProductInfo excuteProductInfo = new ProductInfo();
                switch (type)
                {
                    case "MC1":
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                        excuteProductInfo = this.MC1ProductInfo;
                        tempSelectFileName = this.MC1SelectFileName;
                        break;
                    case "MC2":
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.Channels == 1);
                        excuteProductInfo = this.MC2ProductInfo;
                        tempSelectFileName = this.MC2SelectFileName;
                        break;
                    case "MC3":
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.Channels == 2);
                        excuteProductInfo = this.MC3ProductInfo;
                        tempSelectFileName = this.MC3SelectFileName;
                        break;
                    case "MC4":
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.Channels == 3);
                        excuteProductInfo = this.MC4ProductInfo;
                        tempSelectFileName = this.MC4SelectFileName;
                        break;
                    case "MC41":
                        excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.AS04);
                        excuteProductInfo = this.MC41ProductInfo;
                        tempSelectFileName = this.MC41SelectFileName;
                        break;
                    default:
                        break;
                }
                // With no file selected for the type, the command returns with no message.
                if (!string.IsNullOrWhiteSpace(tempSelectFileName))
                {
                    // Outside auto-update, the file name must contain the device type name
                    // (case-insensitive) as a guard against flashing the wrong model.
                    if (!Global.IsAutoUpdateing && excuteDeviceInfo.deviceType != DeviceType.None)
                    {
                        // For example, a device of type EV785 accepts fw_ev785_v2.bin but rejects
                        // fw_ev784.bin, because the test only asks whether the lower-cased type
                        // name appears in the path.
                        if (!tempSelectFileName.ToLower().Contains(excuteDeviceInfo.deviceType.ToString().ToLower()))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("wenjianhegujianxinghaobupipei"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                            return;
                        }
                    }
                    // The record is built on the UI thread before the flash task starts.
                    // WriteDeviceUpdateLog inserts it on a task of its own.
                    WriteDeviceUpdateLog(tempSelectFileName, excuteProductInfo, excuteDeviceInfo);
                    CommonExcute.WriteLog($"升级设备固件[{tempSelectFileName}]");
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // updateType is left at its default of 0, so module updates always
                            // take the USB ISP route.
                            mUpdateDevice(true, excuteProductInfo, excuteDeviceInfo, tempSelectFileName);
                            // Init returns at once while Global.IsUpdateing is set. mUpdateDevice
                            // clears that flag in its finally before this line runs.
                            Init();
                            // Clears the module's info and file choice after the flash. Init,
                            // started just above on its own task, reads the module info again.
                            switch (type)
                            {
                                case "MC1":
                                    MC1ProductInfo = new ProductInfo();
                                    MC1SelectFileName = string.Empty;
                                    break;
                                case "MC2":
                                    MC2ProductInfo = new ProductInfo();
                                    MC2SelectFileName = string.Empty;
                                    break;
                                case "MC3":
                                    MC3ProductInfo = new ProductInfo();
                                    MC3SelectFileName = string.Empty;
                                    break;
                                case "MC4":
                                    MC4ProductInfo = new ProductInfo();
                                    MC4SelectFileName = string.Empty;
                                    break;
                                case "MC41":
                                    MC41ProductInfo = new ProductInfo();
                                    MC41SelectFileName = string.Empty;
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonExcute.WriteException(ex);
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
        /// 执行自动更新文件
        /// </summary>
        private void StartAutoUpdate()
        {
            try
            {
                // The counter restarts at each start and counts the passes that began a flash.
                AutoUpdateCount = 0;
                // The loop polls this field, so StopAutoUpdate ends it at the next pass. An update
                // in progress is not interrupted.
                AutoUpdateIsRun = true;
                // Global.IsAutoUpdateing switches off the file-name model check in UpdateDevice
                // and MCUpdateDevice for as long as the loop runs.
                Global.IsAutoUpdateing = true;
                // StartAutoUpdateEnable and StopAutoUpdateEnable are computed from
                // AutoUpdateIsRun, so their change notices are raised by hand after it changes.
                this.RaisePropertyChanged("StartAutoUpdateEnable");
                this.RaisePropertyChanged("StopAutoUpdateEnable");
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Each pass checks the stop flag first and sleeps 1 s at the end. A
                        // disconnected device just waits for the next pass.
                        while (true)
                        {
                            if (!AutoUpdateIsRun)
                            {
                                break;
                            }
                            if (Global.IsDeviceConnected)
                            {
                                // Fetches release info only while no file is chosen and no
                                // download is running. Download sets isDownloading before its task
                                // starts, so the next pass cannot start a second download.
                                if (string.IsNullOrWhiteSpace(this.SelectFileName) && !File.Exists(this.SelectFileName) && !isDownloading)
                                {
                                    // Unlike AutoCheckUpdate, the lookup key here is the device
                                    // type name rather than the product model name.
                                    var tmpUrl = CommonExcute.GetUrlByDeviceType(Global.DeviceInfo.deviceType.ToString());
                                    if (!string.IsNullOrWhiteSpace(tmpUrl))
                                    {
                                        var tmpResult = CommonExcute.GetInfoByURL(tmpUrl);
                                        if (!string.IsNullOrWhiteSpace(tmpResult))
                                        {
                                            var tmpData = CommonExcute.StringToObject<DeviceServerResult>(tmpResult);
                                            if (tmpData != null)
                                            {
                                                // Download uses these two values only when
                                                // updateModel is null or of type 0. An updateModel
                                                // left by CheckUpdate takes precedence over them.
                                                this.FileMD5Hash = tmpData.data.filemd5;
                                                this.download_url = tmpData.data.download_url;
                                                // Download runs on its own task, so the file may
                                                // only appear on a later pass of this loop.
                                                Download();
                                            }
                                        }
                                    }
                                }

                                // A file that has been chosen but no longer exists on disk is not
                                // flashed, and that pass does nothing further.
                                if (!string.IsNullOrWhiteSpace(this.SelectFileName) && File.Exists(this.SelectFileName))
                                {
                                    AutoUpdateCount += 1;
                                    CommonExcute.WriteLog($"自动升级测试-->开始升级设备 FileName=[{this.SelectFileName}] 已升级：{AutoUpdateCount}");
                                    // Runs synchronously with no dialogs. mUpdateDevice empties
                                    // SelectFileName when done, so each pass fetches the file
                                    // again.
                                    UpdateDevice(false);
                                }
                            }
                            Thread.Sleep(1000);

                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception ends the loop for good, while AutoUpdateIsRun and
                        // Global.IsAutoUpdateing stay true until StopAutoUpdate is used.
                        CommonExcute.WriteException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 取消自动更新文件
        /// </summary>
        private void StopAutoUpdate()
        {
            try
            {
                // Only lowers the flag. The loop sees it at its next check, and a flash already
                // started runs to its end.
                AutoUpdateIsRun = false;
                // Clearing this turns the file-name model check back on at once, even while the
                // loop's last pass may still be running.
                Global.IsAutoUpdateing = false;
                this.RaisePropertyChanged("StartAutoUpdateEnable");
                this.RaisePropertyChanged("StopAutoUpdateEnable");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 获取实例对象
        /// </summary>
        /// <returns></returns>
        public static DeviceManageViewModel GetDeviceManageViewModel()
        {
            // Creates the shared instance on the first call and returns that same instance after
            // that.
            if (thisModel == null)
            {
                thisModel = new DeviceManageViewModel();
            }
            return thisModel;
        }

        /// <summary>
        /// Closes the pending update record for the connected device once it is back after a
        /// restart. It stores the end time and the versions the device now reports.
        /// </summary>
        private void CheckDeviceUpdateState()
        {
            // Runs on a pool thread so the database read and write do not delay AutoCheckUpdate's
            // network check.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // AppEntityLock serialises this read-and-update with the insert in
                    // WriteDeviceUpdateLog.
                    lock (RealTimeState.AppEntityLock)
                    {
                        // Only a record still marked resettype = false is open. Closing it sets
                        // the flag, so each update is closed once.
                        string strSql = $"select * from deviceupdateinfos where devicename = '{SqlValue(Global.DeviceInfo.deviceName)}' and resettype = false";
                        // Only the first open record is closed. If several are open for the
                        // device, the rest wait for later checks.
                        var deviceUpdateInfo = App.entityCommon.GetListBySQL<DeviceUpdateInfo>(strSql).FirstOrDefault();
                        if (deviceUpdateInfo != null)
                        {
                            // Setting ResetType is what marks the record closed, so the same query
                            // will not return it again.
                            deviceUpdateInfo.ResetType = true;
                            deviceUpdateInfo.EndDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // The versions come from this view model's DeviceInfo, which
                            // AutoCheckUpdate sets just before it calls this method.
                            deviceUpdateInfo.LastHwVersion = this.DeviceInfo.hw_version;
                            deviceUpdateInfo.LastSwVersion = this.deviceInfo.sw_version;
                            CommonExcute.WriteLog($"[{Global.DeviceInfo.deviceName}]_设备更新固件重启完成");
                            App.entityCommon.Update(deviceUpdateInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }


        /// <summary>
        /// Records the start of a firmware update. It is skipped while the auto-update loop runs,
        /// so that loop writes no records.
        /// </summary>
        private void WriteDeviceUpdateLog(string updateFileName, ProductInfo excuteProductInfo, DeviceInfo excuteDeviceInfo = null)
        {
            if (!AutoUpdateIsRun)
            {
                // Defaults to the connected device when the caller names none, as UpdateDevice
                // does.
                if (excuteDeviceInfo == null)
                {
                    excuteDeviceInfo = Global.DeviceInfo;
                }

                // All fields are filled on the calling thread, so the insert task only works with
                // this new object.
                DeviceUpdateInfo updateInfo = new DeviceUpdateInfo();
                updateInfo.StartDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                updateInfo.DeviceName = excuteDeviceInfo.deviceName;
                updateInfo.ModelName = excuteProductInfo.model_name;
                // HwVersion and SwVersion record the versions from before the update.
                // CheckDeviceUpdateState fills LastHwVersion and LastSwVersion after it.
                updateInfo.HwVersion = excuteProductInfo.hw_version;
                updateInfo.SwVersion = excuteProductInfo.sw_version;
                // Backslashes are turned into forward slashes before the path is stored.
                updateInfo.UpdateFileName = updateFileName.Replace("\\", "/");
                // The insert runs on its own task, so the flash that follows does not wait for the
                // database.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        CommonExcute.WriteLog($"DeviceUpdateInfo_设备更新固件");
                        lock (RealTimeState.AppEntityLock)
                        {
                            App.entityCommon.Insert<DeviceUpdateInfo>(updateInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonExcute.WriteException(ex);
                    }
                });
            }
        }

        #region 组件样例

        /// <summary>
        /// 检查更新
        /// </summary>
        public void AutoCheckUpdate()
        {
            // Waits for a device that can be checked and reads its product info. It then adjusts a
            // stored audio setting by hardware version, closes any pending update record, and
            // offers the server's firmware if the version differs.
            Task.Factory.StartNew(() =>
            {
                // These three flags belong to this one call, so each new check can adjust the
                // audio setting and close a pending record again.
                bool beginStart = false;
                bool isUpdateAudioConfig = false;
                bool isCheckUpdateState = false;
                try
                {
                    // The field keeps a second call from starting another loop. Only the call that
                    // set it clears it, via beginStart.
                    if (!isAutoCheck)
                    {
                        // The guard is claimed before the loop and released in the finally only by
                        // this call, so a second call returns at once without clearing it.
                        isAutoCheck = true;
                        beginStart = true;
                        while (true)
                        {
                            // These device types are skipped, and the loop keeps waiting until a
                            // device that can be checked is connected.
                            if (Global.DeviceInfo != null && Global.DeviceInfo.deviceType != DeviceType.None
                            && Global.DeviceInfo.deviceType != DeviceType.AS04 && Global.DeviceInfo.deviceType != DeviceType.MT7688)
                            {
                                bool result = false;
                                IntPtr list = IntPtr.Zero;
                                // Five tries, 1 s apart, to read the product info. The first
                                // success ends the loop.
                                for (int i = 0; i < 5; i++)
                                {
                                    lock (RealTimeState.SDKLock)
                                    {
                                        CommonExcute.WriteLog($"Send GetProductInfos_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                        // The inner lock takes the same object the outer lock
                                        // already holds. Monitor lets the same thread enter again,
                                        // so it adds no wait.
                                        lock (RealTimeState.SDKLock)
                                        {
                                            result = SmartPhoneBoxSDK.GetProductInfos_Multi(Global.DeviceInfo.deviceName, ref list);
                                        }
                                        CommonExcute.WriteLog("Return GetProductInfos_Multi " + result);
                                        if (result)
                                        {
                                            break;
                                        }
                                    }
                                    Thread.Sleep(1000);
                                }
                                if (result)
                                {
                                    // The marshalled copy is taken before Free releases the native
                                    // block that the SDK filled.
                                    DeviceInfo = (ProductInfo)Marshal.PtrToStructure(list, typeof(ProductInfo));
                                    SmartPhoneBoxSDK.Free(list);

                                    //更新通话音量
                                    if (!isUpdateAudioConfig && this.DeviceInfo.hw_version == "V02")
                                    {
                                        // Hardware V02 is moved from level 60 to level 2, and
                                        // other hardware is moved from 2 to 60. Any other stored
                                        // value is left as it is. Config.CheckSQLiteDB(true) is
                                        // called after each write.
                                        if (Global.ConfigInfo.USBSpeakerTalking == "60")
                                        {
                                            SQLiteCommon.ExecuteSql($"update config set usbspeakertalking = '{2}'");
                                            Config.CheckSQLiteDB(true);
                                            isUpdateAudioConfig = true;
                                        }
                                    }
                                    else if (!isUpdateAudioConfig && this.DeviceInfo.hw_version != "V02" && Global.ConfigInfo.USBSpeakerTalking == "2")
                                    {
                                        SQLiteCommon.ExecuteSql($"update config set usbspeakertalking = '{60}'");
                                        Config.CheckSQLiteDB(true);
                                        isUpdateAudioConfig = true;
                                    }

                                    //防止版本解析不支持
                                    if (!isCheckUpdateState)
                                    {
                                        // Called once for each check after the device answers, so
                                        // a record left open by a flash is closed once the device
                                        // reconnects.
                                        CheckDeviceUpdateState();
                                        isCheckUpdateState = true;
                                    }

                                    // The lookup key is the product model name read just above.
                                    var tmpUrl = CommonExcute.GetUrlByDeviceType(this.DeviceInfo.model_name);
                                    if (!string.IsNullOrWhiteSpace(tmpUrl))
                                    {
                                        var tmpResult = CommonExcute.GetInfoByURL(tmpUrl);
                                        if (!string.IsNullOrWhiteSpace(tmpResult))
                                        {
                                            var tmpData = CommonExcute.StringToObject<DeviceServerResult>(tmpResult);
                                            if (tmpData != null)
                                            {
                                                this.FileMD5Hash = tmpData.data.filemd5;
                                                // A hardware version that is not V followed by
                                                // digits makes Convert.ToInt32 throw. That ends the
                                                // whole check in the catch, with no update offered.
                                                if (tmpData.data.version_num != this.SwVersion)
                                                {
                                                    // "V03" becomes 3. The update is offered only when
                                                    // the device hardware number is at most hw_base, or
                                                    // when no hw_base is given.
                                                    if (string.IsNullOrWhiteSpace(tmpData.data.hw_base) || Convert.ToInt32(DeviceInfo.hw_version.Replace("V", "").Replace("v", "")) <= Convert.ToInt32(tmpData.data.hw_base.Replace("V", "").Replace("v", "")))
                                                    {
                                                        // Filled from the dialog inside Invoke and read
                                                        // after it.
                                                        bool isUpdate = false;
                                                        // Dispatcher.Invoke waits for the answer, so
                                                        // isUpdate already holds the user's choice when the
                                                        // next line runs.
                                                        Application.Current.Dispatcher.Invoke(() =>
                                                        {
                                                            isUpdate = DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi46"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes;
                                                        });
                                                        if (isUpdate)
                                                        {
                                                            this.UpdateContent = tmpData.data.description;
                                                            this.download_url = tmpData.data.download_url;
                                                            this.DownloadEnable = true;
                                                            // Download runs on its own task, so the loop below
                                                            // polls for its result.
                                                            this.Download();
                                                            // Gives the download up to 30 s to finish. The file
                                                            // is ready once DownloadEnable is false and a file
                                                            // name is set.
                                                            for (int i = 0; i < 30; i++)
                                                            {
                                                                if (!this.DownloadEnable && !string.IsNullOrWhiteSpace(this.SelectFileName))
                                                                {
                                                                    // UpdateDevice is called from this pool thread with
                                                                    // isShow true, so it starts mUpdateDevice on yet
                                                                    // another task and returns. If the download takes
                                                                    // longer than 30 s, the file stays in SelectFileName
                                                                    // without being flashed.
                                                                    this.UpdateDevice();
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    Thread.Sleep(1000);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A failed parse retries at once, skipping the 1 s
                                                // sleep at the end of the loop.
                                                continue;
                                            }
                                        }
                                    }
                                    // One completed check ends the loop, whether or not an update
                                    // was offered.
                                    break;
                                }
                                else
                                {
                                    // A failed product read tries again at once with no extra
                                    // sleep, since the five tries above were already 1 s apart.
                                    continue;
                                }
                            }
                            else
                            {
                                // Reset while no device that can be checked is present, so the
                                // next such device gets its pending record closed.
                                isCheckUpdateState = false;
                            }
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    if (beginStart)
                    {
                        isAutoCheck = false;
                    }
                }
            });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Reads the SDK version and then the product info, either for all modules or for the
            // connected device alone. It then refreshes the properties that depend on
            // Global.DeviceInfo.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!Global.IsUpdateing)
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");
                    }
                    else
                    {
                        // Returning here skips the read and the refresh while any flash is
                        // running. The finally leaves busy untouched too, since the flag is still
                        // set.
                        return;
                    }
                    IntPtr tmp = IntPtr.Zero;
                    bool productResult = false;
                    IntPtr version = IntPtr.Zero;
                    bool versionBool = false;
                    // The lock keeps this SDK call from overlapping other holders of
                    // RealTimeState.SDKLock.
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog("Send GetDLLVersion");
                        versionBool = SmartPhoneBoxSDK.GetDLLVersion(ref version);
                        CommonExcute.WriteLog("Return GetDLLVersion " + versionBool);
                    }
                    DLLVersion_t version_t = new DLLVersion_t();
                    // With a failed read, version_t stays a default DLLVersion_t, and DllVersion
                    // shows its default version field.
                    if (versionBool)
                    {
                        version_t = (DLLVersion_t)Marshal.PtrToStructure(version, typeof(DLLVersion_t));
                        SmartPhoneBoxSDK.Free((IntPtr)version);
                    }
                    // When the version read fails, version_t keeps its default value.
                    DllVersion = version_t.version;

                    // The five-module layout reads each channel separately. Otherwise only the
                    // connected device is read.
                    if (Global.MC41Connected)
                    {
                        InitMC41Info();
                    }
                    else
                    {
                        // Up to five tries, 1 s apart. The lock is held only for each call, not
                        // for the sleep.
                        for (int i = 0; i < 5; i++)
                        {
                            lock (RealTimeState.SDKLock)
                            {
                                // Checked under the SDK lock so a device that dropped off between
                                // retries is not queried.
                                if (!Global.IsDeviceConnected)
                                {
                                    break;
                                }
                                CommonExcute.WriteLog($"Send GetProductInfos_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                                // tmp is filled only on success and is freed below after it has
                                // been marshalled.
                                productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(Global.DeviceInfo.deviceName, ref tmp);
                                CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                            }
                            if (productResult)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }

                        }
                        if (productResult)
                        {
                            DeviceInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                            SmartPhoneBoxSDK.Free((IntPtr)tmp);
                        }
                        else
                        {
                            // The failure dialog is left out while the auto-update loop runs. The
                            // other causes of failure still show it.
                            if (!AutoUpdateIsRun)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huoqushebeixinxishibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                    }

                    // These three read Global.DeviceInfo directly, so they are refreshed here
                    // rather than through the DeviceInfo setter.
                    this.RaisePropertyChanged("YXDeviceEnable");
                    this.RaisePropertyChanged("FJVersionInfo");
                    this.RaisePropertyChanged("LanVersionInfo");

                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Skipped while an update is running, so that mUpdateDevice keeps control of
                    // the busy overlay.
                    if (!Global.IsUpdateing)
                    {
                        Global.IsBusy = false;
                        Global.BusyIndicateMsg = string.Empty;
                    }
                }
            });
        }

        /// <summary>
        /// Reads the product info of channels 1–4 and the AS04 module. Each channel gets up to 5
        /// tries, 1 s apart. A missing channel is reset to an empty ProductInfo so old values are
        /// not shown.
        /// </summary>
        private void InitMC41Info()
        {
            try
            {
                // The busy text is updated for each module only when no flash is running, so a
                // module read does not overwrite the flash progress text.
                if (!Global.IsUpdateing)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiduqu")} {CommonExcute.GetStringByName("yilu")}";
                }
                IntPtr tmp = IntPtr.Zero;
                bool productResult = false;
                // Channel 0 excludes AS04 by type, and here channels 1 to 3 do too, unlike the
                // lookups in MCResfactory and MCUpdateDevice.
                DeviceInfo mc1Device = Global.DeviceList.FirstOrDefault(t => t.Channels == 0 && t.deviceType != DeviceType.AS04);
                if (mc1Device != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            // Stops retrying once the module has dropped off the device list.
                            if (!Global.DeviceList.Any(t => t.deviceName == mc1Device.deviceName))
                            {
                                break;
                            }
                            CommonExcute.WriteLog($"Send GetProductInfos_Multi({mc1Device.deviceName},IntPtr)");
                            productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(mc1Device.deviceName, ref tmp);
                            CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                        }
                        if (productResult)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    // On success the module's info replaces the old one. On failure the old value
                    // stays shown.
                    if (productResult)
                    {
                        MC1ProductInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                        SmartPhoneBoxSDK.Free(tmp);
                    }
                }
                else
                {
                    // No device on this channel, so the module is blanked to avoid showing stale
                    // values.
                    MC1ProductInfo = new ProductInfo();
                }

                if (!Global.IsUpdateing)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiduqu")} {CommonExcute.GetStringByName("erlu")}";
                }
                DeviceInfo mc2Device = Global.DeviceList.FirstOrDefault(t => t.Channels == 1 && t.deviceType != DeviceType.AS04);
                if (mc2Device != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            if (!Global.DeviceList.Any(t => t.deviceName == mc2Device.deviceName))
                            {
                                break;
                            }
                            CommonExcute.WriteLog($"Send GetProductInfos_Multi({mc2Device.deviceName},IntPtr)");
                            productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(mc2Device.deviceName, ref tmp);
                            CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                        }
                        if (productResult)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (productResult)
                    {
                        MC2ProductInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                        SmartPhoneBoxSDK.Free((IntPtr)tmp);
                    }
                }
                else
                {
                    MC2ProductInfo = new ProductInfo();
                }

                if (!Global.IsUpdateing)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiduqu")} {CommonExcute.GetStringByName("sanlu")}";
                }
                DeviceInfo mc3Device = Global.DeviceList.FirstOrDefault(t => t.Channels == 2 && t.deviceType != DeviceType.AS04);
                if (mc3Device != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            if (!Global.DeviceList.Any(t => t.deviceName == mc3Device.deviceName))
                            {
                                break;
                            }
                            CommonExcute.WriteLog($"Send GetProductInfos_Multi({mc3Device.deviceName},IntPtr)");
                            productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(mc3Device.deviceName, ref tmp);
                            CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                        }
                        if (productResult)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (productResult)
                    {
                        MC3ProductInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                        SmartPhoneBoxSDK.Free((IntPtr)tmp);
                    }
                }
                else
                {
                    MC3ProductInfo = new ProductInfo();
                }

                if (!Global.IsUpdateing)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiduqu")} {CommonExcute.GetStringByName("silu")}";
                }
                DeviceInfo mc4Device = Global.DeviceList.FirstOrDefault(t => t.Channels == 3 && t.deviceType != DeviceType.AS04);
                if (mc4Device != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            if (!Global.DeviceList.Any(t => t.deviceName == mc4Device.deviceName))
                            {
                                break;
                            }
                            CommonExcute.WriteLog($"Send GetProductInfos_Multi({mc4Device.deviceName},IntPtr)");
                            productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(mc4Device.deviceName, ref tmp);
                            CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                        }
                        if (productResult)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (productResult)
                    {
                        MC4ProductInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                        SmartPhoneBoxSDK.Free((IntPtr)tmp);
                    }
                }
                else
                {
                    MC4ProductInfo = new ProductInfo();
                }

                if (!Global.IsUpdateing)
                {
                    Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaiduqu")} {"AS04"}";
                }
                // The AS04 retries do not make the still-listed check that the channel reads make,
                // so all five tries run even if the module has dropped off.
                DeviceInfo mc41Device = Global.DeviceList.FirstOrDefault(t => t.deviceType == DeviceType.AS04);
                if (mc41Device != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        lock (RealTimeState.SDKLock)
                        {
                            CommonExcute.WriteLog($"Send GetProductInfos_Multi({mc41Device.deviceName},IntPtr)");
                            productResult = SmartPhoneBoxSDK.GetProductInfos_Multi(mc41Device.deviceName, ref tmp);
                            CommonExcute.WriteLog("Return GetProductInfos_Multi " + productResult);
                        }
                        if (productResult)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (productResult)
                    {
                        MC41ProductInfo = (ProductInfo)Marshal.PtrToStructure(tmp, typeof(ProductInfo));
                        SmartPhoneBoxSDK.Free((IntPtr)tmp);
                    }
                }
                else
                {
                    MC41ProductInfo = new ProductInfo();
                }

            }
            catch (Exception ex)
            {
                // An exception stops the remaining modules from being read, and their earlier
                // values stay on the page.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 最新版本检查
        /// </summary>
        private void LastUpdateCheck()
        {
            // Compares the stored smartphoneboxapp_last entry with the running assembly's version
            // on a pool thread.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("tishi24");
                    // Takes the first entry whose product name matches case-insensitively. Other
                    // entries in the list are ignored.
                    var updateFileInfo = App.entityCommon.GetList<UpdateInfo>().FirstOrDefault(t => t.ProductName.ToLower() == "smartphoneboxapp_last");
                    if (updateFileInfo != null)
                    {
                        // The page opens only when the stored version is lower than the running
                        // assembly's version. new Version throws on a malformed string, which ends
                        // in the catch with no message.
                        if (new Version(updateFileInfo.Version) < Assembly.GetExecutingAssembly().GetName().Version)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // ShowDialog inside Invoke holds this task until the page closes,
                                // so busy stays on until then.
                                new View.UpdatePage(false, 0)
                                {
                                    Owner = Application.Current.MainWindow
                                }.ShowDialog();
                            });
                        }
                        else
                        {
                            LastUpdateContent = $"{CommonExcute.GetStringByName("meiyoukeyonggengxin")}";
                        }
                    }
                    else
                    {
                        // No stored entry for that name was found.
                        LastUpdateContent = $"{CommonExcute.GetStringByName("huoqugengxinshibai")}";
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

        /// <summary>
        /// 最新版本检查
        /// </summary>
        private void NewUpdateCheck()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("tishi24");
                    var data = App.entityCommon.GetList<UpdateInfo>();
                    // Same lookup as LastUpdateCheck, but for the smartphoneboxapp entry.
                    var updateFileInfo = App.entityCommon.GetList<UpdateInfo>().FirstOrDefault(t => t.ProductName.ToLower() == "smartphoneboxapp");
                    if (updateFileInfo != null)
                    {
                        // Here the page opens only for a higher stored version, the reverse of
                        // LastUpdateCheck's test.
                        if (new Version(updateFileInfo.Version) > Assembly.GetExecutingAssembly().GetName().Version)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new View.UpdatePage(false, 1)
                                {
                                    Owner = Application.Current.MainWindow
                                }.ShowDialog();
                            });
                        }
                        else
                        {
                            NewUpdateContent = $"{CommonExcute.GetStringByName("meiyoukeyonggengxin")}";
                        }
                    }
                    else
                    {
                        NewUpdateContent = $"{CommonExcute.GetStringByName("huoqugengxinshibai")}";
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

        /// <summary>
        /// 同步时间
        /// </summary>
        private void SyncTime()
        {
            // A disconnected device gets no message. The command just does nothing.
            if (Global.IsDeviceConnected)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaitongbu");
                        CommonExcute.WriteLog($"Send SetCurTimeDate_Multi({Global.DeviceInfo.deviceName})");
                        // No time value is passed from here, only the device name. The result
                        // dialog depends on the SDK's return value alone.
                        var isResult = SmartPhoneBoxSDK.SetCurTimeDate_Multi(Global.DeviceInfo.deviceName);
                        CommonExcute.WriteLog("Return SetCurTimeDate_Multi " + isResult);
                        if (isResult)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("tongbuchenggong"), CommonExcute.GetStringByName("tishi"));
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("tongbushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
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
        }

        /// <summary>
        /// 下载升级
        /// </summary>
        private void Download()
        {
            // Set before the task starts, so a caller polling isDownloading, such as the
            // auto-update loop, sees it at once.
            isDownloading = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");
                    string updatePath = $"TempDown{Path.DirectorySeparatorChar}DeviceDown";
                    // The folder path is relative, so it is resolved against the process's current
                    // directory.
                    Directory.CreateDirectory(updatePath);
                    DirectoryInfo updateFileInfo = new DirectoryInfo(updatePath);
                    // Every file already in the folder is removed first. A file that cannot be
                    // deleted is skipped silently.
                    foreach (var item in updateFileInfo.GetFiles())
                    {
                        try
                        {
                            item.Delete();
                        }
                        catch { }
                    }
                    // Type 0 downloads from the stored URL and checks the MD5. Type 1 fetches the
                    // named OSS object and does no MD5 check.
                    if (updateModel == null || updateModel.DownloadType == 0)
                    {
                        // With updateModel present, its DownloadUrl is used instead of
                        // download_url. FileMD5Hash is the value last stored by CheckUpdate,
                        // AutoCheckUpdate or the auto-update loop.
                        var tmp = CommonExcute.Download(updateModel == null ? download_url : updateModel.DownloadUrl, updatePath, FileMD5Hash);
                        if (!string.IsNullOrWhiteSpace(tmp))
                        {
                            UpdateContent = CommonExcute.GetStringByName("xiazaiwancheng");
                            // A set SelectFileName together with DownloadEnable false is the
                            // signal that AutoCheckUpdate waits for.
                            SelectFileName = tmp;
                            DownloadEnable = false;
                        }
                        else
                        {
                            UpdateContent = CommonExcute.GetStringByName("xiazaishibai");
                        }
                    }
                    else if (updateModel.DownloadType == 1)
                    {
                        // This route sets the file name even when the result is blank and writes
                        // no status text.
                        var tmp = CommonExcute.DownloadOSSFileInstall(updateModel.AliyunOssFileName, updatePath);
                        SelectFileName = tmp;
                        DownloadEnable = false;
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    // Cleared on every path, so a failed download lets the auto-update loop try
                    // again on a later pass.
                    isDownloading = false;
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 更新检查
        /// </summary>
        private void CheckUpdate()
        {
            // The lookup reads the stored update list on a pool thread.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Nothing happens and no message appears for a disconnected device or an
                    // MT7688.
                    if (Global.IsDeviceConnected && Global.DeviceInfo.deviceType != DeviceType.MT7688)
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("tishi24");
                        // Looks up the stored entry named DeviceSoftware_ plus the model name,
                        // compared case-insensitively. For model X1 that is devicesoftware_x1.
                        updateModel = App.entityCommon.GetList<UpdateInfo>().FirstOrDefault(t => t.ProductName.ToLower() == $"{"DeviceSoftware_"}{this.DeviceInfo.model_name}".ToLower());
                        // updateModel stays in the field, so a later Download uses its
                        // DownloadType and URL. A failed lookup stores null, which sends Download
                        // back to download_url.
                        if (updateModel != null)
                        {
                            this.FileMD5Hash = updateModel.MD5;
                            // Versions are compared as strings, so any difference enables the
                            // download button.
                            if (updateModel.Version != this.SwVersion)
                            {
                                this.UpdateContent = updateModel.UpdateContent;
                                this.DownloadEnable = true;
                            }
                            else
                            {
                                this.UpdateContent = CommonExcute.GetStringByName("dangqiangujianyishizuixinbanben");
                            }
                        }
                        else
                        {
                            this.UpdateContent = CommonExcute.GetStringByName("huoqushebeigengxinurlshibai");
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

        /// <summary>
        /// 执行升级
        /// </summary>
        private void UpdateDevice(bool isShow = true)
        {
            // updateType stays 0 for any type not listed below, which selects the USB ISP route in
            // mUpdateDevice.
            int updateType = 0;
            try
            {
                // A disconnected device, an MT7688 or a missing file makes the method return with
                // no message.
                if (Global.IsDeviceConnected && Global.DeviceInfo.deviceType != DeviceType.MT7688 && !string.IsNullOrWhiteSpace(this.SelectFileName))
                {
                    // The file-name model check is skipped during auto-update and for devices of
                    // type None.
                    if (!Global.IsAutoUpdateing && Global.DeviceInfo.deviceType != DeviceType.None)
                    {
                        if (!this.SelectFileName.ToLower().Contains(Global.DeviceInfo.deviceType.ToString().ToLower()))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("wenjianhegujianxinghaobupipei"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                            return;
                        }
                    }
                    // Passes this.DeviceInfo as the product info and no device, so the record
                    // names the connected device.
                    WriteDeviceUpdateLog(SelectFileName, this.DeviceInfo);
                    CommonExcute.WriteLog($"升级设备固件[{this.SelectFileName}]");
                    // Type 1 is the HID bootloader route and type 2 is the SDK's Update784 route.
                    // All other types use type 0, the USB ISP route.
                    if (Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C || Global.DeviceInfo.deviceType == DeviceType.EV780B)
                    {
                        updateType = 1;
                    }
                    else if (Global.DeviceInfo.deviceType == DeviceType.EV784 || Global.DeviceInfo.deviceType == DeviceType.EV785M
                        || Global.DeviceInfo.deviceType == DeviceType.EV702 || Global.DeviceInfo.deviceType == DeviceType.EV701
                        || Global.DeviceInfo.deviceType == DeviceType.EV782 || Global.DeviceInfo.deviceType == DeviceType.EV782E
                        || Global.DeviceInfo.deviceType == DeviceType.EV701A || Global.DeviceInfo.deviceType == DeviceType.EV782C
                        || Global.DeviceInfo.deviceType == DeviceType.EV785A || Global.DeviceInfo.deviceType == DeviceType.EV785E)
                    {
                        updateType = 2;
                    }
                    // With isShow the flash runs on a new task and this method returns at once.
                    // Without it, the caller waits for the flash to end.
                    if (isShow)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // excuteSelectFileName is null, so mUpdateDevice reads SelectFileName
                            // when the task starts.
                            mUpdateDevice(isShow, this.DeviceInfo, null, null, "", updateType);
                        });
                    }
                    else
                    {
                        mUpdateDevice(isShow, this.DeviceInfo, null, null, "", updateType);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 设备更新固件
        /// </summary>
        /// <param name="isShow"></param>
        /// <param name="excuteProductInfo"></param>
        /// <param name="excuteDeviceInfo"></param>
        /// <param name="excuteSelectFileName"></param>
        public void mUpdateDevice(bool isShow, ProductInfo excuteProductInfo, DeviceInfo excuteDeviceInfo = null, string excuteSelectFileName = null, string diyMsg = "", int updateType = 0)
        {
            try
            {
                // Reset first, so a caller that reads it after this method sees only this run's
                // outcome.
                lastUpdateSucceeded = false;
                Global.IsBusy = true;
                Global.BusyIndicateMsg = $"{CommonExcute.GetStringByName("zhengzaishengji")}{diyMsg}";
                // With no device given, the connected device is flashed.
                if (excuteDeviceInfo == null)
                {
                    excuteDeviceInfo = Global.DeviceInfo;
                }
                if (excuteSelectFileName == null)
                {
                    excuteSelectFileName = SelectFileName;
                }

                // Set only after the defaults are filled. It makes Init return early, and the
                // finally clears it.
                Global.IsUpdateing = true;
                bool st = false;
                int excuteDeviceMaxNum = 30;
                //开启BootLoader
                string excuteDeviceName = excuteDeviceInfo.deviceName;
                // Every route first calls UpgradeControl_Multi on the device. A type outside 0–2
                // skips everything except the finally.
                if (updateType == 0 || updateType == 1 || updateType == 2)
                {
                    // A blank device name skips this call, but the chosen route below still runs.
                    if (!string.IsNullOrWhiteSpace(excuteDeviceName))
                    {
                        // The bootloader switch is retried up to 30 times, 1 s apart.
                        for (int i = 0; i < excuteDeviceMaxNum; i++)
                        {
                            // The lock covers the call but not the sleep, so other SDK users can
                            // run between tries.
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"Send UpgradeControl_Multi({excuteDeviceName})");
                                st = SmartPhoneBoxSDK.UpgradeControl_Multi(excuteDeviceName);
                                CommonExcute.WriteLog("Return UpgradeControl_Multi " + st);
                                if (st)
                                {
                                    break;
                                }
                            }
                            Thread.Sleep(1000);
                        }
                    }
                }

                // USB ISP route. The whole file is sent in chunks through ISPSDK, and a failed
                // pass starts the whole file again.
                if (updateType == 0)
                {
                    // The ISP interface is set and any open port is closed before the loop opens
                    // the port again.
                    ISPSDK.SetInterface();
                    ISPSDK.ClosePort();
                    bool puresult = false;  // 等待电脑端驱动完全连接且返回结果
                    // The bootloader comes back as a new USB device, so opening is retried for up
                    // to 60 s until a link is reported. Progress is logged every 5 tries.
                    for (int i = 0; i < 60; i++)
                    {
                        if (i > 0 && i % 5 == 0)
                        {
                            CommonExcute.WriteLog($"正在{i}次打开USB升级连接 {puresult} ISPSDK.OpenPort");
                        }
                        // OpenPort's result is kept for the check after the loop, while
                        // CheckUSBLink decides when to stop trying. After 60 failed link checks,
                        // the last OpenPort result alone decides whether flashing starts.
                        puresult = ISPSDK.OpenPort(false);
                        if (ISPSDK.CheckUSBLink())
                        {
                            CommonExcute.WriteLog($"第{i}次打开USB升级连接成功 {puresult} ISPSDK.OpenPort");
                            ISPSDK.SyncPackno();
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    // A false OpenPort result shows the connection failure when dialogs are on. No
                    // problem report is sent on this path.
                    if (puresult)
                    {
                        bool isContinue = false;
                        bool isUpdateSeccuess = true;
                        // Boot version and device ID are read for the log line before any data is
                        // sent.
                        string Get_VersionS = ISPSDK.GetDeviceVersion().ToString();
                        string Get_DevierID = ISPSDK.GetDeviceID().ToString();
                        CommonExcute.WriteLog($"升级固件=[{excuteSelectFileName}] BootVersion={Get_VersionS} DevierID={Get_DevierID}");
                        ISPSDK.GetDeviceVersion();
                        ISPSDK.GetDeviceID();
                        byte[] bytes = null;
                        // The whole file is read into memory first. The loop handles Read
                        // returning fewer bytes than asked.
                        using (FileStream fs = new FileStream(excuteSelectFileName, FileMode.Open, FileAccess.Read))
                        {
                            bytes = new byte[fs.Length];
                            int iSize = (int)fs.Length;
                            int iOffset = 0;
                            while (iSize > 0)
                            {
                                int nRead = fs.Read(bytes, iOffset, iSize);
                                if (nRead == 0)
                                    break;
                                iOffset += nRead;
                                iSize -= nRead;
                            }
                            // iSize is reset to the full length after the read loop, and only
                            // bytes.Length is used from here on.
                            iSize = bytes.Length;
                        }
                        // maxCount is shared by the whole transfer and counts every resend, bad
                        // check, bad transfer and failed port reopen.
                        int maxCount = 0;
                        // The outer loop sends the whole file again after any chunk error, until
                        // the transfer completes or the user declines a retry.
                        do
                        {
                            // Each pass starts with no retry request. Only a result code or an
                            // exception in this pass sets one.
                            isContinue = false;
                            bool isCheckResendFlag = false;
                            // i moves by the value the SDK returns rather than by the chunk size.
                            for (int i = 0; i < bytes.Length;)
                            {
                                // Chunks are at most 64 bytes. For example, a 1000-byte file goes
                                // as 15 chunks of 64 and a last one of 40.
                                int realCount = bytes.Length - i >= 64 ? 64 : bytes.Length - i;
                                // Makes a fresh copy of at most 64 bytes starting at offset i.
                                byte[] thisBytes = bytes.Skip(i).Take(realCount).ToArray();
                                long Result = 0;
                                try
                                {
                                    // The return value is the number of bytes to advance. 0 ends
                                    // the pass, and 0xff or 0xfe mark a failed check or transfer.
                                    Result = ISPSDK.UpdateAPROM(0, (uint)bytes.Length, (uint)i, thisBytes);
                                    // Progress is the fraction sent before this chunk, from 0 up
                                    // to just under 1. For a 1000-byte file at offset 960 it is
                                    // 0.96.
                                    Global.IndicateProgressValue = (double)i / (double)bytes.Length;
                                    while (true)
                                    {
                                        // maxCount counts resends and failed chunks across all
                                        // passes. At 100 the update is abandoned, and the finally
                                        // still runs.
                                        if (maxCount >= 100)
                                        {
                                            CommonExcute.WriteLog($"固件更新内容发送100次失败,退出升级 ISPSDK.CMDResend");
                                            return;
                                        }
                                        // Resends repeat for as long as the SDK reports its resend
                                        // flag, and each one counts toward the limit of 100.
                                        if (!ISPSDK.CheckResendFlag())
                                        {
                                            break;
                                        }
                                        ISPSDK.CMDResend();
                                        CommonExcute.WriteLog($"固件更新内容重发: bytes.Length = {bytes.Length} , i = {i} ISPSDK.CMDResend");
                                        maxCount += 1;
                                    }
                                    // Both the 0xff and 0xfe results set isContinue, leave
                                    // isUpdateSeccuess true, and break out of this pass so that
                                    // the whole file is sent again.
                                    if (Result == 0xff)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            isContinue = true;
                                            isUpdateSeccuess = isContinue;
                                            isCheckResendFlag = true;
                                        });
                                        CommonExcute.WriteLog($"完整性校验ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");
                                        maxCount += 1;
                                    }
                                    else if (Result == 0xfe)
                                    {
                                        isContinue = true;
                                        isUpdateSeccuess = isContinue;
                                        isCheckResendFlag = true;
                                        CommonExcute.WriteLog($"固件传输ISPSDK.UpdateAPROM 失败,重试: bytes.Length = {bytes.Length} , i = {i}");
                                        maxCount += 1;
                                    }
                                    if (isCheckResendFlag)
                                    {
                                        break;
                                    }
                                }
                                catch
                                {
                                    // An exception from the SDK leads to a retry prompt when
                                    // dialogs are shown. Without dialogs it always retries. A
                                    // declined retry sets isUpdateSeccuess false.
                                    if (isShow)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            isContinue = DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibaishifouchongshi"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.YesNo, MessageType.Error) == System.Windows.MessageBoxResult.Yes;
                                        });
                                    }
                                    else
                                    {
                                        isContinue = true;
                                    }
                                    isUpdateSeccuess = isContinue;
                                    break;
                                }
                                // A zero result ends the pass. With no retry request set, the
                                // outer loop then ends and the transfer counts as finished.
                                if (Result != 0)
                                {
                                    i += (int)Result;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (isContinue)
                            {
                                // After a failed pass the port is reopened (10 tries, 1 s apart)
                                // and the packet number is resynced before sending again.
                                do
                                {
                                    // Short pauses around closing the port come before the reopen
                                    // attempts.
                                    Thread.Sleep(200);
                                    ISPSDK.ClosePort();
                                    Thread.Sleep(200);
                                    bool result = false;
                                    for (int i = 0; i < 10; i++)
                                    {
                                        result = ISPSDK.OpenPort(false);
                                        if (result)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    if (result)
                                    {
                                        Get_VersionS = ISPSDK.GetDeviceVersion().ToString();
                                        Get_DevierID = ISPSDK.GetDeviceID().ToString();
                                        CommonExcute.WriteLog($"升级固件=[{SelectFileName}] BootVersion={Get_VersionS} DevierID={Get_DevierID}");
                                        Thread.Sleep(200);
                                        ISPSDK.SyncPackno();
                                        Thread.Sleep(200);
                                        break;
                                    }
                                    else
                                    {
                                        // With dialogs, the user chooses whether to keep
                                        // reopening. Without them, each failed reopen counts
                                        // toward the limit of 100.
                                        if (isShow)
                                        {
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                isContinue = DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibaishifouchongshi"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.YesNo, MessageType.Error) == System.Windows.MessageBoxResult.Yes;
                                            });
                                        }
                                        else
                                        {
                                            maxCount += 1;
                                            isContinue = maxCount < 100;
                                        }
                                        isUpdateSeccuess = isContinue;
                                    }
                                } while (isContinue);
                            }
                        } while (isContinue);
                        // The port is closed whatever the outcome before the result is reported.
                        ISPSDK.ClosePort();
                        // isUpdateSeccuess starts true and only becomes false when a retry is
                        // declined or the reopen limit is reached. The return at 100 resends skips
                        // this report and the problem feedback entirely.
                        if (isUpdateSeccuess)
                        {
                            lastUpdateSucceeded = true;
                            if (isShow)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjichenggong"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                        }
                        else
                        {
                            CommonExcute.WriteLog($"升级失败 系统自动发送问题反馈");
                            // Any failed update sends a problem report automatically, whether or
                            // not dialogs are shown.
                            new SendProblemViewModel().Send(false, "System Administrator", "升级失败，系统自动发送问题反馈");
                            if (isShow)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
                            }
                        }
                    }
                    else
                    {
                        // The port never opened, so no data was sent and lastUpdateSucceeded stays
                        // false.
                        if (isShow)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("dakaishengjilianjieshibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                        }
                    }
                }
                else if (updateType == 1)
                {
                    // HID bootloader route. The whole file is read with a single Read call and
                    // then erased and written through GDSDK.
                    int length = 0;
                    string fileName = excuteSelectFileName;
                    byte[] fileBin = null;
                    using (FileStream fs = new FileStream(fileName, FileMode.Open))
                    {
                        length = Convert.ToInt32(fs.Length);
                        fileBin = new byte[fs.Length];
                        fs.Read(fileBin, 0, fileBin.Length);
                    }
                    // Fixed vendor and product IDs passed to GD32HIDIAP_OpenDevice.
                    int _vid = Convert.ToInt32(0x28E9);
                    int _pid = Convert.ToInt32(0x028b);
                    bool ret = false;
                    bool isEnd = false;
                    // Waits 5 s for the device to re-enumerate in HID bootloader mode, then tries
                    // to open it for up to 40 × 0.5 s = 20 s.
                    Thread.Sleep(5000);
                    //(BootLoader状态才需要OPEN设备)
                    for (int i = 0; i < 40; i++)
                    {
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_OpenDevice start");
                        ret = GDSDK.GD32HIDIAP_OpenDevice(_vid, _pid);
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_OpenDevice end");
                        if (ret)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }

                    // If the device never opens, isEnd stays false and the failure path below
                    // sends a problem report.
                    if (ret)
                    {
                        byte[] buf = new byte[16];
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_ReadOptionByte start");
                        // Reads 16 option bytes into buf. Only the first byte is checked.
                        bool Result = GDSDK.GD32HIDIAP_ReadOptionByte(buf);
                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_ReadOptionByte end");
                        // Flashing goes ahead only when the first option byte reads 0xA5.
                        if (Result && buf[0] == 0xA5)
                        {
                            //BootLoader 状态才需要获取擦除地址
                            int EraseFlashBase = 0x08011800;
                            int oldBaseAddress = 0;
                            CommonExcute.WriteLog("GDSDK.GD32HIDIAP_GetEraseBaseAddress start");
                            bool Result2 = GDSDK.GD32HIDIAP_GetEraseBaseAddress(ref oldBaseAddress);
                            CommonExcute.WriteLog("GDSDK.GD32HIDIAP_GetEraseBaseAddress end");
                            // Erasing starts only when the fixed base is not below the base the
                            // bootloader reports.
                            if (Result2 && (EraseFlashBase >= oldBaseAddress))
                            {
                                // Integer division: 10240 bytes gives 5 units of 2048. A remainder
                                // below 2048 is not counted.
                                int eCount = length / 2048;
                                CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Erase start");
                                // The erase gets the fixed base address, the file length and the
                                // 2048-byte unit count worked out above.
                                bool eraseResult = GDSDK.GD32HIDIAP_Erase(EraseFlashBase, length, eCount);
                                CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Erase end");
                                if (eraseResult)
                                {
                                    CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Download start");
                                    // The whole file buffer is handed over at once with its
                                    // length.
                                    bool result = GDSDK.GD32HIDIAP_Download(fileBin, length);
                                    CommonExcute.WriteLog("GDSDK.GD32HIDIAP_Download end");
                                    if (result)
                                    {
                                        isEnd = true;
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_LeaveIAP start");
                                        GDSDK.GD32HIDIAP_LeaveIAP();
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_LeaveIAP end");
                                        GDSDK.GD32HIDIAP_CloseDevice();
                                        CommonExcute.WriteLog("GDSDK.GD32HIDIAP_CloseDevice end");
                                    }
                                }
                            }
                        }
                    }
                    // isEnd is true only after the download has been accepted, so any earlier
                    // failure on this route counts as a failed update.
                    if (isEnd)
                    {
                        lastUpdateSucceeded = true;
                        if (isShow)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjichenggong"), CommonExcute.GetStringByName("tishi"));
                            });
                        }
                    }
                    else
                    {
                        CommonExcute.WriteLog($"升级失败 系统自动发送问题反馈");
                        new SendProblemViewModel().Send(false, "System Administrator", "升级失败，系统自动发送问题反馈");
                        if (isShow)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                        }
                    }
                }
                else if (updateType == 2)
                {
                    // This route flashes Global.DeviceInfo by name, not excuteDeviceInfo.
                    // UpdateDevice, the only caller that selects type 2, passes no device, so both
                    // name the same one.
                    CommonExcute.WriteLog($"Send Update784_Multi({Global.DeviceInfo?.deviceName})");
                    bool st2 = SmartPhoneBoxSDK.Update784_Multi(Global.DeviceInfo?.deviceName, excuteSelectFileName);
                    CommonExcute.WriteLog("Return Update784_Multi " + st2);
                    // Type 2 sends no problem report on failure, unlike the other two routes.
                    lastUpdateSucceeded = st2;
                    if (isShow)
                    {
                        if (st2)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjichenggong"), CommonExcute.GetStringByName("tishi"));
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception on any route is only logged. lastUpdateSucceeded keeps the last
                // value set in this run, and no dialog is shown.
                CommonExcute.WriteException(ex);
            }
            finally
            {
                // Cleared on every outcome, so the next update always needs a fresh file selection
                // or download.
                SelectFileName = string.Empty;
                Global.IsBusy = false;
                Global.IsUpdateing = false;
            }
        }

        /// <summary>
        /// 选择升级文件
        /// </summary>
        private void SelectFile()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                // The filter offers .bin and .mva files. Nothing checks the extension after the
                // choice.
                dialog.Filter = $"{CommonExcute.GetStringByName("binwenjian")}\\MVA File|*.bin;*.mva";
                dialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                if (dialog.ShowDialog() == true)
                {
                    // The chosen path is checked against the device type only when UpdateDevice
                    // runs.
                    SelectFileName = dialog.FileName;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 恢复出场设置
        /// </summary>
        private void Resfactory()
        {
            // MT7688 devices are excluded, and for them the command does nothing.
            if (Global.IsDeviceConnected && Global.DeviceInfo.deviceType != DeviceType.MT7688)
            {
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifuchuchangqueren"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaihuifuchuchangshezhi");
                            bool isSuccess = false;
                            // Same reset call as MCResfactory, but aimed at the connected device
                            // rather than a module chosen by type.
                            lock (RealTimeState.SDKLock)
                            {
                                CommonExcute.WriteLog($"Send ResetToFactoryConfig_Multi({Global.DeviceInfo.deviceName})");
                                isSuccess = SmartPhoneBoxSDK.ResetToFactoryConfig_Multi(Global.DeviceInfo.deviceName);
                                CommonExcute.WriteLog("Return ResetToFactoryConfig_Multi " + isSuccess);
                            }
                            if (isSuccess)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifuchenggong"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("huifushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                                });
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
            }
        }

        #endregion

        #region 对外属性定义

        /// <summary>
        /// Status text written by LastUpdateCheck when no update page is opened.
        /// </summary>
        public string LastUpdateContent
        {
            get
            {
                return lastUpdateContent;
            }
            set
            {
                lastUpdateContent = value;
                this.RaisePropertyChanged("LastUpdateContent");
            }
        }

        /// <summary>
        /// Status text written by NewUpdateCheck when no update page is opened.
        /// </summary>
        public string NewUpdateContent
        {
            get
            {
                return newUpdateContent;
            }
            set
            {
                newUpdateContent = value;
                this.RaisePropertyChanged("NewUpdateContent");
            }
        }

        /// <summary>
        /// Guard set by the running AutoCheckUpdate loop and cleared in its finally, so only one
        /// check loop runs at a time.
        /// </summary>
        private bool isAutoCheck = false;

        public ObservableCollection<string> DeviceTypeList
        {
            get
            {
                return this.deviceTypeList;
            }
            set
            {
                deviceTypeList = value;
                this.RaisePropertyChanged("DeviceTypeList");
            }
        }

        /// <summary>
        /// Holds the version string from GetDLLVersion, or the default of DLLVersion_t.version when
        /// that read failed.
        /// </summary>
        public string DllVersion
        {
            get
            {
                return dllVersion;
            }
            set
            {
                dllVersion = value;
                this.RaisePropertyChanged("DllVersion");
            }
        }

        /// <summary>
        /// True while a found update waits to be downloaded. Download sets it false once a file is
        /// ready, and AutoCheckUpdate polls it.
        /// </summary>
        public bool DownloadEnable
        {
            get
            {
                return downloadEnable;
            }
            set
            {
                downloadEnable = value;
                this.RaisePropertyChanged("DownloadEnable");
            }
        }

        /// <summary>
        /// Status text for the connected device's update check and download.
        /// </summary>
        public string UpdateContent
        {
            get
            {
                return updateContent;
            }
            set
            {
                updateContent = value;
                this.RaisePropertyChanged("UpdateContent");
            }
        }

        /// <summary>
        /// Entry found by CheckUpdate for the device's model, or null before any check and after a
        /// failed lookup. Download reads it to choose its route.
        /// </summary>
        private UpdateInfo updateModel = null;

        /// <summary>
        /// Path of the firmware to flash on the connected device. SelectFile or Download sets it,
        /// and mUpdateDevice empties it when a flash ends.
        /// </summary>
        public string SelectFileName
        {
            get
            {
                return selectFileName;
            }
            set
            {
                selectFileName = value;
                this.RaisePropertyChanged("SelectFileName");
            }
        }

        /// <summary>
        /// Read-only and computed from Global.DeviceInfo, so the view only sees a change when Init
        /// raises this name.
        /// </summary>
        public Visibility YXDeviceEnable
        {
            get
            {
                if (Global.DeviceInfo?.isYxDevice ?? false)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Recomputed from Global.DeviceInfo each time the view asks. Init raises it after every
        /// read.
        /// </summary>
        public string FJVersionInfo
        {
            get
            {
                if (Global.DeviceInfo?.IsFjVersion ?? false)
                {
                    return CommonExcute.GetStringByName("yijihuo");
                }
                return CommonExcute.GetStringByName("weijihuo");
            }
        }

        public string LanVersionInfo
        {
            get
            {
                if (Global.DeviceInfo?.IsLanVersion ?? false)
                {
                    return CommonExcute.GetStringByName("yijihuo");
                }
                return CommonExcute.GetStringByName("weijihuo");
            }
        }

        /// <summary>
        /// These four read this view model's DeviceInfo, not Global.DeviceInfo. The DeviceInfo
        /// setter raises their names.
        /// </summary>
        public string ModelName
        {
            get
            {
                return this.DeviceInfo.model_name;
            }
        }

        public string SwVersion
        {
            get
            {
                return this.DeviceInfo.sw_version;
            }
        }

        public string HwVersion
        {
            get
            {
                return this.DeviceInfo.hw_version;
            }
        }

        public string SerialNum
        {
            get
            {
                return this.DeviceInfo.serial_num;
            }
        }

        /// <summary>
        /// Version of the running assembly, the same value that LastUpdateCheck and NewUpdateCheck
        /// compare against.
        /// </summary>
        public string SoftwareVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// The setter also raises change notifications for the four properties that read from this
        /// object.
        /// </summary>
        public ProductInfo DeviceInfo
        {
            get
            {
                return deviceInfo;
            }
            set
            {
                deviceInfo = value;
                this.RaisePropertyChanged("DeviceInfo");
                this.RaisePropertyChanged("ModelName");
                this.RaisePropertyChanged("SwVersion");
                this.RaisePropertyChanged("HwVersion");
                this.RaisePropertyChanged("SerialNum");
            }
        }

        /// <summary>
        /// Public field rather than a property, so setting it raises no change notice. Only the
        /// connected-device flow writes it, and each module keeps its own mcnURL.
        /// </summary>
        public string download_url;


        /// <summary>
        /// Shown count of flashes started by the auto-update loop since the last start.
        /// </summary>
        public int AutoUpdateCount
        {
            get
            {
                return autoUpdateCount;
            }
            set
            {
                autoUpdateCount = value;
                this.RaisePropertyChanged("AutoUpdateCount");
            }
        }

        /// <summary>
        /// Inverse of StopAutoUpdateEnable. Both follow AutoUpdateIsRun and are raised by
        /// StartAutoUpdate and StopAutoUpdate.
        /// </summary>
        public bool StartAutoUpdateEnable
        {
            get
            {
                return !AutoUpdateIsRun;
            }
        }

        public bool StopAutoUpdateEnable
        {
            get
            {
                return AutoUpdateIsRun;
            }
        }

        /// <summary>
        /// The MCn properties repeat the connected-device ones for each module: MC1 to MC4 are
        /// channels 1 to 4 and MC41 is the AS04 module.
        /// </summary>
        public bool MC1DownloadEnable
        {
            get
            {
                return mc1DownloadEnable;
            }
            set
            {
                mc1DownloadEnable = value;
                this.RaisePropertyChanged("MC1DownloadEnable");
            }
        }

        public ProductInfo MC1ProductInfo
        {
            get
            {
                return mc1ProductInfo;
            }
            set
            {
                mc1ProductInfo = value;
                this.RaisePropertyChanged("MC1ProductInfo");
                this.RaisePropertyChanged("MC1ModelName");
                this.RaisePropertyChanged("MC1SwVersion");
                this.RaisePropertyChanged("MC1HwVersion");
                this.RaisePropertyChanged("MC1SerialNum");
            }
        }

        /// <summary>
        /// With the diyprivilege setting on, channels 1–4 show "GSM" instead of the real model
        /// name. The AS04 entry has no such override.
        /// </summary>
        public string MC1ModelName
        {
            get
            {
                if (Config.DiyConfigInfo.diyprivilege)
                {
                    return "GSM";
                }
                else
                {
                    return this.MC1ProductInfo.model_name;
                }
            }
        }

        public string MC1SwVersion
        {
            get
            {
                return this.MC1ProductInfo.sw_version;
            }
        }

        public string MC1HwVersion
        {
            get
            {
                return this.MC1ProductInfo.hw_version;
            }
        }

        public string MC1SerialNum
        {
            get
            {
                return this.MC1ProductInfo.serial_num;
            }
        }

        /// <summary>
        /// Download address stored by MCCheckUpdate, blank when no different version was offered.
        /// </summary>
        private string mc1URL;

        public string MC1UpdateContent
        {
            get
            {
                return mc1UpdateContent;
            }
            set
            {
                mc1UpdateContent = value;
                this.RaisePropertyChanged("MC1UpdateContent");
            }
        }

        /// <summary>
        /// Set by MCSelectFile or MCDownload, and cleared after MCUpdateDevice has flashed it.
        /// </summary>
        public string MC1SelectFileName
        {
            get
            {
                return mc1SelectFileName;
            }
            set
            {
                mc1SelectFileName = value;
                this.RaisePropertyChanged("MC1SelectFileName");
            }
        }

        public bool MC2DownloadEnable
        {
            get
            {
                return mc2DownloadEnable;
            }
            set
            {
                mc2DownloadEnable = value;
                this.RaisePropertyChanged("MC2DownloadEnable");
            }
        }

        public ProductInfo MC2ProductInfo
        {
            get
            {
                return mc2ProductInfo;
            }
            set
            {
                mc2ProductInfo = value;
                this.RaisePropertyChanged("MC2ProductInfo");
                this.RaisePropertyChanged("MC2ModelName");
                this.RaisePropertyChanged("MC2SwVersion");
                this.RaisePropertyChanged("MC2HwVersion");
                this.RaisePropertyChanged("MC2SerialNum");
            }
        }

        public string MC2ModelName
        {
            get
            {
                if (Config.DiyConfigInfo.diyprivilege)
                {
                    return "GSM";
                }
                else
                {
                    return this.MC2ProductInfo.model_name;
                }
            }
        }

        public string MC2SwVersion
        {
            get
            {
                return this.MC2ProductInfo.sw_version;
            }
        }

        public string MC2HwVersion
        {
            get
            {
                return this.MC2ProductInfo.hw_version;
            }
        }

        public string MC2SerialNum
        {
            get
            {
                return this.MC2ProductInfo.serial_num;
            }
        }

        private string mc2URL;

        public string MC2UpdateContent
        {
            get
            {
                return mc2UpdateContent;
            }
            set
            {
                mc2UpdateContent = value;
                this.RaisePropertyChanged("MC2UpdateContent");
            }
        }

        public string MC2SelectFileName
        {
            get
            {
                return mc2SelectFileName;
            }
            set
            {
                mc2SelectFileName = value;
                this.RaisePropertyChanged("MC2SelectFileName");
            }
        }

        public bool MC3DownloadEnable
        {
            get
            {
                return mc3DownloadEnable;
            }
            set
            {
                mc3DownloadEnable = value;
                this.RaisePropertyChanged("MC3DownloadEnable");
            }
        }

        public ProductInfo MC3ProductInfo
        {
            get
            {
                return mc3ProductInfo;
            }
            set
            {
                mc3ProductInfo = value;
                this.RaisePropertyChanged("MC3ProductInfo");
                this.RaisePropertyChanged("MC3ModelName");
                this.RaisePropertyChanged("MC3SwVersion");
                this.RaisePropertyChanged("MC3HwVersion");
                this.RaisePropertyChanged("MC3SerialNum");
            }
        }

        public string MC3ModelName
        {
            get
            {
                if (Config.DiyConfigInfo.diyprivilege)
                {
                    return "GSM";
                }
                else
                {
                    return this.MC3ProductInfo.model_name;
                }
            }
        }

        public string MC3SwVersion
        {
            get
            {
                return this.MC3ProductInfo.sw_version;
            }
        }

        public string MC3HwVersion
        {
            get
            {
                return this.MC3ProductInfo.hw_version;
            }
        }

        public string MC3SerialNum
        {
            get
            {
                return this.MC3ProductInfo.serial_num;
            }
        }

        private string mc3URL;

        public string MC3UpdateContent
        {
            get
            {
                return mc3UpdateContent;
            }
            set
            {
                mc3UpdateContent = value;
                this.RaisePropertyChanged("MC3UpdateContent");
            }
        }

        public string MC3SelectFileName
        {
            get
            {
                return mc3SelectFileName;
            }
            set
            {
                mc3SelectFileName = value;
                this.RaisePropertyChanged("MC3SelectFileName");
            }
        }

        public bool MC4DownloadEnable
        {
            get
            {
                return mc4DownloadEnable;
            }
            set
            {
                mc4DownloadEnable = value;
                this.RaisePropertyChanged("MC4DownloadEnable");
            }
        }

        public ProductInfo MC4ProductInfo
        {
            get
            {
                return mc4ProductInfo;
            }
            set
            {
                mc4ProductInfo = value;
                this.RaisePropertyChanged("MC4ProductInfo");
                this.RaisePropertyChanged("MC4ModelName");
                this.RaisePropertyChanged("MC4SwVersion");
                this.RaisePropertyChanged("MC4HwVersion");
                this.RaisePropertyChanged("MC4SerialNum");
            }
        }

        public string MC4ModelName
        {
            get
            {
                if (Config.DiyConfigInfo.diyprivilege)
                {
                    return "GSM";
                }
                else
                {
                    return this.MC4ProductInfo.model_name;
                }
            }
        }

        public string MC4SwVersion
        {
            get
            {
                return this.MC4ProductInfo.sw_version;
            }
        }

        public string MC4HwVersion
        {
            get
            {
                return this.MC4ProductInfo.hw_version;
            }
        }

        public string MC4SerialNum
        {
            get
            {
                return this.MC4ProductInfo.serial_num;
            }
        }

        private string mc4URL;

        public string MC4UpdateContent
        {
            get
            {
                return mc4UpdateContent;
            }
            set
            {
                mc4UpdateContent = value;
                this.RaisePropertyChanged("MC4UpdateContent");
            }
        }

        public string MC4SelectFileName
        {
            get
            {
                return mc4SelectFileName;
            }
            set
            {
                mc4SelectFileName = value;
                this.RaisePropertyChanged("MC4SelectFileName");
            }
        }

        public bool MC41DownloadEnable
        {
            get
            {
                return mc41DownloadEnable;
            }
            set
            {
                mc41DownloadEnable = value;
                this.RaisePropertyChanged("MC41DownloadEnable");
            }
        }

        public ProductInfo MC41ProductInfo
        {
            get
            {
                return mc41ProductInfo;
            }
            set
            {
                mc41ProductInfo = value;
                this.RaisePropertyChanged("MC41ProductInfo");
                this.RaisePropertyChanged("MC41ModelName");
                this.RaisePropertyChanged("MC41SwVersion");
                this.RaisePropertyChanged("MC41HwVersion");
                this.RaisePropertyChanged("MC41SerialNum");
            }
        }

        public string MC41ModelName
        {
            get
            {
                return this.MC41ProductInfo.model_name;
            }
        }

        public string MC41SwVersion
        {
            get
            {
                return this.MC41ProductInfo.sw_version;
            }
        }

        public string MC41HwVersion
        {
            get
            {
                return this.MC41ProductInfo.hw_version;
            }
        }

        public string MC41SerialNum
        {
            get
            {
                return this.MC41ProductInfo.serial_num;
            }
        }

        private string mc41URL;

        public string MC41UpdateContent
        {
            get
            {
                return mc41UpdateContent;
            }
            set
            {
                mc41UpdateContent = value;
                this.RaisePropertyChanged("MC41UpdateContent");
            }
        }

        public string MC41SelectFileName
        {
            get
            {
                return mc41SelectFileName;
            }
            set
            {
                mc41SelectFileName = value;
                this.RaisePropertyChanged("MC41SelectFileName");
            }
        }

        /// <summary>
        /// Expected MD5 of the connected device's download, passed to CommonExcute.Download. The
        /// MCn fields below hold one for each module.
        /// </summary>
        string FileMD5Hash = string.Empty;

        string MC1FileMD5Hash = string.Empty;

        string MC2FileMD5Hash = string.Empty;

        string MC3FileMD5Hash = string.Empty;

        string MC4FileMD5Hash = string.Empty;

        string MC41FileMD5Hash = string.Empty;

        /// <summary>
        /// Visible only for an MT7688. OnNavigatedTo raises it before reading that device through
        /// Ws_GetDeviceInfo.
        /// </summary>
        public Visibility FileManageEnable
        {
            get
            {
                if (Global.DeviceInfo?.deviceType == DeviceType.MT7688)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only digits or blank are stored. The change is raised even for a rejected value so the
        /// bound box shows the stored value again.
        /// </summary>
        public string OldPin
        {
            get
            {
                return oldPin;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || CommonExcute.StringIsNumber(value))
                {
                    oldPin = value;
                    // Old PIN and PUK are mutually exclusive: entering one clears the other.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        Puk = string.Empty;
                    }
                }
                this.RaisePropertyChanged("OldPin");
            }
        }

        /// <summary>
        /// Same digits-or-blank rule as OldPin, but entering a new PIN clears no other box.
        /// </summary>
        public string NewPin
        {
            get
            {
                return newPin;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || CommonExcute.StringIsNumber(value))
                {
                    newPin = value;
                }
                this.RaisePropertyChanged("NewPin");
            }
        }

        /// <summary>
        /// When random is on, the typed new PIN is ignored and the box is disabled through
        /// NewPinEnable.
        /// </summary>
        public bool IsRandomPin
        {
            get
            {
                return isRandomPin;
            }
            set
            {
                isRandomPin = value;
                this.RaisePropertyChanged("IsRandomPin");
                this.RaisePropertyChanged("NewPinEnable");
            }
        }

        public bool NewPinEnable
        {
            get
            {
                return !this.IsRandomPin;
            }
        }

        /// <summary>
        /// Mirror of OldPin, where a non-blank PUK clears OldPin. Setting OldPin to empty passes
        /// the blank check and does not clear Puk in turn, so the two setters do not loop.
        /// </summary>
        public string Puk
        {
            get
            {
                return puk;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || CommonExcute.StringIsNumber(value))
                {
                    puk = value;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        OldPin = string.Empty;
                    }
                }
                this.RaisePropertyChanged("Puk");
            }
        }

        /// <summary>
        /// Result text of FJVersionTest, written from its background task.
        /// </summary>
        public string FJVersionTestContent
        {
            get
            {
                return fJVersionTestContent;
            }
            set
            {
                fJVersionTestContent = value;
                this.RaisePropertyChanged("FJVersionTestContent");
            }
        }
        #endregion

        #region 事件定义

        /// <summary>
        /// Always allows leaving the page. No running task is stopped on the way out.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        /// <summary>
        /// MT7688 devices are read through Ws_GetDeviceInfo instead of the SDK, and they get the
        /// file manager instead of the module view.
        /// </summary>
        public void OnNavigatedTo()
        {
            // Nothing is read when no device is connected, so the page keeps its previous values.
            if (Global.IsDeviceConnected)
            {
                if (Global.DeviceInfo.deviceType != DeviceType.MT7688)
                {
                    Init();
                }
                else
                {
                    this.RaisePropertyChanged("FileManageEnable");
                    this.DeviceInfo = WsCommonExcute.Ws_GetDeviceInfo();
                }
            }
        }

        #endregion

        #region 参数定义

        private string lastUpdateContent;

        private string newUpdateContent;

        private ObservableCollection<string> deviceTypeList;

        private string dllVersion;

        private bool downloadEnable = false;

        private string updateContent;

        private string selectFileName;

        private ProductInfo deviceInfo;

        private int autoUpdateCount = 0;

        /// <summary>
        /// Controls the StartAutoUpdate loop, hides the read failure dialog in Init, and stops
        /// WriteDeviceUpdateLog from writing records.
        /// </summary>
        private bool AutoUpdateIsRun = false;

        /// <summary>
        /// True from a Download call until its task ends. The auto-update loop checks it so that it
        /// does not start a second download.
        /// </summary>
        private bool isDownloading = false;

        /// <summary>
        /// Outcome of the latest mUpdateDevice run, read by AutoUpdateAllDevice after each module.
        /// </summary>
        private bool lastUpdateSucceeded = false;

        private bool mc1DownloadEnable = false;

        /// <summary>
        /// Modules start with an empty ProductInfo, so their properties read blank until
        /// InitMC41Info fills them.
        /// </summary>
        private ProductInfo mc1ProductInfo = new ProductInfo();

        private string mc1UpdateContent;

        private string mc1SelectFileName;

        private bool mc2DownloadEnable = false;

        private ProductInfo mc2ProductInfo = new ProductInfo();

        private string mc2UpdateContent;

        private string mc2SelectFileName;

        private bool mc3DownloadEnable = false;

        private ProductInfo mc3ProductInfo = new ProductInfo();

        private string mc3UpdateContent;

        private string mc3SelectFileName;

        private bool mc4DownloadEnable = false;

        private ProductInfo mc4ProductInfo = new ProductInfo();

        private string mc4UpdateContent;

        private string mc4SelectFileName;

        private bool mc41DownloadEnable = false;

        private ProductInfo mc41ProductInfo = new ProductInfo();

        private string mc41UpdateContent;

        private string mc41SelectFileName;

        private string oldPin;

        private string newPin;

        private bool isRandomPin = false;

        private string puk;

        private string fJVersionTestContent;

        #endregion


    }
}
