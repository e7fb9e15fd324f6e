/*
 * Loads and saves one polling setting kept in the devicecyclic table: a Time value, a Count value
 * and a comma-joined list of device names. Init reads the table, falls back to 30 and 1 for blank
 * values, and builds one checkable entry for each device in Global.BasicDeviceList, checked when
 * its name is in the stored list. The select-all and clear-all commands set every entry's flag and
 * then republish the collection. Save checks Count, deletes all rows and inserts a single new row,
 * then closes _view if it is set. Each step logs exceptions through CommonExcute.WriteException
 * rather than throwing them on.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class PollingSetViewModel : ViewModelBase
    {
        /// <summary>
        /// Window that Save closes after a successful write; while it is null, Save writes but
        /// closes nothing.
        /// </summary>
        public PollingSetView _view;
        private int time;
        private int count;
        private ObservableCollection<SelectDeviceModel> selectedDeviceList;
        /// <summary>
        /// One device row for the view: DeviceName plus its check state. IsCheck raises no change
        /// event, so flags set in code reach the view only when the whole collection is replaced.
        /// </summary>
        public class SelectDeviceModel
        {
            public bool IsCheck { get; set; }

            public string DeviceName { get; set; }
        }
        public PollingSetViewModel()
        {
            CommandSave = new RelayCommand(() => Save());
            CommandSelectAll = new RelayCommand(() => SelectAll());
            CommandSelectUnAll = new RelayCommand(() => SelectUnAll());
        }

        public ICommand CommandSave { get; set; }
        public ICommand CommandSelectAll { get; set; }
        public ICommand CommandSelectUnAll { get; set; }
        public void Init()
        {
            try
            {
                // If the table holds several rows, the loop below overwrites on each pass, so the
                // last row read wins.
                DataTable dt = SQLiteCommon.GetDataTableBySql("select * from devicecyclic");
                string time = string.Empty;
                string count = string.Empty;
                List<string> deviceList = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    count = dr["count"].ToString();
                    time = dr["time"].ToString();
                    // An empty stored list splits to a single empty string, which matches only a
                    // device whose name is also empty.
                    deviceList = dr["devicelist"].ToString().Split(',').ToList();
                }
                // With no row at all, or blank columns, the defaults are Time 30 and Count 1.
                if (string.IsNullOrWhiteSpace(time))
                {
                    time = "30";
                }
                if (string.IsNullOrWhiteSpace(count))
                {
                    count = "1";
                }
                // Non-numeric text makes Convert.ToInt32 throw; the catch logs it and
                // SelectedDeviceList is not rebuilt.
                Time = Convert.ToInt32(time);
                Count = Convert.ToInt32(count);
                // This local hides the field of the same name; assigning it through the property
                // further down raises the change notification.
                ObservableCollection<SelectDeviceModel> selectedDeviceList = new ObservableCollection<SelectDeviceModel>();
                foreach (var item in Global.BasicDeviceList)
                {
                    SelectDeviceModel selectModel = new SelectDeviceModel();
                    selectModel.DeviceName = item.deviceName;
                    // Case-sensitive exact match. Stored "DevA,DevB" checks DevA and DevB and
                    // leaves every other device unchecked.
                    selectModel.IsCheck = deviceList.Any(t => t == selectModel.DeviceName);
                    selectedDeviceList.Add(selectModel);
                }
                SelectedDeviceList = selectedDeviceList;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public int Time
        {
            get
            {
                return time;
            }

            set
            {
                time = value;
                RaisePropertyChanged("Time");
            }
        }
        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
                RaisePropertyChanged("Count");
            }
        }
        /// <summary>
        /// Needs Init to have built the list; on a null list the loop throws and the exception is
        /// only logged.
        /// </summary>
        private void SelectAll()
        {
            try
            {
                foreach (var item in SelectedDeviceList)
                {
                    item.IsCheck = true;
                }
                // Wraps the same entries in a new collection so the binding sees a new instance
                // and re-reads each IsCheck.
                SelectedDeviceList = new ObservableCollection<SelectDeviceModel>(selectedDeviceList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        private void SelectUnAll()
        {
            try
            {
                foreach (var item in SelectedDeviceList)
                {
                    item.IsCheck = false;
                }
                SelectedDeviceList = new ObservableCollection<SelectDeviceModel>(selectedDeviceList);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        public ObservableCollection<SelectDeviceModel> SelectedDeviceList
        {
            get
            {
                return selectedDeviceList;
            }

            set
            {
                selectedDeviceList = value;
                RaisePropertyChanged("SelectedDeviceList");
            }
        }
        private void Save()
        {
            try
            {
                // Gathers checked names in list order and joins them with commas, e.g. checked A
                // and C gives "A,C".
                if (SaveCheck())
                {
                    List<string> lisdevice = new List<string>();
                    foreach (var item in SelectedDeviceList)
                    {
                        if (item.IsCheck)
                        {
                            lisdevice.Add(item.DeviceName);
                        }
                    }
                    string device = String.Join(",", lisdevice);
                    // Deleting first keeps the table at one row, which is the row Init reads back.
                    SQLiteCommon.ExecuteSql(string.Format("delete from devicecyclic"));
                    // Only the device text can hold quotes, so it alone has them doubled; Count
                    // and Time are integers.
                    SQLiteCommon.ExecuteSql(string.Format("insert into devicecyclic(count,devicelist,time) values('{0}','{1}','{2}')"
                        , Count.ToString(), device.Replace("'", "''"), Time.ToString()));
                    _view?.Close();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Rejects only a Count below 1; Time is not checked, so a Time of 0 passes.
        /// </summary>
        private bool SaveCheck()
        {
            try
            {
                var l_sel = SelectedDeviceList.Where(t => t.IsCheck).ToList();
                if(Count<1)
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("bodashuliangbunengxiaoyuyi"), CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
            return true;
        }
    }
}
