/*
 * Implements the audio, recording, microphone test, IMEI lookup, SMS repair and firmware repair
 * actions of the auto-repair view model. Long actions run on thread-pool tasks that set
 * Global.IsBusy and a busy message at the start, clear IsBusy in finally, and send dialogs back
 * through the application dispatcher. StartRecord and StartRecordMono share the recordWaveIn and
 * recordWaveFile fields with StopRecord, which releases them and copies the fixed recording file
 * to a place the user picks. The mic test uses its own recorder field, wavInsoundCheckRecord, to
 * drive VoiceValue. CheckSoundCard fills the device lists and selections whose indexes recording,
 * playback and the mic test read.
 */
using SmartPhoneBoxApp.Common;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using NAudio.Wave;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using WpfUIKit.Controls;
using System.Management;
using System.Data.Common;

namespace SmartPhoneBoxApp.ViewModel
{
    public partial class AutoRepairViewModel : GalaSoft.MvvmLight.ViewModelBase, INavigate
    {
        /// <summary>
        /// IMEI搜索
        /// </summary>
        private void IMEISearch()
        {
            // A blank or whitespace IMEI does nothing: no task, no busy state and no dialog.
            if (!string.IsNullOrWhiteSpace(IMEI))
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiancha");

                        // The lock is held for the whole retry loop, including the one-second
                        // waits, so other users of AppEntityLock can be blocked for several
                        // seconds when queries keep failing.
                        lock (RealTimeState.AppEntityLock)
                        {
                            // Looks for a row with this IMEI whose devicename differs from the
                            // connected device. Backslashes and single quotes are doubled before
                            // each value goes into its quoted literal, and a null deviceName is
                            // treated as an empty string.
                            string sql = string.Format("select * from deviceimeiinfo where devicename <> '{0}' and imei = '{1}'",
                                (Global.DeviceInfo.deviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''"),
                                IMEI.Replace("\\", "\\\\").Replace("'", "''"));
                            // Up to three attempts. A query that throws waits one second and tries
                            // again, while any completed query, found or not, shows its dialog and
                            // leaves through break. If all three attempts throw, no dialog is
                            // shown.
                            for (int i = 0; i < 3; i++)
                            {
                                try
                                {
                                    // Only the first matching row is used, so when several other
                                    // devices share the IMEI the message names just one of them.
                                    var result = App.entityCommon.GetListBySQL<Common.MySqlModel.DeviceImeiInfo>(sql, "").FirstOrDefault();
                                    if (result != null)
                                    {
                                        // Dialogs must be created on the UI thread, so the
                                        // background task sends them through the dispatcher.
                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi65") + " " + result.DeviceName, CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Info);
                                        }));
                                    }
                                    else
                                    {
                                        // No other device holds this IMEI, so a success message is
                                        // shown with the IMEI appended.
                                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi66") + IMEI, CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Success);
                                        }));
                                    }
                                    break;
                                }
                                catch
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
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

        /// <summary>
        /// Does nothing without a selected speaker. The chosen mp3 or wav file is passed with the
        /// speaker's device index to CommonExcute.PlayAudio. Cancelling the dialog plays nothing.
        /// </summary>
        private void PlayAudio()
        {
            try
            {
                if (SelectedSpeaker != null)
                {
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    // A filter has the form "label|patterns", so here one entry covers both
                    // extensions.
                    fileDialog.Filter = CommonExcute.GetStringByName("yinpinwenjian") + "|*.mp3;*.wav";
                    fileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                    if (fileDialog.ShowDialog() == true)
                    {
                        CommonExcute.PlayAudio(fileDialog.FileName, SelectedSpeaker.index);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Errors from stopping playback are logged rather than shown.
        /// </summary>
        private void StopAudio()
        {
            try
            {
                CommonExcute.StopAudio();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Records from the selected sound card into a fixed file name under the configured record
        /// path. Each new recording therefore overwrites the previous one until StopRecord copies
        /// it somewhere else. Nothing happens without a selected card.
        /// </summary>
        private void StartRecordMono()
        {
            try
            {
                if (SelectedSoundCard != null)
                {

                    // Any recorder that is already running is stopped and released before a new
                    // one is created. The previous recordWaveFile is disposed here before it
                    // is replaced.
                    recordWaveIn?.StopRecording();
                    recordWaveIn?.Dispose();
                    recordWaveFile?.Dispose();

                    recordWaveIn = new WaveInEvent();
                    // 8 kHz, one channel, 16-bit PCM (NAudio's two-argument WaveFormat), so one
                    // second of audio is 8000 × 2 = 16000 bytes.
                    recordWaveIn.WaveFormat = new WaveFormat(8000, 1);
                    // The index is the position from the WaveIn enumeration made by
                    // CheckSoundCard. It points to the same device only while the device set is
                    // unchanged.
                    recordWaveIn.DeviceNumber = SelectedSoundCard.index;

                    // The path is the record path and the file name joined with a backslash. If
                    // the writer cannot be created, the exception is logged, nothing records and
                    // IsRecordRun keeps its old value.
                    recordWaveFile = new WaveFileWriter(string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, "SmartPhoneBoxAppRecord.wav"), recordWaveIn.WaveFormat);

                    // WaveInEvent raises DataAvailable on its own thread. Each buffer is appended
                    // as it arrives, and a failed write is swallowed, so that buffer is lost but
                    // capture goes on.
                    recordWaveIn.DataAvailable += (s, a) =>
                    {
                        try
                        {
                            // 写入文件
                            recordWaveFile.Write(a.Buffer, 0, a.BytesRecorded);
                        }
                        catch
                        { }
                    };

                    recordWaveIn.StartRecording();
                    // Set only after StartRecording returns without throwing.
                    IsRecordRun = true;
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Same as StartRecordMono but with two channels. Each frame is two 16-bit samples, so one
        /// second at 8 kHz is 8000 × 4 = 32000 bytes.
        /// </summary>
        private void StartRecord()
        {
            try
            {
                if (SelectedSoundCard != null)
                {

                    recordWaveIn?.StopRecording();
                    recordWaveIn?.Dispose();
                    recordWaveFile?.Dispose();

                    recordWaveIn = new WaveInEvent();
                    recordWaveIn.WaveFormat = new WaveFormat(8000, 2);
                    recordWaveIn.DeviceNumber = SelectedSoundCard.index;

                    recordWaveFile = new WaveFileWriter(string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, "SmartPhoneBoxAppRecord.wav"), recordWaveIn.WaveFormat);

                    recordWaveIn.DataAvailable += (s, a) =>
                    {
                        try
                        {
                            // 写入文件
                            recordWaveFile.Write(a.Buffer, 0, a.BytesRecorded);
                        }
                        catch
                        { }
                    };

                    recordWaveIn.StartRecording();
                    IsRecordRun = true;
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Order matters. Capture stops first so no more buffers arrive, then disposing the writer
        /// completes the wav header with the data length, and only then is the file copied.
        /// </summary>
        private void StopRecord()
        {
            try
            {
                recordWaveIn?.StopRecording();
                recordWaveIn?.Dispose();
                recordWaveIn = null;

                // recordWaveFile is disposed but keeps its instance until the next start disposes
                // and replaces it.
                recordWaveFile?.Dispose();

                IsRecordRun = false;

                var fileDialog = new SaveFileDialog();
                fileDialog.Filter = "Wav file|*.wav";
                fileDialog.Title = CommonExcute.GetStringByName("baocun");
                // Cancelling leaves the recording only in the fixed file. The copy overwrites an
                // existing target, and if no recording file exists, File.Copy throws and the error
                // is logged.
                if (fileDialog.ShowDialog() == true)
                {
                    File.Copy(string.Format(@"{0}\{1}", Global.ConfigInfo.RecordPath, "SmartPhoneBoxAppRecord.wav"), fileDialog.FileName, true);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 检查声卡
        /// </summary>
        private void CheckSoundCard()
        {
            // Runs on a background task and rebuilds both device lists from the current NAudio
            // enumeration.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiancha");

                    //获取声卡列表
                    ObservableCollection<MicrophoneSoundCardModel> mscList = new ObservableCollection<MicrophoneSoundCardModel>();
                    // The loop index i is the number later used as DeviceNumber for recording.
                    // Names come from the device capabilities.
                    for (int i = 0; i < WaveIn.DeviceCount; i++)
                    {
                        WaveInCapabilities capabilities = WaveIn.GetCapabilities(i);

                        MicrophoneSoundCardModel temp = new MicrophoneSoundCardModel();
                        temp.index = i;
                        temp.name = capabilities.ProductName;
                        mscList.Add(temp);
                    }
                    ObservableCollection<SpeakerModel> outAudioList = new ObservableCollection<SpeakerModel>();
                    for (int i = 0; i < WaveOut.DeviceCount; i++)
                    {
                        WaveOutCapabilities capabilities = WaveOut.GetCapabilities(i);

                        SpeakerModel temp = new SpeakerModel();
                        temp.index = i;
                        temp.name = capabilities.ProductName;
                        outAudioList.Add(temp);
                    }

                    // Selections are cleared before the lists are replaced so no selection refers
                    // to an item of the old lists. Afterwards the first entry of each list is
                    // selected, or none when a list is empty.
                    this.SelectedSoundCard = null;
                    this.SelectedSpeaker = null;

                    this.SoundCardList = mscList;
                    this.SpeakerList = outAudioList;

                    if (this.SoundCardList.Count > 0)
                    {
                        this.SelectedSoundCard = this.SoundCardList[0];
                    }
                    if (this.SpeakerList.Count > 0)
                    {
                        this.SelectedSpeaker = this.SpeakerList[0];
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
        /// Runs on the calling thread, with no task or busy indicator. It sets webhidenumber to
        /// 'false' in the SQLite config table and then calls CheckSQLiteDB(false). The success
        /// dialog appears only if neither call throws.
        /// </summary>
        private void SoftwareRepair()
        {
            try
            {
                Common.SQLiteCommon.ExecuteSql("update config set webhidenumber = 'false'");
                Common.Config.CheckSQLiteDB(false);
                DialogWindow.ShowMessage(CommonExcute.GetStringByName("chenggong"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Success);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 麦克测试开始
        /// </summary>
        private void MicStart()
        {
            // The mic test needs a connected device and a selected sound card; otherwise it does
            // nothing.
            if (Global.IsDeviceConnected && SelectedSoundCard != null)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Global.IsBusy = true;
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaijiancha");

                        List<string> ioDeviceList = new List<string>();
                        //声卡
                        string inAudioName = SelectedSoundCard.name;

                        // Enumerates input devices up to five times until a name matches the
                        // selected card. Each miss sleeps one second, including the fifth, so the
                        // wait can reach about five seconds.
                        for (int i = 0; i < 5; i++)
                        {
                            ioDeviceList.Clear();
                            for (int j = 0; j < WaveIn.DeviceCount; j++)
                            {
                                WaveInCapabilities capabilities = WaveIn.GetCapabilities(j);
                                ioDeviceList.Add(capabilities.ProductName);
                            }

                            // The match is a case-insensitive substring test. For example, a
                            // selected name "USB Audio" matches "usb audio device".
                            if (ioDeviceList.Any(t => t.ToUpper().Contains(inAudioName.ToUpper())))
                            {
                                break;
                            }

                            Thread.Sleep(1000);
                        }

                        if (ioDeviceList.Any(t => t.ToUpper().Contains(inAudioName.ToUpper())))
                        {
                            // The foreach overwrites inDeviceNum on each match, so the last
                            // matching name wins. IndexOf returns the first entry equal to that
                            // name, so for ["Mic A","Mic A"] the result is 0.
                            int inDeviceNum = -1;
                            foreach (var item in ioDeviceList)
                            {
                                if (item.ToUpper().Contains(inAudioName.ToUpper()))
                                {
                                    inDeviceNum = ioDeviceList.IndexOf(item);
                                }
                            }

                            // Any earlier mic-test recorder is stopped and released first. This
                            // recorder is separate from recordWaveIn, so recording and the mic
                            // test do not replace each other.
                            wavInsoundCheckRecord?.StopRecording();
                            wavInsoundCheckRecord?.Dispose();

                            // No WaveFormat is set, so the recorder uses NAudio's default format.
                            // The level handler reads the buffer as 16-bit samples.
                            wavInsoundCheckRecord = new WaveInEvent();
                            wavInsoundCheckRecord.DeviceNumber = inDeviceNum;

                            wavInsoundCheckRecord.DataAvailable += (s, a) =>
                            {
                                // Only the first sample of each buffer is used. Its absolute value
                                // is divided by 10 with integer division and capped at 100. For
                                // example, a sample of -734 gives 73, and 1500 gives 150, which is
                                // capped to 100.
                                int tem = System.Math.Abs(BitConverter.ToInt16(a.Buffer, 0) / 10);
                                if (tem > 100)
                                {
                                    tem = 100;
                                }

                                //当前音量值
                                VoiceValue = tem;
                            };

                            wavInsoundCheckRecord.StartRecording();

                            // The running flag is set before the enable properties are raised, so
                            // bindings read the new state.
                            IsMicRunning = true;
                            MicStateCheck();
                        }
                        else
                        {
                            // Busy is cleared before the error dialog so the indicator is gone
                            // while the message shows; finally clears it again.
                            Global.IsBusy = false;
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi26"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                            }));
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
        /// Only raises change notifications for MicStartEnable and MicStopEnable, so bindings
        /// re-read them after a start or stop.
        /// </summary>
        private void MicStateCheck()
        {
            try
            {
                RaisePropertyChanged("MicStartEnable");
                RaisePropertyChanged("MicStopEnable");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 麦克测试结束
        /// </summary>
        private void MicStop()
        {
            try
            {
                // The recorder is stopped and disposed, but the field keeps its instance until
                // MicStart replaces it.
                wavInsoundCheckRecord?.StopRecording();
                wavInsoundCheckRecord?.Dispose();

                // Resets the level meter to zero once capture has stopped.
                VoiceValue = 0;

                IsMicRunning = false;
                MicStateCheck();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 短信修复
        /// </summary>
        private void SMSXF()
        {
            // Runs on a background task in this order: turn off web SMS receiving and save it,
            // delete stored messages, reboot the module, then poll until it answers.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiufu");

                    //修复前，先关闭短信接收功能
                    Global.ConfigInfo.WebSMSEnable = false;
                    // The setting is saved, so it stays off after the repair. Nothing in this
                    // method turns it back on.
                    Config.UpdateConfigSet(Global.ConfigInfo);

                    //“短信已满”手工删除短信
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},at+cmgd=1,4)");
                        // AT+CMGD with index 1 and flag 4 is the standard command to delete all
                        // stored messages. The native reply is an ANSI string that is copied
                        // before Free releases it. The reply is only logged, not checked.
                        var intPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, "at+cmgd=1,4");
                        var ret = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(intPtr);
                        SmartPhoneBoxSDK.Free(intPtr);
                        CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi [{ret}]");
                    }

                    //短信修复，就是重启模块
                    string atResult = string.Empty;
                    CommonExcute.WriteLog($"短信修复 --> 重启模块");
                    CommonExcute.WriteLog($"Send RebootModule_Multi({Global.DeviceInfo.deviceName})");
                    // The reboot call is made outside SDKLock, unlike the AT commands. If it
                    // returns false, polling is skipped, repaired stays false and the failure
                    // dialog is shown.
                    var rebootRet = SmartPhoneBoxSDK.RebootModule_Multi(Global.DeviceInfo.deviceName);
                    CommonExcute.WriteLog($"Return RebootModule_Multi {rebootRet}");
                    bool repaired = false;
                    if (rebootRet)
                    {
                        Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaichongqimokuai");

                        // Polls the module with a bare "at" up to 30 times, 3 seconds apart, so it
                        // waits about 90 seconds at most. It stops early once the reply contains
                        // "ok", and the success dialog appears only if that reply
                        // came.
                        for (int i = 0; i < 30; i++)
                        {
                            // Polling goes on only while busy is still set and the device is
                            // connected. Otherwise the task returns with no dialog, and finally
                            // still clears IsBusy.
                            if (Global.IsBusy && Global.IsDeviceConnected)
                            {
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog($"Send ExcuteAtCommand_Multi({Global.DeviceInfo.deviceName},at)");
                                    var intPtr = SmartPhoneBoxSDK.ExcuteAtCommand_Multi(Global.DeviceInfo.deviceName, "at");
                                    atResult = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(intPtr);
                                    SmartPhoneBoxSDK.Free(intPtr);
                                    CommonExcute.WriteLog($"Return ExcuteAtCommand_Multi {atResult}");
                                    // Any reply that contains "ok", in any case, counts as the
                                    // module being back. A null reply counts as no answer.
                                    if (atResult != null && atResult.ToLower().Contains("ok"))
                                    {
                                        repaired = true;
                                        break;
                                    }
                                }

                                // The sleep is outside the lock so other SDK callers can run
                                // between polls.
                                Thread.Sleep(3000);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (repaired)
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufuwancheng"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Success);
                        }
                        else
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        }
                    }));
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
        /// Runs on a background task. It works out the device type, finds the update entry named
        /// "DeviceSoftware_" plus that type, downloads it, and passes the result to UpdateDevice.
        /// </summary>
        public void LPXF()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Global.IsBusy = true;
                    Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiufu");

                    string tempDeviceType = string.Empty;
                    // The selection is compared with the localized automatic-mode string. In that
                    // mode the SDK reports the type, and an empty or whitespace result leads to
                    // the read-failure dialog.
                    if (SelectedDeviceType == CommonExcute.GetStringByName("zidong"))
                    {
                        //检查设备类型
                        tempDeviceType = SmartPhoneBoxSDK.BootGetDeviceType();
                    }
                    else
                    {
                        tempDeviceType = SelectedDeviceType;
                    }

                    if (!string.IsNullOrWhiteSpace(tempDeviceType))
                    {
                        //查询后台配置相关的下载链接
                        CommonExcute.GetUrlByDeviceType(tempDeviceType);

                        //查询是否有产品的下载链接
                        var xuanDongInfo = App.entityCommon.GetList<Common.MySqlModel.UpdateInfo>().FirstOrDefault(t => t.ProductName.ToLower() == string.Format("{0}{1}", "DeviceSoftware_", tempDeviceType).ToLower());
                        if (xuanDongInfo != null)
                        {
                            Global.BusyIndicateMsg = CommonExcute.GetStringByName("zhengzaixiazai");

                            // A relative path, so it is resolved against the process's current
                            // directory. CreateDirectory does nothing if the folder already
                            // exists. Files that cannot be deleted are skipped and stay in the
                            // folder.
                            string tempDownPath = "TempDown\\DeviceDown";
                            Directory.CreateDirectory(tempDownPath);

                            //删除临时文件夹文件
                            DirectoryInfo downDir = new DirectoryInfo(tempDownPath);
                            foreach (var fileInfo in downDir.GetFiles())
                            {
                                try
                                {
                                    fileInfo.Delete();
                                }
                                catch { }
                            }

                            string downResult = string.Empty;
                            //下载模式 0-http；1-阿里云oss
                            if (xuanDongInfo.DownloadType == 0)
                            {
                                downResult = CommonExcute.Download(xuanDongInfo.DownloadUrl, tempDownPath, xuanDongInfo.MD5);
                            }
                            else if (xuanDongInfo.DownloadType == 1)
                            {
                                downResult = CommonExcute.DownloadOSSFileInstall(xuanDongInfo.AliyunOssFileName, tempDownPath);
                            }

                            //升级运动芯片 0-不升级 1-EV785 2-EV784
                            int updateType = 0;
                            // The chip-upgrade mode is chosen from tempDeviceType, so in automatic
                            // mode the detected type is used. If no name matches,
                            // updateType stays 0.
                            if (tempDeviceType == "EV785B" || tempDeviceType == "EV785C" || tempDeviceType == "EV780B")
                            {
                                updateType = 1;
                            }
                            else if (tempDeviceType == "EV784" || tempDeviceType == "EV785M" ||
                                tempDeviceType == "EV702" || tempDeviceType == "EV701" ||
                                tempDeviceType == "EV701A" || tempDeviceType == "EV782" || tempDeviceType == "EV782E" || tempDeviceType == "EV782C" ||
                                tempDeviceType == "EV785A" || tempDeviceType == "EV785E")
                            {
                                updateType = 2;
                            }

                            // Any non-empty result counts as a successful download and is passed
                            // to UpdateDevice with updateType. The success dialog follows once
                            // UpdateDevice returns without throwing.
                            if (!string.IsNullOrWhiteSpace(downResult))
                            {
                                UpdateDevice(downResult, updateType);

                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufuwancheng"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Success);
                                }));
                                // Returning skips the failure dialog below; finally still clears
                                // IsBusy.
                                return;
                            }
                        }

                        // Reached when no update entry matched or the download returned an empty
                        // result.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufushibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        }));
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("zidongduquxinghaoshibai"), CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        }));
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
