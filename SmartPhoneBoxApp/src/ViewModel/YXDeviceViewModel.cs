/*
 * Backs a settings page for dialing and phone-message options. Each time the page is navigated to,
 * Init copies values from Global.ConfigInfo into bindable properties; the Save command checks them
 * with SaveCheck, writes them back to Global.ConfigInfo, persists them through
 * Config.UpdateConfigSet and shows a confirmation. Setting the area code queries the
 * ZoneAeraSQLite city table and fills AeraContent, which validation requires and Save publishes to
 * Global.AeraContent. The other commands open a device-selection dialog, a management window, and
 * a file picker that copies an audio file into SoftwareAudio.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using SmartPhoneBoxApp.View;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SmartPhoneBoxApp.ViewModel
{
    public class YXDeviceViewModel : ViewModelBase, INavigate
    {
        public YXDeviceViewModel()
        {
            // Each handler catches and logs its own exceptions through
            // CommonExcute.WriteException, so a failed dialog, file copy or save is logged by the
            // handler instead of escaping to whatever invoked the command.
            CommandHmdManage = new RelayCommand(HmdManageExcute);
            CommandSave = new RelayCommand(Save);
            CommandSelectPhoneMessageFile = new RelayCommand(SelectPhoneMessageFile);
            CommandDialFirst = new RelayCommand(DialFirstExcute);
        }

        public ICommand CommandHmdManage { get; set; }

        public ICommand CommandSave { get; set; }

        public ICommand CommandSelectPhoneMessageFile { get; set; }

        public ICommand CommandDialFirst { get; set; }

        /// <summary>
        /// 上次勾选的设备，逗号分隔
        /// </summary>
        private string dialFirstDeviceList = string.Empty;

        /// <summary>
        /// 各设备的拨号前缀（dialfirst 表），由 SelectDeviceView 编辑
        /// </summary>
        private void DialFirstExcute()
        {
            try
            {
                // The locator's shared SelecteDeviceViewModel is reused, but a new
                // SelectDeviceView is built on each call, because a closed WPF window cannot be
                // shown again. Init seeds the dialog with the previous selection so it reopens
                // with that selection.
                SelecteDeviceViewModel selecteDeviceVM = ViewModelLocator.SelecteDeviceVM;
                selecteDeviceVM._view = new SelectDeviceView { DataContext = selecteDeviceVM, Owner = Application.Current.MainWindow };
                selecteDeviceVM.Init(dialFirstDeviceList);
                // Only a true dialog result takes the view's content back; cancelling leaves
                // dialFirstDeviceList as it was. Neither Save nor Init reads or writes this field,
                // so the selection carries over between dialogs within this instance but is not
                // persisted here.
                if (selecteDeviceVM._view.ShowDialog() == true)
                {
                    dialFirstDeviceList = selecteDeviceVM._view.content;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void SelectPhoneMessageFile()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = CommonExcute.GetStringByName("yinpinwenjian") + "|*.mp3;*.wav";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                if (openFileDialog.ShowDialog() == true)
                {
                    // The stored name drops the extension: picking greeting.wav gives
                    // PhoneMessageFileName "greeting" and a copy named SoftwareAudio\greeting. A
                    // name with no dot makes LastIndexOf return -1 and Substring throw; the catch
                    // logs it before either the property or the file is touched.
                    PhoneMessageFileName = openFileDialog.SafeFileName.Substring(0,openFileDialog.SafeFileName.LastIndexOf('.'));
                    // The path is relative, so the copy lands in SoftwareAudio under the process's
                    // current directory, which App creates at start; overwrite is on, so picking a
                    // file with the same base name replaces the earlier copy.
                    string destFileName = String.Format(@"{0}\{1}", "SoftwareAudio", PhoneMessageFileName);
                    System.IO.File.Copy(openFileDialog.FileName, destFileName, true);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void HmdManageExcute()
        {
            try
            {
                // A new window is created on every call and shown modally, so the command returns
                // only when it closes. No owner or data context is set here.
                SmartPhoneBoxApp.View.HmdManage dmi = new SmartPhoneBoxApp.View.HmdManage();
                dmi.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 呼叫前自动加0响应
        /// </summary>
        private bool dialAutoAddZeroEnable;

        public bool DialAutoAddZeroEnable
        {
            get
            {
                return dialAutoAddZeroEnable;
            }
            set
            {
                dialAutoAddZeroEnable = value;
                RaisePropertyChanged("DialAutoAddZeroEnable");
            }
        }

        private string dialAutoAddZeroAera;

        /// <summary>
        /// 本地区号
        /// </summary>
        public string DialAutoAddZeroAera
        {
            get
            {
                return dialAutoAddZeroAera;
            }
            set
            {
                dialAutoAddZeroAera = value;
                // A null or blank code skips the lookup and leaves AeraContent as it was, so an
                // earlier city name stays shown. SaveCheck still rejects the blank code while
                // auto-add-zero is enabled.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        // Single quotes are doubled before the value is placed in the SQL text.
                        // Only the first matching row's cname is used when several rows share the
                        // code.
                        string sql = string.Format("select * from city where careanum = '{0}'", value.Replace("'", "''"));
                        DataTable resTable = Global.ZoneAeraSQLite.GetDataTableBySql(sql);
                        if (resTable.Rows.Count > 0)
                        {
                            AeraContent = resTable.Rows[0]["cname"].ToString();
                        }
                        else
                        {
                            AeraContent = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed query is logged and handled like a missing match, so SaveCheck
                        // refuses to save while auto-add-zero is enabled.
                        CommonExcute.WriteException(ex);
                        AeraContent = string.Empty;
                    }
                }

                RaisePropertyChanged("DialAutoAddZeroAera");
            }
        }

        private string dialAutoAddZeroType;

        /// <summary>
        /// 呼叫前自动加零设置
        /// </summary>
        public string DialAutoAddZeroType
        {
            get
            {
                return dialAutoAddZeroType;
            }
            set
            {
                dialAutoAddZeroType = value;
                RaisePropertyChanged("DialAutoAddZeroType");
            }
        }

        private bool type1Enable;

        /// <summary>
        /// 类型1
        /// </summary>
        public bool Type1Enable
        {
            get
            {
                return type1Enable;
            }
            set
            {
                type1Enable = value;
                // Turning a flag on overwrites DialAutoAddZeroType with its own code. Turning it
                // off changes nothing, so the type keeps its last code even when all three flags
                // are false, and the flags never reset one another here.
                if (value)
                {
                    DialAutoAddZeroType = "1";
                }
                RaisePropertyChanged("Type1Enable");
            }
        }

        private bool type2Enable;

        /// <summary>
        /// 类型2
        /// </summary>
        public bool Type2Enable
        {
            get
            {
                return type2Enable;
            }
            set
            {
                type2Enable = value;
                // Same rule as Type1Enable, with the code "2".
                if (value)
                {
                    DialAutoAddZeroType = "2";
                }
                RaisePropertyChanged("Type2Enable");
            }
        }

        private bool type3Enable;

        /// <summary>
        /// 类型3
        /// </summary>
        public bool Type3Enable
        {
            get
            {
                return type3Enable;
            }
            set
            {
                type3Enable = value;
                // Same rule as Type1Enable, with the code "3".
                if (value)
                {
                    DialAutoAddZeroType = "3";
                }
                RaisePropertyChanged("Type3Enable");
            }
        }

        private string outLineNumber;

        /// <summary>
        /// 外线号
        /// </summary>
        public string OutLineNumber
        {
            get
            {
                return outLineNumber;
            }
            set
            {
                outLineNumber = value;
                RaisePropertyChanged("OutLineNumber");
            }
        }

        private int outLineWait;

        /// <summary>
        /// 外线前等待时长
        /// </summary>
        public int OutLineWait
        {
            get
            {
                return outLineWait;
            }
            set
            {
                outLineWait = value;
                RaisePropertyChanged("OutLineWait");
            }
        }

        private void Init()
        {
            try
            {
                // A missing nullable config flag loads as false.
                DialAutoAddZeroEnable = Global.ConfigInfo.DialAutoAddZeroEnable ?? false;
                // This assignment also runs the city lookup, which is how AeraContent is restored
                // when the page is entered.
                DialAutoAddZeroAera = Global.ConfigInfo.DialAutoAddZeroAera;
                DialAutoAddZeroType = Global.ConfigInfo.DialAutoAddZeroType;
                // The flags come from the loaded type and are not stored. For "2", Type1Enable and
                // Type3Enable become false and Type2Enable becomes true, and its setter writes "2"
                // again. Any other value leaves all three false but keeps the type string.
                Type1Enable = (DialAutoAddZeroType == "1");
                Type2Enable = (DialAutoAddZeroType == "2");
                Type3Enable = (DialAutoAddZeroType == "3");
                OutLineNumber = Global.ConfigInfo.OutLineNumber;
                DialFirstNumber = Global.ConfigInfo.DialFirstNumber;

                PhoneMessageEnable = Global.ConfigInfo.PhoneMessageEnable ?? false;
                PhoneMessageWaitTime = Global.ConfigInfo.PhoneMessageWaitTime;
                PhoneMessageFileName = Global.ConfigInfo.PhoneMessageFileName;
                PhoneMessageTime = Global.ConfigInfo.PhoneMessageTime;

                try
                {
                    // Config holds this value as text. Convert.ToInt32 turns null into 0, while a
                    // non-numeric string throws, and the empty catch then keeps the previous
                    // OutLineWait.
                    OutLineWait = Convert.ToInt32(Global.ConfigInfo.OutLineWait);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Save()
        {
            try
            {
                // Nothing reaches Global.ConfigInfo unless SaveCheck passes, so a rejected save
                // leaves both the in-memory config and the stored settings unchanged.
                if (SaveCheck())
                {
                    Global.ConfigInfo.DialAutoAddZeroEnable = DialAutoAddZeroEnable;
                    Global.ConfigInfo.DialAutoAddZeroAera = DialAutoAddZeroAera;
                    Global.ConfigInfo.DialAutoAddZeroType = DialAutoAddZeroType;
                    Global.ConfigInfo.OutLineNumber = OutLineNumber;
                    // Written back as text, the reverse of the conversion in Init.
                    Global.ConfigInfo.OutLineWait = OutLineWait.ToString();
                    Global.ConfigInfo.DialFirstNumber = DialFirstNumber;

                    Global.ConfigInfo.PhoneMessageEnable = PhoneMessageEnable;
                    Global.ConfigInfo.PhoneMessageWaitTime = PhoneMessageWaitTime;
                    Global.ConfigInfo.PhoneMessageFileName = PhoneMessageFileName;
                    Global.ConfigInfo.PhoneMessageTime = PhoneMessageTime;


                    // Persisting starts only after every field has been copied. If UpdateConfigSet
                    // throws, the catch also skips updating Global.AeraContent and the success
                    // message.
                    Config.UpdateConfigSet(Global.ConfigInfo);
                    Global.AeraContent = AeraContent;

                    System.Windows.Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
                    }));

                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private bool SaveCheck()
        {
            try
            {
                // Checks run in order and stop at the first failure, each showing one warning by
                // resource key: a blank area code, then an unrecognised one (AeraContent empty,
                // for example when the lookup found no row), then any blank phone-message field. A
                // feature that is switched off is not validated.
                if (DialAutoAddZeroEnable)
                {
                    if (string.IsNullOrWhiteSpace(DialAutoAddZeroAera))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("weishezhibendiquhao"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }));
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(AeraContent))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("quhaoweishibie"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }));
                        return false;
                    }
                }
                if (PhoneMessageEnable)
                {
                    if (string.IsNullOrWhiteSpace(PhoneMessageWaitTime) || string.IsNullOrWhiteSpace(PhoneMessageTime) || string.IsNullOrWhiteSpace(PhoneMessageFileName))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("liuyancanshushezhibuwanzheng"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                        }));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return true;
        }

        public bool OnNavigatedFrom()
        {
            // Returns true unconditionally, without checking for unsaved edits.
            return true;
        }

        public void OnNavigatedTo()
        {
            // Every visit reloads from Global.ConfigInfo, so edits that were never saved are
            // discarded.
            Init();
        }

        private string aeraContent;

        /// <summary>
        /// 区号内容
        /// </summary>
        public string AeraContent
        {
            get
            {
                return aeraContent;
            }
            set
            {
                // Also set indirectly by the DialAutoAddZeroAera lookup. Save copies this value to
                // Global.AeraContent.
                aeraContent = value;
                RaisePropertyChanged("AeraContent");
            }
        }

        private string dialFirstNumber;


        public string DialFirstNumber
        {
            get
            {
                return dialFirstNumber;
            }
            set
            {
                dialFirstNumber = value;
                RaisePropertyChanged("DialFirstNumber");
            }
        }

        private bool phoneMessageEnable;

        public bool PhoneMessageEnable 
        { 
            // Gates the phone-message checks in SaveCheck.
            get { return phoneMessageEnable; }
            set 
            { 
                phoneMessageEnable = value;
                RaisePropertyChanged("PhoneMessageEnable");
            } 
        }



        private string phoneMessageWaitTime;

        public string PhoneMessageWaitTime
        {
            get { return phoneMessageWaitTime; }
            set
            {
                // The stored value is whatever CommonExcute.PhoneNumberFilter returns, so reading
                // the property back may differ from what the view set. Values loaded in Init pass
                // through the same filter.
                phoneMessageWaitTime = CommonExcute.PhoneNumberFilter(value);
                RaisePropertyChanged("PhoneMessageWaitTime");
            }
        }


        private string phoneMessageFileName;
        public string PhoneMessageFileName
        {
            get { return phoneMessageFileName; }
            set
            {
                // Set from config in Init and from the file picker, where it receives the base
                // name without extension.
                phoneMessageFileName = value;
                RaisePropertyChanged("PhoneMessageFileName");
            }
        }

        private string phoneMessageTime;

        public string PhoneMessageTime
        {
            get { return phoneMessageTime; }
            set
            {
                // Filtered the same way as PhoneMessageWaitTime. SaveCheck requires a non-blank
                // result when phone messages are enabled.
                phoneMessageTime = CommonExcute.PhoneNumberFilter(value);
                RaisePropertyChanged("PhoneMessageTime");
            }
        }
    }

}
