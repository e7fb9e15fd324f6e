/*
 * Builds a radio-button picker of phone numbers from phoneList and passes the chosen entry back to
 * the SelectPhone dialog. Init turns each PhoneListModel into a label panel and a radio-button
 * panel, kept in two parallel collections that the view binds through LeftControlList and
 * RightControlList, and Enter reads the checked button back out of RightControlList. Fill
 * phoneList before calling Init. Call Init before Enter, or Enter's loop over a null
 * RightControlList throws and the error is only logged.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.ViewModel
{
    public class SelectPhoneViewModel : ViewModelBase
    {
        public SelectPhone _view = new SelectPhone();
        /// <summary>
        /// Init reads these rows once, so rows added later do not show until Init runs again.
        /// </summary>
        public List<PhoneListModel> phoneList = new List<PhoneListModel>();  
        public SelectPhoneViewModel()
        {
            CommandEnter=new RelayCommand(Enter);
        }

        public ICommand CommandEnter { get; set; }

        private void Enter()
        {
            try
            {
                // Each right-hand item is a StackPanel whose first child is the radio button added
                // by Init, and the first checked one wins. If none is checked, selectPhoneNumber
                // keeps its previous value but the dialog still closes with true.
                foreach (StackPanel item in RightControlList)
                {
                    RadioButton radioButton = item.Children[0] as RadioButton;
                    if(radioButton.IsChecked==true)
                    {
                        // The button's Name holds the row's ColumnName, not the phone number shown
                        // as its Content.
                        _view.selectPhoneNumber=radioButton.Name;
                        break;
                    }
                }
                _view.DialogResult = true;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        public void Init()
        {
            ObservableCollection<object> leftList = new ObservableCollection<object>();
            ObservableCollection<object> rightList = new ObservableCollection<object>();
            foreach (PhoneListModel item in phoneList)
            {
                StackPanel textstack = new StackPanel();
                textstack.Height = 25;

                StackPanel rectstack = new StackPanel();
                rectstack.Height = 25;

                TextBlock tb1 = new TextBlock();
                tb1.VerticalAlignment = VerticalAlignment.Center;
                tb1.HorizontalAlignment = HorizontalAlignment.Right;
                tb1.Text = item.ColumnName + " :";

                RadioButton radioButton = new RadioButton();
                radioButton.Name =item.ColumnName;
                radioButton.GroupName = "phone";
                // Only the first row starts checked, and the shared group name "phone" allows one
                // checked button at a time.
                radioButton.IsChecked = phoneList.IndexOf(item)==0?true:false;
                radioButton.HorizontalAlignment = HorizontalAlignment.Left;
                radioButton.VerticalAlignment = VerticalAlignment.Center;
                radioButton.Content = item.PhoneNumber;
                radioButton.Cursor = Cursors.Hand;

                textstack.Children.Add(tb1);
                rectstack.Children.Add(radioButton);

                // Both lists get one entry per row at the same position, so labels and buttons
                // line up row by row.
                leftList.Add(textstack);
                rightList.Add(rectstack);
            }
            // Whole new collections are assigned so RaisePropertyChanged makes the view rebind.
            LeftControlList = leftList;
            RightControlList = rightList;
        }
        private ObservableCollection<object> leftControlList;
        public ObservableCollection<object> LeftControlList
        {
            get
            {
                return leftControlList;
            }
            set
            {
                leftControlList = value;
                RaisePropertyChanged("LeftControlList");
            }
        }

        private ObservableCollection<object> rightControlList;
        public ObservableCollection<object> RightControlList
        {
            get
            {
                return rightControlList;
            }
            set
            {
                rightControlList = value;
                RaisePropertyChanged("RightControlList");
            }
        }
    }
}
