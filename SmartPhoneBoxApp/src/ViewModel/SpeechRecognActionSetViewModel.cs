using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// 语音识别动作列表: the rows of speechrecognaction as Global.SpeechRegcognActionList holds
    /// them; adding and editing go through SpeechRecognActionEdit.
    /// </summary>
    public class SpeechRecognActionSetViewModel : ViewModelBase
    {
        private List<SpeechRegcognAction> speechRegcognActionList;
        private SpeechRegcognAction selectedSpeechRegcognAction;

        public SpeechRecognActionSetViewModel()
        {
            CommandAdd = new RelayCommand(Add);
            CommandEdit = new RelayCommand(Edit);
            CommandDelete = new RelayCommand(Delete);
            CommandClean = new RelayCommand(Clean);
        }

        public ICommand CommandAdd { get; set; }
        public ICommand CommandEdit { get; set; }
        public ICommand CommandDelete { get; set; }
        public ICommand CommandClean { get; set; }

        /// <summary>
        /// Reloads Global.SpeechRegcognActionList on a worker thread (InitSpeechRecognList reads
        /// the table only while the list is empty, so it is cleared first).
        /// </summary>
        public void Search()
        {
            Task.Factory.StartNew(() =>
            {
                // The null check covers a list that does not exist yet. InitSpeechRecognList only
                // reads the table while the list is empty, so the list must be cleared first.
                Global.SpeechRegcognActionList?.Clear();
                Global.InitSpeechRecognList();
                // The bound list is a new list object each time, so the binding sees a changed
                // value. The copy also stays intact when the next Search clears Global's list.
                SpeechRegcognActionList = new List<SpeechRegcognAction>(Global.SpeechRegcognActionList);
            });
        }

        private void Add()
        {
            // null opens the edit dialog for a new row instead of an existing one.
            OpenEdit(null);
        }

        public void Edit()
        {
            if (SelectedSpeechRegcognAction != null)
            {
                OpenEdit(SelectedSpeechRegcognAction);
            }
        }

        private void OpenEdit(SpeechRegcognAction model)
        {
            try
            {
                // Only a dialog that returns true reloads the list; cancelling leaves it as it is.
                // Owner keeps the dialog tied to the main window.
                if (new SpeechRecognActionEdit(model) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
                {
                    Search();
                }
            }
            catch (Exception ex)
            {
                // Failures from the dialog are logged and not passed on to the command.
                CommonExcute.WriteException(ex);
            }
        }

        private void Delete()
        {
            try
            {
                // Nothing happens without a selection, or when the prompt is cancelled.
                if (SelectedSpeechRegcognAction != null && DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchugaixiangma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Question) == MessageBoxResult.OK)
                {
                    SQLiteCommon.ExecuteSql("delete from speechrecognaction where id = @id", new SQLiteParameter("@id", SelectedSpeechRegcognAction.id));
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void Clean()
        {
            try
            {
                if (DialogWindow.ShowMessage(CommonExcute.GetStringByName("quedingshanchusuoyouxingma"), CommonExcute.GetStringByName("tishi"), MessageBoxButton.OKCancel, MessageType.Question) == MessageBoxResult.OK)
                {
                    // This has no where clause, so it removes every row of the table, and the
                    // reloaded list is then empty.
                    SQLiteCommon.ExecuteSql("delete from speechrecognaction");
                    Search();
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public List<SpeechRegcognAction> SpeechRegcognActionList
        {
            get { return speechRegcognActionList; }
            set
            {
                speechRegcognActionList = value;
                RaisePropertyChanged("SpeechRegcognActionList");
            }
        }

        public SpeechRegcognAction SelectedSpeechRegcognAction
        {
            get { return selectedSpeechRegcognAction; }
            set
            {
                selectedSpeechRegcognAction = value;
                RaisePropertyChanged("SelectedSpeechRegcognAction");
            }
        }
    }
}
