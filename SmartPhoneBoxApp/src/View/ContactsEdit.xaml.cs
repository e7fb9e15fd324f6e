/*
 * Code-behind for the contact edit dialog. Both constructors take the ContactsEditViewModel from
 * the DataContext that InitializeComponent sets up and give it a reference back to this window,
 * and the second also passes an edit type and contact id. The view model's Init runs on Loaded,
 * after those values are in place. A left-button press drags the window, and the cancel button
 * closes it.
 */
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ContactsEdit.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsEdit : Window
    {
        private ContactsEditViewModel viewModel;
        public ContactsEdit()
        {
            InitializeComponent();
            viewModel = DataContext as ContactsEditViewModel;
            viewModel.contactsEditForm = this;

            MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
        }

        /// <summary>
        /// When the caller passes only the edit type, id is 0.
        /// </summary>
        public ContactsEdit(EditType type, int id = 0)
        {
            InitializeComponent();
            viewModel = DataContext as ContactsEditViewModel;
            viewModel.type = type;
            viewModel.id = id;
            viewModel.contactsEditForm = this;

            MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.Init();
            }
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button has already been released, and the empty
                // catch ignores that.
                this.DragMove();
            }
            catch
            {
            }
        }
    }
}
