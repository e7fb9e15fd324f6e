/*
 * Backs the repair, audio, Bluetooth PIN, cloud-manage and system-settings views with bindable
 * commands and the fields behind their properties. The constructor fills the device-type list,
 * binds every ICommand to a private handler and then runs the sound-card check once. The save
 * handlers follow one pattern: copy bound values into Global.ConfigInfo or a new LocalConfig,
 * persist with Config.UpdateConfigSet, and report the result in a DialogWindow. SaveConfigInfo
 * depends on SaveConfigInfoCheck running first, because the check fetches the cloud-manage row
 * into tempCloundManage, which the save then publishes to Global.TempCloudManage. Device SDK calls
 * are logged before and after each call.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;
using Microsoft.Win32;
using Brushes = System.Windows.Media.Brushes;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using System.Reflection;
using Newtonsoft.Json;
using WebSocketSharp;
using SmartPhoneBoxApp.Infrastructure;
using System.Windows.Interop;
using System.Windows.Media;
using static SmartPhoneBoxApp.Common.CommonExcute;
using System.Windows.Media.Media3D;
using System.Media;
using NPOI.Util;
using System.Web;
using System.Linq.Expressions;
using NPOI.SS.Util;

namespace SmartPhoneBoxApp.ViewModel
{
    public partial class AutoRepairViewModel : ViewModelBase, INavigate
    {
        BasicSettings BasicModel;

        bool IsIniting = false;

        public AutoRepairViewModel()
        {
            // The first entry is the localized string for key "zidong", and the device model names
            // follow it.
            ObservableCollection<string> deviceTypeList = new ObservableCollection<string>()
            {
                CommonExcute.GetStringByName("zidong"),"EV710","EV720","EV780","EV780B","EV785","EV785B","EV785C","EV784","EV850U","EV880U","EV701","EV701A","EV702","EV785M",
                "EV782","EV782E","EV782C","EV782A","EV782E","EV785A","EV785E"
            };
            DeviceTypeList = deviceTypeList;
            // Starts on the first entry, the localized one, so the selection is never empty after
            // construction.
            SelectedDeviceType = DeviceTypeList.FirstOrDefault();
            //自动修复模块

            this.CommandLPXF = new RelayCommand(LPXF);
            this.CommandSMSXF = new RelayCommand(SMSXF);
            this.CommandMicStart = new RelayCommand(MicStart);
            this.CommandMicStop = new RelayCommand(MicStop);
            // The button always calls SIMXF with false.
            this.CommandSIMXF = new RelayCommand(() => SIMXF(false));
            this.CommandSoftwareRepair = new RelayCommand(SoftwareRepair);
            this.CommandCheckSoundCard = new RelayCommand(CheckSoundCard);
            this.CommandStartRecord = new RelayCommand(StartRecord);
            this.CommandStartRecordMono = new RelayCommand(StartRecordMono);
            this.CommandStopRecord = new RelayCommand(StopRecord);
            this.CommandPlayAudio = new RelayCommand(PlayAudio);
            this.CommandStopAudio = new RelayCommand(StopAudio);
            this.CommandIMEISearch = new RelayCommand(IMEISearch);
            this.CommandReplaceSIM = new RelayCommand(ReplaceSIM);
            this.CommandWebSocketRepair = new RelayCommand(WebSocketRepair);
            this.CommandDataBackUp = new RelayCommand(DataBackUp);
            this.CommandDataReduction = new RelayCommand(DataReduction);
            // The view's CommandParameter arrives as a string, and ToString is called on it, so it
            // must not be null. The same applies to CommandPowDown below.
            this.CommandPowUp = new RelayCommand<string>((o) => PowUp(o.ToString()));
            this.CommandPowDown = new RelayCommand<string>((o) => PowDown(o.ToString()));
            this.CommandSelectFile = new RelayCommand(SelectFile);
            this.CommandCommUpdate = new RelayCommand(CommUpdate);
            this.CommandTxtToExcel = new RelayCommand(TxtToExcel);
            this.CommandReadSwitch = new RelayCommand(ReadSwitch);
            // Unlike the power commands, the switch parameter is passed through without ToString,
            // so null reaches ExcuteSwitch unchanged.
            this.CommandExcuteSwitch = new RelayCommand<string>((o) => ExcuteSwitch(o));
            this.CommandRestoreDefaultVolume = new RelayCommand(RestoreDefaultVolume);

            this.CommandSaveBasic = new RelayCommand(SaveBasic);
            this.CommandBootAutoRepair = new RelayCommand(BootAutoRepair);
            this.CommandSaveConfigInfo = new RelayCommand(SaveConfigInfo);

            this.CommandBTGetPIN = new RelayCommand(BTGetPIN);
            this.CommandBTSetPIN = new RelayCommand(BTSetPIN);

            this.CommandSaveSystemSet = new RelayCommand(SaveSystemSet);

            this.CommandAudioPlayInCall = new RelayCommand(() => AudioPlayInCall());
            this.CommandAudioStop = new RelayCommand(() => AudioStop());
            this.CommandInCallSelectFile = new RelayCommand(() => InCallSelectFile());
            this.CommandSaveOtherWebsocket = new RelayCommand(SaveOtherWebsocket);

            // Runs the same handler that CommandCheckSoundCard binds, once, when the view model is
            // created.
            CheckSoundCard();
        }
        /// <summary>
        /// The command properties below are assigned once in the constructor, and the view binds to
        /// them.
        /// </summary>
        public ICommand CommandLPXF
        {
            get;
            set;
        }

        public ICommand CommandSMSXF
        {
            get;
            set;
        }
        public ICommand CommandMicStart
        {
            get;
            set;
        }
        public ICommand CommandMicStop
        {
            get;
            set;
        }
        public ICommand CommandSIMXF
        {
            get; set;
        }
        public ICommand CommandSoftwareRepair
        {
            get; set;
        }
        /// <summary>
        /// 检查声卡
        /// </summary>
        public ICommand CommandCheckSoundCard
        {
            get;
            set;
        }
        /// <summary>
        /// 启动录音
        /// </summary>
        public ICommand CommandStartRecord
        {
            get;
            set;
        }
        /// <summary>
        /// 开启一个声卡录音
        /// </summary>
        public ICommand CommandStartRecordMono
        {
            get;
            set;
        }
        /// <summary>
        /// 停止录音
        /// </summary>
        public ICommand CommandStopRecord
        {
            get;
            set;
        }
        /// <summary>
        /// 播放录音的声音
        /// </summary>
        public ICommand CommandPlayAudio
        {
            get;
            set;
        }
        /// <summary>
        /// 停止播放声音
        /// </summary>
        public ICommand CommandStopAudio
        {
            get;
            set;
        }
        /// <summary>
        /// IMEI查询
        /// </summary>
        public ICommand CommandIMEISearch
        {
            get;
            set;
        }
        /// <summary>
        /// 当前设备SIM卡替换
        /// </summary>
        public ICommand CommandReplaceSIM
        {
            get;
            set;
        }
        public ICommand CommandWebSocketRepair
        {
            get;
            set;
        }
        public ICommand CommandDataBackUp
        {
            get;
            set;
        }
        public ICommand CommandDataReduction
        {
            get;
            set;
        }
        public ICommand CommandPowUp
        {
            get;
            set;
        }
        public ICommand CommandPowDown
        {
            get;
            set;
        }
        public ICommand CommandSelectFile
        {
            get;
            set;
        }
        public ICommand CommandCommUpdate
        {
            get;
            set;
        }
        public ICommand CommandTxtToExcel
        {
            get;
            set;
        }
        public ICommand CommandReadSwitch
        {
            get;
            set;
        }
        public ICommand CommandExcuteSwitch
        {
            get;
            set;
        }
        public ICommand CommandRestoreDefaultVolume
        {
            get;
            set;
        }
        public ICommand CommandSaveBasic
        {
            get;
            set;
        }
        public ICommand CommandBootAutoRepair
        {
            get;
            set;
        }
       
        public ICommand CommandSaveConfigInfo
        {
            get;
            set;
        }
        public ICommand CommandBTGetPIN
        {
            get;
            set;
        }
        public ICommand CommandBTSetPIN
        {
            get;
            set;
        }
        public ICommand CommandSaveSystemSet
        {
            get;
            set;
        }
        public ICommand CommandAudioStop
        {
            get;
            set;
        }
        public ICommand CommandAudioPlayInCall
        {
            get;
            set;
        }
        public ICommand CommandInCallSelectFile
        {
            get;
            set;
        }
        public ICommand CommandSaveOtherWebsocket
        {
            get;
            set;
        }
        /// <summary>
        /// 保存系统设置
        /// </summary>
        private void SaveSystemSet()
        {
            // Global.ConfigInfo is changed in place before it is persisted, so the running program
            // sees the new values even if writing them fails.
            try
            {
                Global.ConfigInfo.IsInCallAudioEnable = IsInCallAudioEnable;
                Global.ConfigInfo.InCallAudioFile = InCallAudioFile;
                Global.ConfigInfo.FMQInCallEnable = FMQInCallEnable;
                Global.ConfigInfo.InCallAudioDevice = InCallAudioDevice;
                Global.ConfigInfo.recorderrorreconnectdevice = RecordErrorNoRebootDeviceEnable;
                // The Boolean result is not checked here, so the success dialog appears whenever
                // no exception is thrown.
                Config.UpdateConfigSet(Global.ConfigInfo);

                DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 选择播放通话中声音的文件
        /// </summary>
        private void InCallSelectFile()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // The filter description comes from the resource strings, and only .mp3 and .wav
                // files are offered.
                openFileDialog.Filter = $"{CommonExcute.GetStringByName("yinpinwenjian")}|*.mp3;*.wav";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                if (openFileDialog.ShowDialog() == true)
                {
                    // Keeps the name up to its last dot. For example, "ring.tone.mp3" gives
                    // LastIndexOf('.') = 9 and a stored name of "ring.tone". The property is set
                    // before the copy, so it keeps the new name even if the copy fails.
                    InCallAudioFile = openFileDialog.SafeFileName.Substring(0, openFileDialog.SafeFileName.LastIndexOf('.'));//仅名字
                    // The relative path resolves against the process working directory. The copy
                    // has no extension, and AudioPlayInCall builds the same path.
                    string targetFilePath = $"SoftwareAudio\\{InCallAudioFile}";
                    // Overwrites an earlier copy with the same name. A missing SoftwareAudio
                    // folder throws, and the catch below logs the exception.
                    File.Copy(openFileDialog.FileName, targetFilePath, true);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void AudioStop()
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
        private void AudioPlayInCall()
        {
            try
            {
                // A blank name does nothing, so nothing plays until a file has been chosen or
                // loaded.
                if (!string.IsNullOrWhiteSpace(InCallAudioFile))
                {
                    CommonExcute.PlayAudio($"SoftwareAudio\\{InCallAudioFile}");
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 获取设备原蓝牙配对码
        /// </summary>
        private void BTGetPIN()
        {
            try
            {
                // The SDK allocates the result and returns its address through this pointer. The
                // pointer is read only when the call reports success.
                IntPtr p = IntPtr.Zero;
                CommonExcute.WriteLog($"Send GetBTPIN_Multi({Global.DeviceInfo.deviceName},IntPtr)");
                bool result = SmartPhoneBoxSDK.GetBTPIN_Multi(Global.DeviceInfo.deviceName, ref p);
                CommonExcute.WriteLog($"Return GetBTPIN_Multi {result}");
                if (result)
                {
                    // PtrToStructure copies the native data into a managed BTPIN, including its
                    // string, so the native block can be freed right after.
                    BTPIN pin = (BTPIN)Marshal.PtrToStructure(p, typeof(BTPIN));
                    // The block is released with the SDK's own Free because the SDK allocated it.
                    SmartPhoneBoxSDK.Free(p);
                    // On failure BtPin keeps its previous value, and no message is shown.
                    BtPin = pin.pin;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 设置设备配对码
        /// </summary>
        private void BTSetPIN()
        {
            try
            {
                // Only a non-blank value of exactly four characters is sent. The characters
                // themselves are not checked here.
                if (!string.IsNullOrWhiteSpace(BtPin) && BtPin.Length == 4)
                {
                    BTPIN pin = new BTPIN();
                    pin.pin = BtPin;
                    // The PIN structure is serialized into the log line before it is sent.
                    CommonExcute.WriteLog($"Send SetBTPIN_Multi({Global.DeviceInfo.deviceName},[{CommonExcute.ObjectToString(pin)}])");
                    bool result = SmartPhoneBoxSDK.SetBTPIN_Multi(Global.DeviceInfo.deviceName, pin);
                    CommonExcute.WriteLog($"Return SetBTPIN_Multi {result}");
                    if (result)
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
                    }
                    else
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                        return;
                    }
                }
                else
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("pinmazhinengshezhi4weishuzi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                    return;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// 蓝牙配对码
        /// </summary>
        public string BtPin
        {
            // Raising the change lets a value read by BTGetPIN appear in the bound field.
            get { return btPin; }
            set
            {
                btPin = value;
                this.RaisePropertyChanged("BtPin");
            }
        }
        string btPin;
        /// <summary>
        /// 保存功能配置信息
        /// </summary>
        private void SaveConfigInfo()
        {
            try
            {
                // The check must pass first. When cloud management is enabled, the check also
                // loads tempCloundManage, which is used below.
                if (SaveConfigInfoCheck())
                {
                    // Starts from a copy of the config field, so all settings other than the five
                    // set here keep their current values.
                    LocalConfig newInfo = new LocalConfig(config);
                    newInfo.CloudManageEnable = CloudManageEnable;
                    newInfo.CloudManageUserName = CloudManageUserName;
                    newInfo.CloudManagePassword = CloudManagePassword;
                    newInfo.BeforeDialCheckPin = BeforeDialCheckPin;
                    newInfo.ShowHmdEnable = ShowHmdEnable;
                    if (Config.UpdateConfigSet(newInfo))
                    {
                        // Publishes the cloud-manage row fetched during the check.
                        Global.TempCloudManage = tempCloundManage;
                        if (Global.TempCloudManage.IsEnable)
                        {
                            // Each connected device has its SIM PIN checked again against the
                            // cloud settings.
                            foreach (DeviceInfo info in Global.DeviceList)
                            {
                                CommonExcute.CheckCloudManageSIMPin(info);
                            }
                            // DHBSwitchSIMCount is text. For example, "3" turns automatic SIM
                            // switching on with a count of 3, and "0" turns it off with a count of
                            // 0. Non-numeric text throws FormatException, which is logged, and
                            // then no dialog appears.
                            if (!string.IsNullOrWhiteSpace(Global.TempCloudManage.DHBSwitchSIMCount))
                            {
                                Global.PeripheralStateInfo.autoswitchsimenable = Convert.ToInt32(Global.TempCloudManage.DHBSwitchSIMCount) > 0;
                                Global.PeripheralStateInfo.cbcallcountswitchsim = Convert.ToInt32(Global.TempCloudManage.DHBSwitchSIMCount);
                            }
                        }
                        // Dispatcher.Invoke runs the dialog on the UI thread and waits for it, so
                        // the handler also works when called off that thread.
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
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
        /// 检查保存基本配置
        /// </summary>
        private bool SaveConfigInfoCheck()
        {
            try
            {
                // With cloud management off, nothing is checked and the result is true.
                if (CloudManageEnable)
                {
                    if (string.IsNullOrWhiteSpace(CloudManageUserName) || string.IsNullOrWhiteSpace(CloudManagePassword))
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xushangyunzhanghaohuomimabunengweikong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Error);
                        }));
                        return false;
                    }
                    // Doubles backslashes and single quotes before the name is placed inside the
                    // quoted SQL literal. For example, a\b'c becomes a\\b''c.
                    string safeUserName = CloudManageUserName.Replace("\\", "\\\\").Replace("'", "''");
                    // Takes the first matching row, or null when no user has that name.
                    tempCloundManage = App.newEntityCommon.GetListBySQL<CloudManage>($"select * from cloudmanage where username = '{safeUserName}'")
                        .FirstOrDefault();
                    // A missing user and a wrong password show the same message. The password is
                    // compared as plain text against the stored value.
                    if (tempCloundManage == null || tempCloundManage.Password != CloudManagePassword)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xushangyunzhanghaohuomimacuowu"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Error);
                        }));
                        return false;
                    }
                    if (tempCloundManage != null)
                    {
                        // Records the account's IsUserClose flag before the enable and version
                        // checks, so it is stored even when those checks reject the save.
                        Global.CloudManageIsUserClose = tempCloundManage.IsUserClose;
                    }
                    if (!tempCloundManage.IsEnable)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xushangyunzhanghaoyijinyong"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Error);
                        }));
                        return false;
                    }
                    if (!string.IsNullOrWhiteSpace(tempCloundManage.MinVersion) && new Version(tempCloundManage.MinVersion) > Assembly.GetExecutingAssembly().GetName().Version)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("dangqianbanbdiyuxushangyunyaoqiuzuidibanbenqingshengjiruanjian"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OK, MessageType.Error);
                        }));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed query, is logged and treated as a failed check,
                // so nothing is saved.
                CommonExcute.WriteException(ex);
                return false;
            }
        }
        /// <summary>
        /// Boot修复
        /// </summary>
        private void BootAutoRepair()
        {
            try
            {
                CommonExcute.WriteLog("BootAutoRepair Start");
                // The vid and pid pair passed to GD32HIDIAP_OpenDevice selects the device to open.
                int vid = 0x28E9;
                int pid = 0x028B;
                bool result = false;
                CommonExcute.WriteLog($"Send GD32HIDIAP_OpenDevice({vid},{pid})");
                result = GDSDK.GD32HIDIAP_OpenDevice(vid, pid);
                CommonExcute.WriteLog("Return GD32HIDIAP_OpenDevice " + result);
                if (result)
                {
                    // A 16-byte buffer for the SDK to fill with the option bytes.
                    byte[] OptionBytes = new byte[16];
                    CommonExcute.WriteLog($"Send Send GD32HIDIAP_ReadOptionByte(OptionBytes)");
                    result = GDSDK.GD32HIDIAP_ReadOptionByte(OptionBytes);

                    CommonExcute.WriteLog($"Return GD32HIDIAP_ReadOptionByte " + result);
                    // The buffer is converted whatever ReadOptionByte returned. An empty result
                    // leads to the "no model read" message below.
                    string OptionBytesContent = SmartPhoneBoxSDK.GetBootContentByByte(OptionBytes);
                    if (!string.IsNullOrWhiteSpace(OptionBytesContent))
                    {
                        // Only the first two characters decide the model, compared in lower case.
                        // For example, "7B…" matches "7b".
                        OptionBytesContent = OptionBytesContent.Substring(0, 2);
                        if (OptionBytesContent.ToLower() == "7b")
                        {
                            // The selection is changed before LPXF runs and stays changed
                            // afterwards.
                            SelectedDeviceType = "EV785B";
                            LPXF();
                        }
                        else if (OptionBytesContent.ToLower() == "7c")
                        {
                            SelectedDeviceType = "EV785C";
                            LPXF();
                        }
                        else
                        {
                            DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufushibaimeiyouduqudaoshebeixinghao"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                        }
                    }
                    else
                    {
                        DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufushibaimeiyouduqudaoshebeixinghao"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                    }

                }
                else
                {
                    // Reached when the device cannot be opened, which gives a different message
                    // from a failed model read.
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("xiufushibaikenengbuzhichicixinghaoxiufu"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                }
                // Not logged when an exception ends the method early.
                CommonExcute.WriteLog("BootAutoRepair End");
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
      
        /// <summary>
        /// Returns the address of a weak GCHandle, not the object's memory. The handle does not
        /// keep the object alive, and the caller must release it with
        /// GCHandle.FromIntPtr(ptr).Free().
        /// </summary>
        public IntPtr getMemory(object o)
        {
            GCHandle h = GCHandle.Alloc(o, GCHandleType.WeakTrackResurrection);
            return GCHandle.ToIntPtr(h);
        }
        bool IsMicRunning = false;
        NAudio.Wave.WaveInEvent wavInsoundCheckRecord;
        NAudio.Wave.WaveInEvent recordWaveIn;
        NAudio.Wave.WaveFileWriter recordWaveFile;
        /// <summary>
        /// Set by SaveConfigInfoCheck and read by SaveConfigInfo right after.
        /// </summary>
        CloudManage tempCloundManage;
        StringBuilder simxfInfo;
        /// <summary>
        /// The base that SaveConfigInfo copies before overriding its cloud and dial fields.
        /// </summary>
        LocalConfig config;
        /// <summary>
        /// Visibility fields start collapsed, so their controls stay hidden until set.
        /// </summary>
        private System.Windows.Visibility operatorEnable = Visibility.Collapsed;
        private bool lpxfEnable;
        private ObservableCollection<MicrophoneSoundCardModel> soundCardList;
        private int voiceValue;
        private string selectedDeviceType;
        private ObservableCollection<string> deviceTypeList;
        private MicrophoneSoundCardModel selectedSoundCard;
        private ObservableCollection<SpeakerModel> speakerList;
        private SpeakerModel selectedSpeaker;
        private bool isRecordRun;
        /// <summary>
        /// All six switch labels start with the localized text for key "dakai".
        /// </summary>
        private string switch1Content = CommonExcute.GetStringByName("dakai");
        private string switch2Content = CommonExcute.GetStringByName("dakai");
        private string switch3Content = CommonExcute.GetStringByName("dakai");
        private string switch4Content = CommonExcute.GetStringByName("dakai");
        private string switch5Content = CommonExcute.GetStringByName("dakai");
        private string switch6Content = CommonExcute.GetStringByName("dakai");
        private string imei;
        private System.Windows.Visibility gsmEnable = Visibility.Collapsed;
        private System.Windows.Visibility cdmaEnable = Visibility.Collapsed;
        private System.Windows.Visibility cdma2000Enable = Visibility.Collapsed;
        private System.Windows.Visibility wcdmaEnable = Visibility.Collapsed;
        private System.Windows.Visibility lteEnable = Visibility.Collapsed;
        private System.Windows.Visibility netSelectEnable = Visibility.Collapsed;
        private string netContent;
        private bool autoNetCheck;
        private bool gsmCheck;
        private bool cdmaCheck;
        private bool cdma2000Check;
        private bool wcdmaCheck;
        private bool lteCheck;
        /// <summary>
        /// Starts empty rather than null, so bindings always see a collection.
        /// </summary>
        ObservableCollection<String> audioList = new ObservableCollection<string>();
        private string selectFileName;
        private bool open1Enable;
        private bool open2Enable;
        private bool open3Enable;
        private bool open4Enable;
        private bool open5Enable;
        private bool open6Enable;
        private bool close1Enable;
        private bool close2Enable;
        private bool close3Enable;
        private bool close4Enable;
        private bool close5Enable;
        private bool close6Enable;
        private int localValue;
        private int channelValue;
        private int localMaxValue;
        private int channelMaxValue;
        private bool volteEnable;
        private bool callReportEnable;
        private bool autoChangeCMDA;
        private bool cloudManageEnable;
        private string cloudManageUserName;
        private string cloudManagePassword;
        private bool beforeDialCheckPin;
        private bool showHmdEnable;
        private bool fmqInCallEnable;
        private string inCallAudioFile;
        private string inCallAudioDevice;
        private bool isInCallAudioEnable;
        private bool recordErrorNoRebootDeviceEnable;
        private bool otherWebsocketEnable;
        private string otherWebsocketIP;
        private int otherWebsocketPort;
    }
}
