using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System.Data;
using System.Collections.ObjectModel;
using System.IO;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// State and commands for one call popup. Device-level actions find their device in
    /// Global.DeviceList by DeviceName, while answer, hang-up and recording use CurrDeviceInfo.
    /// </summary>
    public class PhoneNoticeViewModel : ViewModelBase
    {
        public PhoneNoticeViewModel()
        {
            CallAnswerCommand = new RelayCommand(() =>
            {
                CallAnswer();
            });
            CallHangupCommand = new RelayCommand(() =>
            {
                CallHangup();
            });
            CommandLookDetails = new RelayCommand(() =>
            {
                LookDetails();
            });
            CommandStartRecord = new RelayCommand(() =>
            {
                StartRecrod();
            });
            CommandStopRecord = new RelayCommand(() =>
            {
                StopRecord();
            });
            CommandRemarkEdit = new RelayCommand(() =>
            {
                RemarkEdit();
            });
            CommandTransfer = new RelayCommand(() =>
            {
                Transfer();
            });
            CommandSendSMS = new RelayCommand(() =>
            {
                SendSMS();
            });
            CommandStartMonitor = new RelayCommand(() =>
            {
                StartMonitor();
            });
            CommandStopMonitor = new RelayCommand(() =>
            {
                Stopmonitor();
            });
            CommandCopyNumber = new RelayCommand(CopyNumber);
            CommandCopyName = new RelayCommand(CopyName);

            CommandCloseMic = new RelayCommand(CloseMic);
            CommandOpenMic = new RelayCommand(OpenMic);
            CommandPlaySaveAudio = new RelayCommand(PlaySaveAudio);
            CommandStopSaveAudio = new RelayCommand(StopSaveAudio);

            // The DispatcherTimer ticks on the UI thread once a second. Only the time of day of
            // callTimeData is shown, so the display wraps after 24 hours. For example, 3725 ticks
            // show "01 : 02 : 05", and 25 hours shows "01 : 00 : 00".
            callTimer = new DispatcherTimer();
            callTimer.Interval = new TimeSpan(0, 0, 1);
            callTimer.Tick += (s, a) =>
            {
                callTimeData = callTimeData.AddSeconds(1);
                CallTime = string.Format("{0} : {1} : {2}", callTimeData.Hour.ToString().PadLeft(2, '0'), callTimeData.Minute.ToString().PadLeft(2, '0'), callTimeData.Second.ToString().PadLeft(2, '0'));
                // Recording state can change outside this view model, so the record buttons are
                // re-notified on every tick.
                RefreshRecordState();
            };
        }

        public ICommand CallAnswerCommand { get; set; }
        public ICommand CallHangupCommand { get; set; }
        public ICommand CommandLookDetails { get; set; }

        public ICommand CommandStartRecord { get; set; }

        public ICommand CommandStopRecord { get; set; }

        public ICommand CommandRemarkEdit { get; set; }

        public ICommand CommandTransfer { get; set; }

        public ICommand CommandSendSMS { get; set; }

        public ICommand CommandStartMonitor { get; set; }

        public ICommand CommandStopMonitor { get; set; }

        public ICommand CommandCopyNumber { get; set; }

        public ICommand CommandCopyName { get; set; }

        public ICommand CommandCloseMic { get; set; }

        public ICommand CommandOpenMic { get; set; }


        public ICommand CommandPlaySaveAudio { get; set; }

        public ICommand CommandStopSaveAudio { get; set; }

        private void CloseMic()
        {
            try
            {
                CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},0) 弹屏操作", this.DeviceName));
                // MicEnable follows the request whatever the SDK returns; sRet is only logged.
                bool sRet = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(this.DeviceName, (int)EmAudioEnable.AE_DISABLE);
                CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + sRet.ToString());
                MicEnable = false;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void OpenMic()
        {
            try
            {
                CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Headset_to_Channel_Multi({0},1) 弹屏操作", this.DeviceName));
                bool sRet = SmartPhoneBoxSDK.SetAudioEnable_Headset_to_Channel_Multi(this.DeviceName, (int)EmAudioEnable.AE_ENABLE);
                CommonExcute.WriteLog("Return SetAudioEnable_Headset_to_Channel_Multi " + sRet.ToString());
                MicEnable = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void PlaySaveAudio()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Global.ConfigInfo.SaveAudio))
                {
                    string playFile = string.Empty;
                    int outIndex = -1;
                    var excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == this.DeviceName);
                    ObservableCollection<string> canUseOutAudioName = new ObservableCollection<string>();
                    // Names are added in device order 0..DeviceCount-1, so a name's list index is
                    // also its WaveOut device number.
                    for (int i = 0; i < WaveOut.DeviceCount; i++)
                    {
                        WaveOutCapabilities deviceInfo = WaveOut.GetCapabilities(i);
                        canUseOutAudioName.Add(deviceInfo.ProductName);
                    }

                    // The first output whose product name contains OutAudioName, ignoring case, is
                    // chosen. With no match or a blank name, outIndex stays -1, which WaveOut
                    // treats as the default output device.
                    if (!string.IsNullOrWhiteSpace(excuteDeviceInfo.OutAudioName) && (canUseOutAudioName.Any(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower()))))
                    {
                        outIndex = canUseOutAudioName.IndexOf(canUseOutAudioName.FirstOrDefault(t => t.ToLower().Contains(excuteDeviceInfo.OutAudioName.ToLower())));
                    }

                    // The relative path resolves against the process's current directory.
                    playFile = string.Format("{0}\\{1}", "SoftwareAudio", Global.ConfigInfo.SaveAudio);

                    if (File.Exists(playFile))
                    {
                        CommonExcute.WriteLog(string.Format("[{0}] 去电放音 DeviceIndex = [{1}]", excuteDeviceInfo.deviceName, outIndex.ToString()));
                        // The timer is created inside the dispatcher, so its ticks run on the UI
                        // thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // This first reader is used to read TotalTime. For a 12 s file,
                            // playInterval is 15 s. Each tick then opens its own reader.
                            excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);
                            TimeSpan playInterval = excuteDeviceInfo.AudioFileReaderOpposite.TotalTime + new TimeSpan(0, 0, 3);
                            excuteDeviceInfo.IVRPlayAudioTimer = new DispatcherTimer();
                            excuteDeviceInfo.IVRPlayAudioTimer.Tick += (s, a) =>
                            {
                                //首次立即播放，之后按文件时长加3秒重复
                                ((DispatcherTimer)s).Interval = playInterval;
                                // Playback is set up on a worker task so that opening the file and
                                // device does not block the UI tick.
                                Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        //重复播放
                                        excuteDeviceInfo.WaveOutOpposite?.Stop();
                                        // The previous output and reader are stopped and disposed
                                        // before new ones are made, so repeats do not overlap.
                                        excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                                        excuteDeviceInfo.AudioFileReaderOpposite = new AudioFileReader(playFile);
                                        excuteDeviceInfo.WaveOutOpposite = new WaveOut();
                                        excuteDeviceInfo.WaveOutOpposite.DeviceNumber = outIndex;
                                        excuteDeviceInfo.WaveOutOpposite.Init(excuteDeviceInfo.AudioFileReaderOpposite);
                                        excuteDeviceInfo.WaveOutOpposite.Play();
                                        CommonExcute.WriteLog(string.Format("[{0}] 播放保留语音 FileName = [{1}]", excuteDeviceInfo.deviceName, playFile));
                                    }
                                    catch (Exception ex)
                                    {
                                        CommonExcute.WriteException(ex);
                                    }
                                });
                            };
                            excuteDeviceInfo.IVRPlayAudioTimer.Start();
                            // Flips the play/stop visibility pair through SaveAudioEnable.
                            this.SaveAudioEnable = true;
                        });

                    }
                    else
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyouzhaodaobaoliuyuyinwenjian"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                    }
                }
                else
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("meiyoushezhibaoliuyuyin"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }


        private void StopSaveAudio()
        {
            try
            {
                var excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == this.DeviceName);
                // Expects the timer created by PlaySaveAudio. Without one this throws, the
                // exception is logged, and SaveAudioEnable stays as it was.
                excuteDeviceInfo.IVRPlayAudioTimer.Stop();
                excuteDeviceInfo.WaveOutOpposite?.Stop();
                excuteDeviceInfo.AudioFileReaderOpposite?.Dispose();
                CommonExcute.WriteLog(string.Format("[{0}] 停止播放保留语音", excuteDeviceInfo.deviceName));
                this.SaveAudioEnable = false;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void CopyName()
        {
            try
            {
                // A null value makes SetDataObject throw. The catch only logs it.
                Clipboard.SetDataObject(ContactsName);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void CopyNumber()
        {
            try
            {
                Clipboard.SetDataObject(DisplayPhoneNumber);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 启用监听
        /// </summary>
        private void StartMonitor()
        {
            // Runs on a worker task. The SDK call is serialised with others through
            // RealTimeState.SDKLock.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.WriteLog("启用监听(手动)");
                    lock (RealTimeState.SDKLock)
                    {
                        CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Channel_To_Headset_Multi({0},1)", this.deviceName));
                        bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(this.deviceName, (int)EmAudioEnable.AE_ENABLE);
                        CommonExcute.WriteLog("Return SetAudioEnable_Channel_To_Headset_Multi " + ret.ToString());
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        private void Stopmonitor()
        {
            try
            {
                CommonExcute.WriteLog("停止监听(手动)");
                // Unlike StartMonitor, this waits for SDKLock on the calling thread.
                lock (RealTimeState.SDKLock)
                {
                    CommonExcute.WriteLog(string.Format("Send SetAudioEnable_Channel_To_Headset_Multi({0},0)", this.deviceName));
                    bool ret = SmartPhoneBoxSDK.SetAudioEnable_Channel_To_Headset_Multi(this.deviceName, (int)EmAudioEnable.AE_DISABLE);
                    CommonExcute.WriteLog("Return SetAudioEnable_Channel_To_Headset_Multi " + ret.ToString());
                }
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
                SMSInterface sms = Global.GetSMSModel(this.PhoneNumber, -1, "");
                sms.Owner = Application.Current.MainWindow;
                sms.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Transfer()
        {
            try
            {
                CommonExcute.WriteLog("强制转接人工[手动]");
                Task.Factory.StartNew(() =>
                {
                    // Every popup's transfer status is cleared before the transfer starts. This
                    // work runs on a worker task, outside the surrounding try.
                    foreach (var item in Global.phoneNoticeList)
                    {
                        item.viewModel.TransferState = string.Empty;
                    }
                    var excuteDeviceInfo = Global.DeviceList.FirstOrDefault(t => t.deviceName == this.DeviceName);
                    Global.TransferArtificial(excuteDeviceInfo, true,true);
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void RemarkEdit()
        {
            try
            {
                // One remark entry is kept per device and is created on the first save.
                var callLogInfo = Global.SaveCallLogInfoList.FirstOrDefault(t => t.devicename == this.DeviceName);
                string remarkstr = callLogInfo?.remark;
                CallLogRemartEdit callLogRemartEdit = new CallLogRemartEdit(this.DisplayPhoneNumber, remarkstr);
                callLogRemartEdit.Owner = Application.Current.MainWindow;
                if (callLogRemartEdit.ShowDialog() == true)
                {
                    remarkstr = callLogRemartEdit.remarkstr;
                    if (callLogInfo == null)
                    {
                        callLogInfo = new SaveCallLogInfo() { devicename = this.DeviceName };
                        Global.SaveCallLogInfoList.Add(callLogInfo);
                    }
                    var currDevice = Global.DeviceList.FirstOrDefault(t => t.deviceName == this.DeviceName);
                    // During a call the remark is only held in this entry; the database is updated
                    // here only once the device is idle or hung up.
                    callLogInfo.remark = remarkstr;
                    //挂机后通话记录已写入，备注写到这次通话的记录
                    if (currDevice != null && (currDevice.deviceWorkState == DeivceWorkState.IDLE || currDevice.deviceWorkState == DeivceWorkState.HANGUP))
                    {
                        Global.UpdateCallLogRemark(currDevice, this.PhoneNumber, remarkstr);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public BitmapImage ClosePng
        {
            get
            {
                // Each read builds a new image object.
                return new BitmapImage(new Uri("/Icon/close.png", UriKind.Relative));
            }
        }

        public BitmapImage Close2Png
        {
            get
            {
                return new BitmapImage(new Uri("/Icon/close2.png", UriKind.Relative));
            }
        }

        public BitmapImage Close3Png
        {
            get
            {
                return new BitmapImage(new Uri("/Icon/close3.png", UriKind.Relative));
            }
        }

        private string contactsName;
        public string ContactsName
        {
            get
            {
                return contactsName;
            }
            set
            {
                contactsName = value;
                this.RaisePropertyChanged("ContactsName");
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal: "a'b" becomes "a''b". Null
        /// stays null.
        /// </summary>
        private static string EscapeSql(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }
            set
            {
                phoneNumber = value;
                if (!string.IsNullOrWhiteSpace(phoneNumber))
                {
                    // The contact and zone lookup runs on a worker task, so the properties below
                    // are set off the UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        // Starts with the raw number, which the branches below may replace with a
                        // masked one.
                        DisplayPhoneNumber = value;
                        List<string> diyColumns = new List<string>();
                        foreach (var diyphone in GlobalDBList.DiyPhoneColumnsList)
                        {
                            // Each configured column is compared with the number as well. For
                            // number 123 and columns a and b, the filter becomes (phone = '123' or
                            // a = '123' or b = '123').
                            diyColumns.Add(string.Format("{0} = '{1}'", diyphone, EscapeSql(value)));
                        }
                        string cmd = string.Format("select * from contactsinfo where (phone = '{0}' {1})", EscapeSql(phoneNumber), diyColumns.Count > 0 ? " or " + string.Join(" or ", diyColumns) : "");
                        if (!Global.IsAdmin)
                        {
                            // Non-admins match only contacts owned by their user id, or by the
                            // Global.UserMember fragment, which is inserted as given. Placeholder
                            // {3} carries the extra columns, as {1} does in the admin query.
                            cmd = string.Format("select * from contactsinfo where (phone = '{0}' {3}) and (userid={1} {2})", EscapeSql(phoneNumber), Global.LoginUser.ID, !string.IsNullOrWhiteSpace(Global.UserMember) ? (" or " + Global.UserMember) : "", diyColumns.Count > 0 ? " or " + string.Join(" or ", diyColumns) : "");
                        }

                        // With WebHideNumber set, the number is masked for everyone and the
                        // contact query is skipped, so ContactsName is not updated.
                        if (Global.ConfigInfo.WebHideNumber.GetValueOrDefault())
                        {
                            DisplayPhoneNumber = CommonExcute.GetHideNumber(phoneNumber);
                        }
                        else
                        {
                            DataTable dt = null;
                            if (Global.ProgramType == PType.Local)
                            {
                                dt = SQLiteCommon.GetDataTableBySql(cmd);
                            }
                            else
                            {
                                dt = Global.LanDBCommon.GetDataTable(cmd);
                            }
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                ContactsName = dt.Rows[0]["name"].ToString();
                                // Masking applies only for non-admins without IsLookHideNumber,
                                // and only when smartphoneisowncreate reads "false", compared
                                // ignoring case. Only the first matching row is used.
                                if (!Global.IsAdmin && !Global.IsLookHideNumber && dt.Rows[0]["smartphoneisowncreate"].ToString().ToLower() == bool.FalseString.ToLower())
                                {
                                    DisplayPhoneNumber = value;
                                    DisplayPhoneNumber = CommonExcute.GetHideNumber(phoneNumber);
                                }
                            }
                        }


                        // The zone is looked up from the full number even when the display is
                        // masked.
                        string tmpZone = CommonExcute.GetNumberZone(this.PhoneNumber);
                        if (!string.IsNullOrWhiteSpace(tmpZone))
                        {
                            PhoneZone = string.Format("[{0}]", tmpZone);
                        }
                        else
                        {
                            PhoneZone = string.Empty;
                        }
                    });
                }
                this.RaisePropertyChanged("PhoneNumber");
            }
        }

        private string phoneZone;
        public string PhoneZone
        {
            get
            {
                return phoneZone;
            }
            set
            {
                phoneZone = value;
                this.RaisePropertyChanged("PhoneZone");
            }
        }

        private string displayPhoneNumber;
        public string DisplayPhoneNumber
        {
            get
            {
                return displayPhoneNumber;
            }
            set
            {
                // Channels is refreshed only when the displayed number actually changes, a device
                // is attached and MC41Connected is set.
                if (displayPhoneNumber != value && this.currDeviceInfo != null && Global.MC41Connected)
                {
                    Channels = string.Format("[{0}]", CommonExcute.GetChannelsgByChannels(this.currDeviceInfo.Channels));
                }
                displayPhoneNumber = value;
                this.RaisePropertyChanged("DisplayPhoneNumber");
            }
        }

        private string channels;
        public string Channels
        {
            get
            {
                return channels;
            }
            set
            {
                channels = value;
                this.RaisePropertyChanged("Channels");
            }
        }

        private bool micEnable = true;
        public bool MicEnable
        {
            get
            {
                return micEnable;
            }
            set
            {
                micEnable = value;
                this.RaisePropertyChanged("MicEnable");
                // CloseMicEnable and OpenMicEnable derive from MicEnable, so they are notified
                // with it.
                this.RaisePropertyChanged("CloseMicEnable");
                this.RaisePropertyChanged("OpenMicEnable");
            }
        }

        public Visibility CloseMicEnable
        {
            get
            {
                return this.MicEnable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility OpenMicEnable
        {
            get
            {
                return this.MicEnable ? Visibility.Collapsed : Visibility.Visible;
            }
        }


        private bool saveAudioEnable;
        public bool SaveAudioEnable
        {
            get
            {
                return saveAudioEnable;
            }
            set
            {
                saveAudioEnable = value;
                this.RaisePropertyChanged("SaveAudioEnable");
                // These names must match the lowercase-starting properties below exactly, or their
                // bindings will not update.
                this.RaisePropertyChanged("playSaveAudioEnable");
                this.RaisePropertyChanged("stopSaveAudioEnable");
            }
        }

        public Visibility playSaveAudioEnable
        {
            get
            {
                return this.SaveAudioEnable ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility stopSaveAudioEnable
        {
            get
            {
                return this.SaveAudioEnable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string RecordStateContent
        {
            get
            {
                // With no device, the stopped text is shown.
                if (this.CurrDeviceInfo?.RecordState ?? false)
                {
                    return CommonExcute.GetStringByName("luyinyiqidong");
                }
                else
                {
                    return CommonExcute.GetStringByName("luyinyitingzhi");
                }
            }
        }

        public bool PlayEnable
        {
            get
            {
                return this.CurrDeviceInfo != null && !this.CurrDeviceInfo.RecordState;
            }
        }

        public bool StopEnable
        {
            get
            {
                return this.CurrDeviceInfo != null && this.CurrDeviceInfo.RecordState;
            }
        }

        private bool answerEnable;
        public bool AnswerEnable
        {
            get
            {
                return answerEnable;
            }
            set
            {
                answerEnable = value;
                this.RaisePropertyChanged("AnswerEnable");
            }
        }

        private bool callTimeEnable;
        public bool CallTimeEnable
        {
            get
            {
                return callTimeEnable;
            }
            set
            {
                callTimeEnable = value;
                this.RaisePropertyChanged("CallTimeEnable");
            }
        }

        private string callTime;
        public string CallTime
        {
            get
            {
                return callTime;
            }
            set
            {
                callTime = value;
                this.RaisePropertyChanged("CallTime");
            }
        }

        private string callType;
        public string CallType
        {
            get
            {
                return callType;
            }
            set
            {
                // A null or unchanged call type does not refresh the record buttons.
                if (value != null && callType != value)
                {
                    RefreshRecordState();
                }
                callType = value;
                this.RaisePropertyChanged("CallType");
            }
        }

        private DeviceInfo currDeviceInfo;
        public DeviceInfo CurrDeviceInfo
        {
            get
            {
                return currDeviceInfo;
            }
            set
            {
                currDeviceInfo = value;
                this.RaisePropertyChanged("CurrDeviceInfo");
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                this.RaisePropertyChanged("DeviceName");
            }
        }

        private string deviceType;
        public string DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                deviceType = value;
                this.RaisePropertyChanged("DeviceType");
            }
        }

        private void CallAnswer()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Answer stays enabled unless CommAnswer reports success.
                    if (CommonExcute.CommAnswer(this.CurrDeviceInfo))
                    {
                        this.AnswerEnable = false;
                    }
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        private void LookDetails()
        {
            try
            {
                // Invoke makes sure the dialog is built on the UI thread even when this is called
                // from a worker thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CallDetails calldetailWin = new CallDetails(this.PhoneNumber, true);
                    calldetailWin.Owner = Application.Current.MainWindow;
                    calldetailWin.ShowDialog();
                });
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void CallHangup()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CommonExcute.CommHangUp(this.CurrDeviceInfo);
                }
                catch (Exception ex)
                {
                    CommonExcute.WriteException(ex);
                }
            });
        }

        private DateTime callTimeData;
        private DispatcherTimer callTimer;
        public void CallStart()
        {
            try
            {
                // The base date is arbitrary; only its hour, minute and second are ever shown.
                callTimeData = new DateTime(2000, 1, 1, 0, 0, 0);
                callTimer.Start();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void CallStop()
        {
            try
            {
                // Only the display is cleared here. The next CallStart resets the count.
                callTimer?.Stop();
                CallTime = string.Empty;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void StartRecrod()
        {
            try
            {
                // Needs CurrDeviceInfo. A null device throws on IsPhoneOut, and the exception is
                // logged.
                Global.NewRecordStart(this.CurrDeviceInfo, this.PhoneNumber, this.CurrDeviceInfo.IsPhoneOut);
                RefreshRecordState();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void StopRecord()
        {
            try
            {
                //通话中只暂停，各段挂机时合并记入通话记录；已挂机则现在合并
                Global.NewRecordStop(this.CurrDeviceInfo, this.CurrDeviceInfo.PhoneNumber == null);
                RefreshRecordState();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void RefreshRecordState()
        {
            try
            {
                // These three properties have no backing field. They are read from
                // CurrDeviceInfo.RecordState, so they must be re-notified after any change to it.
                this.RaisePropertyChanged("PlayEnable");
                this.RaisePropertyChanged("StopEnable");
                this.RaisePropertyChanged("RecordStateContent");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }



        private string transferState;
        public string TransferState
        {
            get
            {
                return transferState;
            }
            set
            {
                transferState = value;
                this.RaisePropertyChanged("TransferState");
            }
        }

        private string aiContent;
        public string AIContent
        {
            get
            {
                return aiContent;
            }
            set
            {
                aiContent = value;
                this.RaisePropertyChanged("AIContent");
            }
        }


    }
}
