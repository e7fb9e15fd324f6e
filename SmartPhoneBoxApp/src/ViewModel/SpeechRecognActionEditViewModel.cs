using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SmartPhoneBoxApp.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Edits one speech-recognition action. The view binds the fields of Action (a copy); Save
    /// replaces the stored row: the old one is deleted and the action inserted again through
    /// CommonExcute.InsertSpeechRegcognAction. Actions refer to each other by name
    /// (bindingname, GoTo), so the new id does not break them.
    /// </summary>
    public class SpeechRecognActionEditViewModel : ViewModelBase
    {
        /// <summary>
        /// The action to edit, or null for a new one; set by the window before Init.
        /// </summary>
        public SpeechRegcognAction Model;
        public Window Form;
        private SpeechRegcognAction action;
        private List<string> actionNameList;

        public SpeechRecognActionEditViewModel()
        {
            CommandSave = new RelayCommand(Save);
            CommandSelectAudio = new RelayCommand(SelectAudio);
        }

        public ICommand CommandSave { get; set; }
        public ICommand CommandSelectAudio { get; set; }

        public void Init()
        {
            Action = Model == null ? new SpeechRegcognAction() : new SpeechRegcognAction(Model);
            // Names the action can bind to or jump to: every other stored action.
            ActionNameList = Global.SpeechRegcognActionList.Where(t => Model == null || t.id != Model.id).Select(t => t.name).ToList();
        }

        private void Save()
        {
            try
            {
                if (ActionNameList.Contains(Action.name))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("yicunzai"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.OK, MessageType.Error);
                    return;
                }
                if (Model != null)
                {
                    SQLiteCommon.ExecuteSql("delete from speechrecognaction where id = @id", new SQLiteParameter("@id", Model.id));
                }
                CommonExcute.InsertSpeechRegcognAction(Action);
                Form.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 选择回复录音: the file is copied into SpeechRecognAction under its name without the
        /// extension, which is how audiofile is stored and played.
        /// </summary>
        private void SelectAudio()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = $"{CommonExcute.GetStringByName("yinpinwenjian")}|*.mp3;*.wav";
                openFileDialog.Title = CommonExcute.GetStringByName("xuanzewenjian");
                if (openFileDialog.ShowDialog() == true)
                {
                    string name = Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                    File.Copy(openFileDialog.FileName, $"SpeechRecognAction\\{name}", true);
                    Action = new SpeechRegcognAction(Action) { audiofile = name };
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public SpeechRegcognAction Action
        {
            get { return action; }
            set
            {
                action = value;
                RaisePropertyChanged("Action");
            }
        }

        public List<string> ActionNameList
        {
            get { return actionNameList; }
            set
            {
                actionNameList = value;
                RaisePropertyChanged("ActionNameList");
            }
        }
    }
}
