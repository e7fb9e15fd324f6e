/*
 * Backs a window that lists recognition signs, with four commands to clear all signs or to add,
 * edit or delete one; each command wraps its work in a try that logs any exception through
 * CommonExcute.WriteException. Add and Edit hide the window held in Form while a modal
 * RecognSignEdit dialog runs, then show it again. Clean and Delete ask for OK before running SQL
 * against the recognsign and recognsigndetails tables. Every action ends in Search, which reloads
 * Global's lists and republishes them through RecognSignList.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WpfUIKit.Controls;
namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Lists all recognition signs and opens the editor for adding or changing one.
    /// </summary>
    public class RecognSignSetViewModel : ViewModelBase
    {
        /// <summary>
        /// This public field is set from outside. If it is left null, Add and Edit throw at Hide,
        /// log the exception and never open the editor.
        /// </summary>
        public RecognSignSet Form;
        public RecognSignSetViewModel()
        {
            // None of the commands has a CanExecute check, so all of them stay enabled. Edit and
            // Delete instead do nothing when no sign is selected.
            CommandEdit = new RelayCommand(() => Edit());
            CommandDelete = new RelayCommand(() => Delete());
            CommandAdd = new RelayCommand(() => Add());
            CommandClean = new RelayCommand(() => Clean());

        }

        public ICommand CommandEdit { get; set; }
        public ICommand CommandDelete { get; set; }

        public ICommand CommandAdd { get; set; }
        public ICommand CommandClean { get; set; }

        private void Clean()
        {
            try
            {
                var result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchusuoyouxingma")
                   , CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, MessageType.Question);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    // Signs and their conditions are removed in separate statements, so no
                    // condition rows remain once a sign is gone.
                    SQLiteCommon.ExecuteSql("delete from recognsign");
                    SQLiteCommon.ExecuteSql("delete from recognsigndetails");
                    // Search runs only after both deletes return. An exception from either delete
                    // skips the reload and goes to the log.
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Add()
        {
            try
            {
                // Unlike Edit, this needs no selection and passes null to the editor in place of
                // an existing sign.
                RecognSignEdit form = new RecognSignEdit(null);
                form.Owner = System.Windows.Application.Current.MainWindow;
                // This window is hidden while the modal editor is open and shown again afterwards.
                // The list is reloaded whether or not the editor saved.
                Form.Hide();
                form.ShowDialog();
                Form.Show();
                Search();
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
                if (SelectedRecognSign != null)
                {
                    // The selected model itself is passed to the editor. Search does not clear
                    // SelectedRecognSign, so it still refers to this model after the reload.
                    RecognSignEdit form = new RecognSignEdit(SelectedRecognSign);
                    form.Owner = System.Windows.Application.Current.MainWindow;
                    Form.Hide();
                    form.ShowDialog();
                    Form.Show();
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Delete()
        {
            try
            {
                if (SelectedRecognSign != null)
                {
                    var result = DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma")
                       , CommonExcute.GetStringByName("tishi"), System.Windows.MessageBoxButton.OKCancel, MessageType.Question);
                    if (result == System.Windows.MessageBoxResult.OK)
                    {
                        // The sign row is matched on id and its condition rows on signid, and both
                        // values come from the selected model's id.
                        SQLiteCommon.ExecuteSql(string.Format("delete from recognsign where id = {0}", SelectedRecognSign.id));
                        SQLiteCommon.ExecuteSql(string.Format("delete from recognsigndetails where signid = {0}", SelectedRecognSign.id));
                        Search();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// Reloads on a worker thread. RecognSignList receives the same list instance as
        /// Global.RecognSignList, and its change event is raised from that worker thread, not the
        /// UI thread.
        /// </summary>
        public void Search()
        {
            // The task is not awaited, so Search returns at once. An exception thrown inside it
            // does not reach the callers' catch blocks or the log.
            Task.Factory.StartNew(() =>
            {
                Global.InitRecognSign();
                Global.InitRecognSignDetail();
                RecognSignList = Global.RecognSignList;
            });
        }

        private RecognSignModel selectedRecognSign;

        public RecognSignModel SelectedRecognSign
        {
            get
            {
                return selectedRecognSign;
            }

            set
            {
                selectedRecognSign = value;
                // Notification is raised on every set, including null or the model that is already
                // selected.
                RaisePropertyChanged("SelectedRecognSign");
            }
        }
        private List<RecognSignModel> recognSignList;

        public List<RecognSignModel> RecognSignList
        {
            get
            {
                return recognSignList;
            }

            set
            {
                recognSignList = value;
                // List<T> raises no change events of its own, so bound views refresh only through
                // this notification. It fires even when the same instance is assigned again.
                RaisePropertyChanged("RecognSignList");
            }
        }
    }
}
