/*
 * Holds the save, restore, switch, import and file-pick handlers of the auto-repair view model.
 * SaveBasic, ExcuteSwitch and ReadSwitch do nothing unless Global.IsDeviceConnected is true; they
 * and TxtToExcel do their work on a thread-pool task that sets Global.IsBusy and a busy message
 * first and clears IsBusy in a finally block. Each SmartPhoneBoxSDK call names the device by
 * Global.DeviceInfo.deviceName and is logged through CommonExcute.WriteLog before and after.
 * Dialogs opened from a task go through Application.Current.Dispatcher.Invoke.
 * RestoreDefaultVolume only sets ChannelValue and LocalValue, which reach the device on the next
 * SaveBasic.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SmartPhoneBoxApp.ViewModel
{
    public partial class AutoRepairViewModel : ViewModelBase, INavigate
    {
        #region 保存基本配置

        /// <summary>
        /// Copies the volume, VoLTE and call-report fields of the view model into BasicModel,
        /// writes it to the device with retries, stores AutoChangeCMDA in the local config and then
        /// shows a success or failure dialog.
        /// </summary>
        private void SaveBasic()
        {
            try
            {
                // With no connected device the method returns without a message or a log entry.
                if (Global.IsDeviceConnected)
                {
                    // StartNew returns at once, so the caller continues while the write is still
                    // running.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Global.IsBusy = true;
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaibaocun");

                            // Both arrays hold the value in the first element and 0 in the second;
                            // a negative ChannelValue or LocalValue would wrap when cast to uint.
                            BasicModel.mobile_module_gain = new uint[] { (uint)ChannelValue, 0 };
                            BasicModel.mobile_module_volume = new uint[] { (uint)LocalValue, 0 };

                            // For the device types listed here the two values are sent multiplied
                            // by 1000, so a ChannelValue of 36 is sent as 36000; all other types
                            // keep the unscaled values set just above.
                            if (Global.DeviceInfo.deviceType == DeviceType.EV782F || Global.DeviceInfo.deviceType == DeviceType.EV701 || Global.DeviceInfo.deviceType == DeviceType.EV701A || Global.DeviceInfo.deviceType == DeviceType.EV702 || Global.DeviceInfo.deviceType == DeviceType.EV780 || Global.DeviceInfo.deviceType == DeviceType.EV785 || Global.DeviceInfo.deviceType == DeviceType.EV785B || Global.DeviceInfo.deviceType == DeviceType.EV785C || Global.DeviceInfo.deviceType == DeviceType.EV780B || Global.DeviceInfo.deviceType == DeviceType.EV780MC || Global.DeviceInfo.deviceType == DeviceType.EV784 || Global.DeviceInfo.deviceType == DeviceType.EV785M || Global.DeviceInfo.deviceType == DeviceType.EV782 || Global.DeviceInfo.deviceType == DeviceType.EV782E || Global.DeviceInfo.deviceType == DeviceType.EV782C || Global.DeviceInfo.deviceType == DeviceType.EV785A || Global.DeviceInfo.deviceType == DeviceType.EV785A || Global.DeviceInfo.deviceType == DeviceType.EV785E)
                            {
                                BasicModel.mobile_module_gain = new uint[] { (uint)(ChannelValue * 1000), 0 };
                                BasicModel.mobile_module_volume = new uint[] { (uint)(LocalValue * 1000), 0 };
                            }

                            // The flag is inverted: VolteEnable true sends 0 and VolteEnable false
                            // sends 1.
                            BasicModel.talking_ivr_delay_time_cfg = (byte)(!VolteEnable ? 1 : 0);
                            BasicModel.call_monitor_enable = (byte)(CallReportEnable ? 1 : 0);

                            // Up to three attempts are made, and the loop stops at the first one
                            // that returns true.
                            bool isSave = false;
                            for (int i = 0; i < 3; i++)
                            {
                                // Holding RealTimeState.SDKLock keeps this write from overlapping
                                // other SDK calls made under the same lock.
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(String.Format("Send SetBasicSettings_Multi({0},{1})", Global.DeviceInfo.deviceName,
                                        CommonExcute.ObjectToString(BasicModel)));
                                    isSave = SmartPhoneBoxSDK.SetBasicSettings_Multi(Global.DeviceInfo.deviceName, BasicModel);
                                    CommonExcute.WriteLog("Return SetBasicSettings_Multi " + isSave);
                                }
                                if (isSave)
                                {
                                    break;
                                }
                                // The one-second pause follows every failed attempt, the third
                                // included, so three failures add about three seconds before the
                                // dialog appears.
                                System.Threading.Thread.Sleep(1000);
                            }

                            // The local config is updated and saved whatever the device write
                            // returned.
                            Global.ConfigInfo.AutoChangeCMDA = AutoChangeCMDA;
                            Config.UpdateConfigSet(Global.ConfigInfo);

                            // Invoke waits for the delegate on the UI thread, so the finally block
                            // that clears IsBusy runs only after the ShowMessage call has
                            // returned.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (isSave)
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
                                }
                                else
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the task are only logged; no dialog is shown on this
                            // path.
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
                // This catch covers only the code that starts the task, since exceptions inside
                // the task are handled by the catch within it.
                CommonExcute.WriteException(ex);
            }
        }

        #endregion 保存基本配置

        #region 恢复默认

        /// <summary>
        /// Sets ChannelValue and LocalValue to fixed defaults for the connected device type;
        /// nothing is sent to the device here.
        /// </summary>
        private void RestoreDefaultVolume()
        {
            try
            {
                // There is no default branch, so a device type without a case, such as EV701A or
                // EV785E, leaves both values as they were.
                switch (Global.DeviceInfo.deviceType)
                {
                    case DeviceType.EV710:
                        {
                            ChannelValue = 60;
                            LocalValue = 0;
                            break;
                        }
                    case DeviceType.EV710MC:
                        {
                            ChannelValue = 60;
                            LocalValue = 9;
                            break;
                        }
                    case DeviceType.EV720:
                        {
                            ChannelValue = 6;
                            LocalValue = 6;
                            break;
                        }
                    // These types share 36 for both values; for the subset that SaveBasic scales,
                    // that is sent as 36000.
                    case DeviceType.EV780:
                    case DeviceType.EV780MC:
                    case DeviceType.EV785:
                    case DeviceType.EV785B:
                    case DeviceType.EV785C:
                    case DeviceType.EV780B:
                    case DeviceType.EV784:
                    case DeviceType.EV785M:
                    case DeviceType.EV702:
                    case DeviceType.EV701:
                    case DeviceType.EV782:
                    case DeviceType.EV782E:
                    case DeviceType.EV782C:
                    case DeviceType.EV785A:
                    case DeviceType.EV782F:
                        {
                            ChannelValue = 36;
                            LocalValue = 36;
                            break;
                        }
                    case DeviceType.EV580:
                    case DeviceType.EV850U:
                        {
                            ChannelValue = 6;
                            LocalValue = 6;
                            break;
                        }
                    case DeviceType.EV880U:
                        {
                            ChannelValue = 6;
                            LocalValue = 6;
                            break;
                        }
                    case DeviceType.MT7688:
                        {
                            ChannelValue = 60;
                            LocalValue = 60;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion 恢复默认

        #region 切换开关

        /// <summary>
        /// Toggles one of six device switches chosen by type, from "1" to "6". Each SwitchNContent
        /// label holds either the "dakai" or the "guanbi" string, and that label decides the
        /// direction: a "dakai" label sends 1 and then becomes "guanbi", any other label sends 0
        /// and then becomes "dakai".
        /// </summary>
        private void ExcuteSwitch(string type)
        {
            // Without a connected device the call is ignored.
            if (Global.IsDeviceConnected)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiqiehuan");
                        // The SDK result is only written to the log; it does not change what
                        // happens to the label.
                        bool result = false;
                        // A type outside "1" to "6" matches no case, so nothing is sent and only
                        // the busy state is set and cleared.
                        switch (type)
                        {
                            case "1":
                                {
                                    // The label is compared with the localized string, so it must
                                    // have been set from CommonExcute.GetStringByName, as
                                    // ReadSwitch and this method do, for the comparison to match.
                                    if (Switch1Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_USBAudio_To_USBRecord_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_USBRecord_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetAudioEnable_USBAudio_To_USBRecord_Multi " + result);
                                        // The label flips even when the SDK call returned false,
                                        // so after a failure it may no longer match the device;
                                        // calling ReadSwitch brings it back in line.
                                        Switch1Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_USBAudio_To_USBRecord_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_USBRecord_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetAudioEnable_USBAudio_To_USBRecord_Multi " + result);
                                        Switch1Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
                                }
                            case "2":
                                {
                                    if (Switch2Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_USBAudio_To_Headset_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_Headset_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetAudioEnable_USBAudio_To_Headset_Multi " + result);
                                        Switch2Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_USBAudio_To_Headset_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_USBAudio_To_Headset_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetAudioEnable_USBAudio_To_Headset_Multi " + result);
                                        Switch2Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
                                }
                            case "3":
                                {
                                    if (Switch3Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Channel_To_Headset_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Channel_To_Headset_Multi " + result);
                                        Switch3Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Channel_To_Headset_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Channel_To_Headset_Multi " + result);
                                        Switch3Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
                                }
                            case "4":
                                {
                                    if (Switch4Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + result);
                                        Switch4Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + result);
                                        Switch4Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
                                }
                            case "5":
                                {
                                    if (Switch5Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Headset_To_USBRecord_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Headset_To_USBRecord_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_To_USBRecord_Multi " + result);
                                        Switch5Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetAudioEnable_Headset_To_USBRecord_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetAudioEnable_Headset_To_USBRecord_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetAudioEnable_Headset_To_USBRecord_Multi " + result);
                                        Switch5Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
                                }
                            // Unlike cases "1" to "5", this switch goes through
                            // SetMobileModule_Upgrade_enable_Multi rather than an audio routing
                            // call, with the same 1 and 0 values and the same label handling.
                            case "6":
                                {
                                    if (Switch6Content == CommonExcute.GetStringByName("dakai"))
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetMobileModule_Upgrade_enable_Multi({0},{1})", Global.DeviceInfo.deviceName, 1));
                                        result = SmartPhoneBoxSDK.SetMobileModule_Upgrade_enable_Multi(Global.DeviceInfo.deviceName, 1);
                                        CommonExcute.WriteLog("Return SetMobileModule_Upgrade_enable_Multi " + result);
                                        Switch6Content = CommonExcute.GetStringByName("guanbi");
                                    }
                                    else
                                    {
                                        CommonExcute.WriteLog(String.Format("Send SetMobileModule_Upgrade_enable_Multi({0},{1})", Global.DeviceInfo.deviceName, 0));
                                        result = SmartPhoneBoxSDK.SetMobileModule_Upgrade_enable_Multi(Global.DeviceInfo.deviceName, 0);
                                        CommonExcute.WriteLog("Return SetMobileModule_Upgrade_enable_Multi " + result);
                                        Switch6Content = CommonExcute.GetStringByName("dakai");
                                    }
                                    break;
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
        }

        #endregion 切换开关

        #region 读取开关状态

        /// <summary>
        /// Reads all six switch states from the device in one SDK call and sets each SwitchNContent
        /// label so that ExcuteSwitch's next toggle sends the opposite value.
        /// </summary>
        private void ReadSwitch()
        {
            if (Global.IsDeviceConnected)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaiduqu");

                        // The pointer starts as zero and is filled by GetSwitchStatus_Multi
                        // through the ref parameter with memory owned by the SDK.
                        IntPtr intprt = new IntPtr();

                        CommonExcute.WriteLog(String.Format("Send GetSwitchStatus_Multi({0},intptr)", Global.DeviceInfo.deviceName));

                        // Unlike SaveBasic, this call is not made under RealTimeState.SDKLock and
                        // is not retried.
                        bool result = SmartPhoneBoxSDK.GetSwitchStatus_Multi(Global.DeviceInfo.deviceName, ref intprt);

                        CommonExcute.WriteLog("Return GetSwitchStatus_Multi " + result);

                        // When the call fails, the labels keep their previous text.
                        if (result)
                        {
                            // PtrToStructure copies the native data into a managed SwitchStatus,
                            // which must happen before the memory is released on the next line.
                            SwitchStatus SwitchInfo = (SwitchStatus)System.Runtime.InteropServices.Marshal.PtrToStructure(intprt, typeof(SwitchStatus));

                            // The memory is handed back to the SDK's own Free after the copy; the
                            // fields read below come from the managed copy only.
                            SmartPhoneBoxSDK.Free(intprt);
                            // A field of 0 gives the "dakai" label and any other value gives
                            // "guanbi"; the same rule applies to all six fields below.
                            if (SwitchInfo.USBAudio_To_USBRecord == 0)
                            {
                                Switch1Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch1Content = CommonExcute.GetStringByName("guanbi");
                            }
                            if (SwitchInfo.USBAudio_To_Headset == 0)
                            {
                                Switch2Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch2Content = CommonExcute.GetStringByName("guanbi");
                            }
                            if (SwitchInfo.Channel_To_Headset == 0)
                            {
                                Switch3Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch3Content = CommonExcute.GetStringByName("guanbi");
                            }
                            if (SwitchInfo.Headset_to_Channel == 0)
                            {
                                Switch4Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch4Content = CommonExcute.GetStringByName("guanbi");
                            }
                            if (SwitchInfo.Headset_To_USBRecord == 0)
                            {
                                Switch5Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch5Content = CommonExcute.GetStringByName("guanbi");
                            }
                            if (SwitchInfo.MobileModule_Upgrade_enable == 0)
                            {
                                Switch6Content = CommonExcute.GetStringByName("dakai");
                            }
                            else
                            {
                                Switch6Content = CommonExcute.GetStringByName("guanbi");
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
        }

        #endregion 读取开关状态

        #region 导出数据

        /// <summary>
        /// Lets the user pick a text file of contact blocks, turns each block into a row of a
        /// DataTable and saves that table to an .xls file chosen in a second dialog. This runs
        /// without checking for a connected device.
        /// </summary>
        private void TxtToExcel()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichulishuju");

                    // The dialog and its result are declared outside the Invoke delegate so the
                    // worker thread can read the file name after the UI thread has shown the
                    // dialog.
                    Microsoft.Win32.OpenFileDialog openFileDialog = null;
                    bool? isDialog = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Filter = CommonExcute.GetStringByName("wenbenwenjian") + "|*.txt";
                        openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                        isDialog = openFileDialog.ShowDialog();
                    });
                    // A cancelled or closed dialog leaves isDialog false or null, so nothing is
                    // read and the finally block just clears IsBusy.
                    if (isDialog == true)
                    {
                        using (StreamReader sr = new StreamReader(openFileDialog.FileName))
                        {
                            // Removing every carriage return first lets files with either CRLF or
                            // LF line endings split into the same lines.
                            string[] LineArray = sr.ReadToEnd().Replace("\r", "").Split('\n');

                            List<string> AllArray = new List<string>();

                            List<string> oneArray = new List<string>();

                            // The first columns are added in the order name, phone, company, which
                            // sets their order in the exported sheet, not the order of lines in a
                            // block.
                            System.Data.DataTable dt = new System.Data.DataTable();
                            dt.Columns.Add(CommonExcute.GetStringByName("xinming"), typeof(string));
                            dt.Columns.Add(CommonExcute.GetStringByName("dianhua"), typeof(string));
                            dt.Columns.Add(CommonExcute.GetStringByName("gongsi"), typeof(string));

                            // MaxLine counts how many extra phone columns exist so far, so each is
                            // added only once.
                            int MaxLine = 0; //电话最大数量

                            foreach (var line in LineArray)
                            {
                                // A line that is empty or only whitespace ends the current block;
                                // several such lines in a row give no empty blocks, because a
                                // block is stored only when it has lines.
                                if (!String.IsNullOrWhiteSpace(line))
                                {
                                    //不为空添加
                                    oneArray.Add(line);
                                }
                                else
                                {
                                    //为空换行
                                    if (oneArray.Count > 0)
                                    {
                                        // The block's lines are joined with "\n" and split again
                                        // below, which is safe because the carriage returns were
                                        // removed and each line came from a split on "\n".
                                        AllArray.Add(String.Join("\n", oneArray));
                                        oneArray = new List<string>();
                                    }
                                }
                            }
                            // The last block is stored here because a file that does not end in a
                            // blank line never reaches the else branch for it.
                            if (oneArray.Count > 0)
                            {
                                AllArray.Add(String.Join("\n", oneArray));
                            }
                            foreach (var line in AllArray)
                            {
                                var strArray = line.Split('\n').ToList();
                                // Blocks with fewer than three lines are skipped without a row or
                                // a message.
                                if (strArray.Count >= 3)
                                {
                                    var row = dt.NewRow();
                                    // Inside a block, the first line is the company, the second
                                    // the name and the third the main phone, and any lines after
                                    // the fourth are ignored.
                                    row[CommonExcute.GetStringByName("gongsi")] = strArray[0];
                                    row[CommonExcute.GetStringByName("xinming")] = strArray[1];
                                    // Hyphens and spaces are removed from the phone, so "138-0000
                                    // 1111" becomes "13800001111"; other characters are kept.
                                    row[CommonExcute.GetStringByName("dianhua")] = strArray[2].Replace("-", "").Replace(" ", "");
                                    if (strArray.Count > 3)
                                    {
                                        // The fourth line holds extra phones separated by ';'. For
                                        // "111;2-22" the row gets the phone key plus "1" set to
                                        // "111" and the phone key plus "2" set to "222".
                                        var strArrayPhone = strArray[3].Split(';').ToList();
                                        if (strArrayPhone.Count > MaxLine)
                                        {
                                            // Columns are added only for the indexes past MaxLine;
                                            // for example, blocks with two and then four extra
                                            // phones first add columns 1 and 2, then only 3 and 4.
                                            for (int i = MaxLine; i < strArrayPhone.Count; i++)
                                            {
                                                // The numbered names start at 1, so they never clash
                                                // with the plain phone column added earlier.
                                                dt.Columns.Add(CommonExcute.GetStringByName("dianhua") + (i + 1).ToString(), typeof(string));
                                            }
                                            MaxLine = strArrayPhone.Count;
                                        }
                                        for (int i = 0; i < strArrayPhone.Count; i++)
                                        {
                                            row[CommonExcute.GetStringByName("dianhua") + (i + 1).ToString()] = strArrayPhone[i].Replace("-", "").Replace(" ", "");
                                        }
                                    }
                                    // Rows added before a later block widened the table have no
                                    // value in the newer phone columns.
                                    dt.Rows.Add(row);
                                }
                            }

                            // As with the open dialog, the save dialog is created and shown on the
                            // UI thread while its result is read here.
                            Microsoft.Win32.SaveFileDialog fileDialog = null;
                            bool? isShowDialog = false;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                fileDialog = new Microsoft.Win32.SaveFileDialog();
                                fileDialog.Filter = CommonExcute.GetStringByName("excelwenjian") + "|*.xls";
                                fileDialog.DefaultExt = "xls";
                                isShowDialog = fileDialog.ShowDialog();
                            });
                            // Cancelling the save dialog ends the method without a message, and
                            // the table is discarded.
                            if (isShowDialog == true)
                            {
                                // IsBusy is already true at this point; only the busy message
                                // changes for the export step.
                                Global.IsBusy = true;
                                Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaidaochu");
                                // The export runs on the worker thread after the save dialog has
                                // closed.
                                CommonExcute.DataTableToExcel(dt, fileDialog.FileName);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("wancheng"), CommonExcute.GetStringByName("tishi"));
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from reading the file, building the table or the export are logged
                    // only, and no dialog tells the user.
                    CommonExcute.WriteException(ex);
                }
                finally
                {
                    Global.IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Shows a .bin file picker on the calling thread and stores the chosen path in
        /// SelectFileName.
        /// </summary>
        private void SelectFile()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = CommonExcute.GetStringByName("binwenjian") + "|*.bin";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                // Cancelling leaves SelectFileName unchanged, so a path picked earlier is kept.
                if (openFileDialog.ShowDialog() == true)
                {
                    this.SelectFileName = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        #endregion 导出数据
    }
}
