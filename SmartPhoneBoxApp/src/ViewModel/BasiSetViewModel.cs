using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 常规设置: edits a copy of the local config and writes it back with Config.UpdateConfigSet.
    /// The copy is taken again each time the page is shown, so edits not saved are dropped.
    /// </summary>
    public class BasiSetViewModel : ViewModelBase, INavigate
    {
        private LocalConfig configInfo;

        public BasiSetViewModel()
        {
            CommandSave = new RelayCommand(Save);
        }

        public ICommand CommandSave { get; set; }

        /// <summary>
        /// 配置副本，界面绑定其字段（如 ConfigInfo.RecordPath）
        /// </summary>
        public LocalConfig ConfigInfo
        {
            get { return configInfo; }
            set
            {
                configInfo = value;
                RaisePropertyChanged("ConfigInfo");
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            try
            {
                if (ConfigInfo != null && Config.UpdateConfigSet(new LocalConfig(ConfigInfo)))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunchenggong"), CommonExcute.GetStringByName("tishi"));
                }
                else
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("baocunshibai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Warning);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            ConfigInfo = new LocalConfig(Config.GetConfigSet());
        }
    }
}
