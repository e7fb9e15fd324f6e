/*
 * Lets the user tick devices from Global.DeviceList and edit each device's dial prefix, which is
 * stored in the SQLite table dialfirst. Init builds a fresh SelectDeviceModel list from
 * Global.DeviceList, copies each device's prefix from Global.DialFirstList, and ticks the names
 * given in a comma-separated string. Edit writes a changed prefix to the database, reloads
 * Global.DialFirstList, and rebuilds the list from the current ticks. Save returns the ticked
 * names to SelectDeviceView as a comma-joined string and closes it with true. Init must run before
 * Save or Edit, since both read SelectDeviceList.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    public class SelecteDeviceViewModel:ViewModelBase
    {
        public SelectDeviceView _view = new SelectDeviceView();
        public string tempDeviceList = string.Empty;       
        public SelecteDeviceViewModel()
        {
            CommandEdit=new RelayCommand(Edit);
            CommandSave=new RelayCommand(Save);
        }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandSave { get; set; }
        /// <summary>
        /// Names follow Global.DeviceList order, not the order of the string given to Init, and
        /// with nothing ticked the result is an empty string.
        /// </summary>
        private void Save()
        {
            try
            {
                List<string> templist = new List<string>();
                foreach (SelectDeviceModel item in SelectDeviceList)
                {
                   if(item.IsCheck)
                   {
                       templist.Add(item.DeviceName);
                   }
                }
                _view.content = string.Join(",", templist);
                _view.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }

        }

        public void Edit()
        {
            try
            {
                // Nothing happens while no row is selected, including no rebuild of the list.
                if(SelectedSelectDevice!=null)
                {
                    // The edit dialog opens prefilled with the selected device's current prefix.
                    GlobalEdit edit = new GlobalEdit(CommonExcute.GetStringByName("bianji"), CommonExcute.GetStringByName("bohaoqianzhui"),SelectedSelectDevice.First);
                    edit.Owner = Application.Current.MainWindow;
                    edit.isnull = true;
                    if (edit.ShowDialog() == true)
                    {
                        string firstnum=edit.content;
                        firstnum = CommonExcute.GetNumberByString(firstnum);
                        // Single quotes are doubled so the values stay inside the SQL string
                        // literals built below, for example ab'c becomes ab''c.
                        string safeFirst = (firstnum ?? string.Empty).Replace("'", "''");
                        string safeDeviceName = (SelectedSelectDevice.DeviceName ?? string.Empty).Replace("'", "''");
                        string datasql = string.Empty;
                        // The cached Global.DialFirstList, not a query on the table, decides
                        // between update and insert for this device.
                        if (Global.DialFirstList.Any(t => t.devicename == SelectedSelectDevice.DeviceName))
                        {
                            datasql = string.Format("update dialfirst set first='{0}' where devicename = '{1}'", safeFirst, safeDeviceName);
                        }
                        else
                        {
                            datasql = string.Format("insert into dialfirst(devicename,first) values('{0}','{1}')", safeDeviceName, safeFirst);
                        }
                        // The write must come before the reload below so the cache sees the new
                        // value.
                        SQLiteCommon.ExecuteSql(datasql);
                        // The cache is reloaded before Init so the rebuilt list shows the new
                        // prefix.
                        Global.InitDialFirstList();
                    }
                    // Init creates new models, so the current ticks are passed back in to keep
                    // them. This rebuild also runs when the edit dialog is cancelled.
                    Init(string.Join(",", SelectDeviceList.Where(t => t.IsCheck).Select(t => t.DeviceName)));
                }     
               
            }
            catch(Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void Init(string DeviceList)
        {
            // The selection string the list was last built from; Edit rebuilds from the current ticks.
            tempDeviceList = DeviceList;
            List<SelectDeviceModel> templist = new List<SelectDeviceModel>();
            foreach (DeviceInfo item in Global.DeviceList)
            {
                SelectDeviceModel model = new SelectDeviceModel();
                model.DeviceName = item.deviceName;

                // If a device has several dialfirst rows, the last matching one in
                // Global.DialFirstList sets First.
                foreach(DialFirstModel dialmodel in Global.DialFirstList)
                {
                    if(dialmodel.devicename==item.deviceName)
                    {
                        model.First=dialmodel.first;
                    }
                }
                templist.Add(model);
            }

            // A null, empty or blank string leaves every device unticked. Otherwise names are
            // matched exactly after splitting on commas, with no trimming: "A,B" ticks devices A
            // and B, while "A, B" ticks only A.
            if(!string.IsNullOrWhiteSpace(DeviceList))
            {
                List<string> deviceList = DeviceList.Split(',').ToList();
                foreach (SelectDeviceModel item in templist)
                {
                    foreach (string device in deviceList)
                    {
                        if (device == item.DeviceName)
                        {
                            item.IsCheck = true;
                        }
                    }
                }
            }
            SelectDeviceList = new ObservableCollection<SelectDeviceModel>(templist);
        }

        private ObservableCollection<SelectDeviceModel> selectDeviceList;
        public ObservableCollection<SelectDeviceModel> SelectDeviceList
        {
            get
            {
                return selectDeviceList;
            }
            set
            {
                selectDeviceList = value;
                RaisePropertyChanged("SelectDeviceList");
            }
        }

        private SelectDeviceModel selectedSelectDevice;
        public SelectDeviceModel SelectedSelectDevice
        {
            get
            {
                return selectedSelectDevice;
            }
            set
            {
                selectedSelectDevice = value;
                RaisePropertyChanged("SelectedSelectDevice");
            }
        }
    }
}
