/*
 * A WPF dial-pad view model. Keypad buttons append characters to PhoneNumber, and during a
 * ringback or connected call each key is also sent to the device as a DTMF tone. Dial accepts only
 * digit strings; on a worker task it saves the number to the SQLite phonelog table, clears the
 * keypad and then dials. Answer and HangUp also run their device calls on worker tasks against the
 * shared Global.DeviceInfo. Init loads the call history into PhoneLogList, newest first, on the UI
 * thread, and runs again after every save.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ZENVIVEL.Data;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class DialKeyBoardViewModel : ViewModelBase
    {

        /// <summary>
        /// NumberInput gives focus to this combo box after each key press.
        /// </summary>
        public System.Windows.Controls.ComboBox combobox;
        public DialKeyBoardViewModel()
        {
            CommandNumberInput = new RelayCommand<string>(o => NumberInput(o));
            CommandDial = new RelayCommand(() => Dial());
            CommandHangUp = new RelayCommand(() => HangUp());
            CommandBackSpace = new RelayCommand(() => BackSpace());
            CommandAnswer = new RelayCommand(() => Answer());
            CommandSendSMS = new RelayCommand(() => SendSMS());
            // Init returns at once and the history arrives later from a worker task, so
            // PhoneLogList stays null until that load finishes.
            Init();
        }
        public System.Windows.Input.ICommand CommandNumberInput { get; set; }
        public System.Windows.Input.ICommand CommandDial { get; set; }
        public System.Windows.Input.ICommand CommandHangUp { get; set; }

        public System.Windows.Input.ICommand CommandBackSpace { get; set; }
        public System.Windows.Input.ICommand CommandAnswer { get; set; }

        public System.Windows.Input.ICommand CommandSendSMS { get; set; }
        private string phoneNumber;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged("PhoneNumber"); }
        }

        private ObservableCollection<string> phoneLogList;

        public ObservableCollection<string> PhoneLogList
        {
            get { return phoneLogList; }
            set { phoneLogList = value; RaisePropertyChanged("PhoneLogList"); }
        }

        #region 发送短信
        /// <summary>
        ///  发送短信
        /// </summary>
        private void SendSMS()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PhoneNumber))
                {
                    // A blank or whitespace number opens no window. Otherwise the SMS window opens
                    // modally over the main window for the typed number.
                    var smsInterface = Global.GetSMSModel(this.PhoneNumber, -1, "");
                    smsInterface.Owner = Application.Current.MainWindow;
                    smsInterface.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
        #endregion

        /// <summary>
        /// 通话中摘机
        /// </summary>
        private void Answer()
        {
            // The device call runs on a pool task so the UI does not wait for the hardware.
            _ = Task.Factory.StartNew(() =>
              {
                  CommonExcute.CommAnswer(Global.DeviceInfo);
              });
        }
        /// <summary>
        ///  点击拨打按钮
        /// </summary>
        public void Dial()
        {
            try
            {
                // If the number is blank or the device is not connected, nothing happens and no
                // message is shown.
                if (!string.IsNullOrWhiteSpace(PhoneNumber) && Global.IsDeviceConnected)
                {
                    // A number with any character outside 0-9 shows an error message instead of
                    // dialing. For example, "123*" is rejected.
                    if (PhoneNumberCheck(PhoneNumber))
                    {
                        // The checked number is copied before the task starts, so the dial still
                        // gets it once the keypad is emptied or changed.
                        string phone = PhoneNumber;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                //电话号码保存
                                AddPhoneLog();
                                // This is cleared only after AddPhoneLog, because AddPhoneLog
                                // reads PhoneNumber to decide what to save. The dial itself uses
                                // the copy taken earlier.
                                PhoneNumber = null;
                                CommonExcute.ManualDial(Global.DeviceInfo, phone);
                            }
                            catch (Exception ex)
                            {
                                CommonExcute.WriteException(ex);
                            }
                        });
                    }
                    else
                    {
                        _ = DialogWindow.ShowMessage(CommonExcute.GetStringByName("tishi28"), CommonExcute.GetStringByName("cuowu"));
                    }
                }

            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        ///  挂机操作
        /// </summary>
        private void HangUp()
        {
            _ = Task.Factory.StartNew(() =>
              {
                  try
                  {
                      CommonExcute.CommHangUp(Global.DeviceInfo);
                  }
                  catch (Exception ex)
                  {
                      CommonExcute.WriteException(ex);
                  }
              });
        }

        /// <summary>
        /// 点击回退
        /// </summary>
        private void BackSpace()
        {
            if (!string.IsNullOrWhiteSpace(PhoneNumber))
            {
                // Removes the last character, so "1234" becomes "123". A whitespace-only number is
                // left as it is.
                PhoneNumber = PhoneNumber.Substring(0, PhoneNumber.Length - 1);
            }
        }

        /// <summary>
        /// 点击号码键盘
        /// </summary>
        private void NumberInput(string input)
        {
            try
            {
                // Appending to a null number gives just the key, so null + "5" is "5".
                PhoneNumber = PhoneNumber + input;
                this.combobox.Focus();
                if (Global.IsDeviceConnected)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Tones are sent only while the call is ringing back or connected. In any
                        // other state the key only edits the number.
                        if (Global.DeviceInfo.deviceWorkState == DeivceWorkState.RINGBACK
                                    || Global.DeviceInfo.deviceWorkState == DeivceWorkState.CONNECTED)
                        {
                            // MT7688 devices take the tone over the websocket path. Other devices
                            // go through the native SDK, serialized by the shared
                            // RealTimeState.SDKLock.
                            if (Global.DeviceInfo.deviceType == DeviceType.MT7688)
                            {
                                WsCommonExcute.Ws_SendDTMF(input);
                            }
                            else
                            {
                                CommonExcute.DeviceUseFunctionInfoCheck(Global.DeviceInfo?.deviceName, 1);
                                lock (RealTimeState.SDKLock)
                                {
                                    CommonExcute.WriteLog(string.Format("Send SendDTMF_Multi({0},{1})", Global.DeviceInfo.deviceName, input));
                                    // Only the first character of the key string is sent, cast to
                                    // its byte code, so "#" is sent as 35.
                                    var result = SmartPhoneBoxSDK.SendDTMF_Multi(Global.DeviceInfo.deviceName, (byte)(input.ToCharArray()[0]));
                                    CommonExcute.WriteLog("Return SendDTMF_Multi " + result);
                                }
                            }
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
        /// 号码检查
        /// </summary>
        private bool PhoneNumberCheck(string phoneNumber)
        {
            try
            {
                // Returns true only if every character is a digit. An empty string passes, but
                // Dial has already rejected blanks. A null input throws, is logged and gives
                // false.
                char[] phone = phoneNumber.ToArray();
                for (int i = 0; i < phone.Length; i++)
                {
                    if (phone[i] < '0' || phone[i] > '9')
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Same scan as PhoneNumberCheck, but '*' and '#' are also allowed. It reads the backing
        /// field directly, so "12*#" passes.
        /// </summary>
        private bool DTMFCheck()
        {
            try
            {
                char[] phone = phoneNumber.ToArray();
                for (int i = 0; i < phone.Length; i++)
                {
                    if (((phone[i] < '0' || phone[i] > '9') && phone[i] != '*' && phone[i] != '#'))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 初始化电话号码
        /// </summary>
        private void Init()
        {
            Task.Factory.StartNew(() =>
              {
                  try
                  {
                      // The current number is captured before the reload. Afterwards it is kept
                      // only if it appears in the history; otherwise PhoneNumber becomes null.
                      var oldPhoneNumber = this.PhoneNumber;
                      #region 从数据库中取出之前拨打过的电话号码
                      // Rows come back in descending id order, so the most recently inserted
                      // number is first.
                      DataTable dataTable = SQLiteCommon.GetDataTableBySql($"select phone from phonelog order by id desc");
                      if (dataTable != null && dataTable.Rows.Count > 0)
                      {
                          ObservableCollection<string> tempPhoneList = new ObservableCollection<string>();
                          foreach (DataRow dr in dataTable.Rows)
                          {
                              tempPhoneList.Add(dr["phone"].ToString());
                          }
                          // The bound collection is replaced on the UI thread through the
                          // dispatcher, because this code runs on a worker task.
                          Application.Current.Dispatcher.Invoke(() =>
                          {
                              this.PhoneLogList = tempPhoneList;
                              this.PhoneNumber = this.PhoneLogList.FirstOrDefault(t => t == oldPhoneNumber);
                          });
                      }
                      else
                      {
                          Application.Current.Dispatcher.Invoke(() =>
                          {
                              // An empty or failed query gives an empty collection, not null.
                              this.PhoneLogList = new ObservableCollection<string>();
                          });
                      }
                      #endregion
                  }
                  catch (Exception ex)
                  {
                      CommonExcute.WriteException(ex);
                  }
              });
        }

        /// <summary>
        /// 增加电话记录
        /// </summary>
        private void AddPhoneLog()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(PhoneNumber))
                {
                    // The list is copied so entries can be removed while the bound collection is
                    // left untouched.
                    List<string> tempList = this.PhoneLogList.ToList();

                    // A number already in the history has all its rows deleted and is inserted
                    // again below. This gives it a new, higher id and moves it to the top.
                    if (this.PhoneLogList.Any(t => t == this.PhoneNumber))
                    {
                        // Single quotes are doubled for the SQL literal, so O'Neil is written as
                        // 'O''Neil'.
                        SQLiteCommon.ExecuteSql($"delete from phonelog where phone = '{this.PhoneNumber.Replace("'", "''")}'");
                        tempList.Remove(this.PhoneNumber);
                    }
                    // Every entry at index 2 or higher is deleted, keeping only the two newest
                    // other numbers. For history [A,B,C,D], dialing C removes C and leaves
                    // [A,B,D]. D is then deleted and C is inserted, so the reload gives [C,A,B].
                    foreach (string str in tempList)
                    {
                        if (tempList.IndexOf(str) > 1)
                        {
                            SQLiteCommon.ExecuteSql($"delete from phonelog where phone = '{str.Replace("'", "''")}'");
                        }
                    }
                    SQLiteCommon.ExecuteSql($"insert into phonelog(phone) values('{this.PhoneNumber.Replace("'", "''")}')");
                    // Reloads PhoneLogList from the table so the history shows the new order.
                    Init();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }
    }
}
