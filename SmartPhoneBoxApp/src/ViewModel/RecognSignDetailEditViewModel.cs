/*
 * Backs the dialog that edits one detail entry: a name with min and max text. Init copies the
 * fields from Model, or blanks them when Model is null. The Min and Max setters keep blank text or
 * text that CommonExcute.StringIsNumber accepts, and keep the old value for anything else. Save
 * requires a non-blank Name and then sets Form.DialogResult to true; the caller reads Name, Min
 * and Max back from this view model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Windows.Input;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.ViewModel
{
    public class RecognSignDetailEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Dialog window this view model belongs to; it must be set before Save runs, because
        /// setting its DialogResult is what closes the dialog.
        /// </summary>
        public RecognSignDetailEdit Form;
        /// <summary>
        /// Entry to show; null means a new entry. It is only read here, and the caller copies any
        /// edited values back into it.
        /// </summary>
        public RecognSignDetailModel Model;
        public RecognSignDetailEditViewModel()
        {
            CommandSave = new RelayCommand(() => Save());
        }

        public ICommand CommandSave { get; set; }
        public void Init()
        {
            try
            {
                if(Model!=null)
                {
                    Name = Model.name;
                    Min = Model.min;
                    Max = Model.max;
                }
                else
                {
                    Name = "";
                    Min = "";
                    Max = "";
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
                if (SaveCheck())
                {
                    // Setting DialogResult closes a window opened with ShowDialog and makes that
                    // call return true.
                    Form.DialogResult = true;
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
                // Only Name is required; blank Min or Max is accepted, and Min is not compared
                // with Max.
                if (string.IsNullOrWhiteSpace(Name))
                {
                    DialogWindow.ShowMessage(CommonExcute.GetStringByName("zhuangtaimingchengbunengweikong")
                        , CommonExcute.GetStringByName("cuowu"), System.Windows.MessageBoxButton.OK, MessageType.Error);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return false;
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string min;
        private string max;
        public string Min
        {
            get
            {
                return min;
            }

            set
            {
                // Text such as "abc" is dropped and min keeps its previous value; the change event
                // still fires so the view can re-read the kept value.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if(CommonExcute.StringIsNumber(value))
                    {
                        min = value;
                    }
                }
                else
                {
                    min = value;
                }
                RaisePropertyChanged("Min");
            }
        }
        public string Max
        {
            get
            {
                return max;
            }

            // Same rule as Min: blank or numeric text is kept, anything else leaves max unchanged.
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (CommonExcute.StringIsNumber(value))
                    {
                        max = value;
                    }
                }
                else
                {
                    max = value;
                }
                RaisePropertyChanged("Max");
            }
        }
    }
}
