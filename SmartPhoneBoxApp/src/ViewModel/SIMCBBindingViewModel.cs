/*
 * Backs a dialog that pairs a SIM card entry with a phone-box device. Init looks up both entries
 * by device name in the global lists. The save command accepts the dialog only when both
 * selections are set. Each selection raises a change notification so bound controls follow it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Linq;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    public class SIMCBBindingViewModel : ViewModelBase
    {
       /// <summary>
       /// Save writes DialogResult through this reference, so it needs to be assigned before the
       /// save command runs; otherwise the resulting exception is only logged.
       /// </summary>
       public SIMCBBindingView _view;
        public SIMCBBindingViewModel()
        {
            CommandSave = new RelayCommand(Save);
        }
        public ICommand CommandSave
        {
            get;
            set;
        }
        public void Init(string simCBName,string deviceName)
        {
            try
            {
                // FirstOrDefault leaves the selection null when no name matches, which later makes
                // SaveCheck refuse the save.
                SelectedSIMCBName = Global.SIMCBList.FirstOrDefault(t => t.deviceName == simCBName);
                SelectedDeviceName = Global.BasicDeviceList.FirstOrDefault(t => t.deviceName == deviceName);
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
                if (SaveCheck())
                {
                    // Accepting the dialog reports success to whoever opened the view; when the
                    // check fails nothing happens and the dialog stays open.
                    _view.DialogResult = true;
                }
            }
            catch (Exception ex)
            {

                CommonExcute.WriteException(ex);
            }
        }
        /// <summary>
        /// Returns true only when both selections are non-null.
        /// </summary>
        private bool SaveCheck()
        {
            try
            {
                if (SelectedSIMCBName == null)
                {
                    return false;
                }
                if (SelectedDeviceName == null)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                CommonExcute.WriteException(ex);
            }
            return true;
        }
        /// <summary>
        /// 选中SIM卡
        /// </summary>
        DeviceInfo selectedSIMCBName;
        /// <summary>
        /// 选中SIM卡
        /// </summary>
        public DeviceInfo SelectedSIMCBName
        {
            get
            {
                return selectedSIMCBName;
            }

            set
            {
                selectedSIMCBName = value;
                // Notifying with the property name lets bound controls show a selection set in
                // code, such as by Init.
                this.RaisePropertyChanged("SelectedSIMCBName");
            }
        }
        /// <summary>
        /// 选中手机机箱
        /// </summary>
        DeviceInfo selectedDeviceName;
        public DeviceInfo SelectedDeviceName
        {
            get
            {
                return selectedDeviceName;
            }

            set
            {
                selectedDeviceName = value;
                this.RaisePropertyChanged("SelectedDeviceName");
            }
        }
    }
}
