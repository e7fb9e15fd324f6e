/*
 * Update window that passes an update type to its view model, prepares the update information once
 * loaded, and starts the update at once when it was opened for an automatic update. Cancel closes
 * it, and dragging with the left button moves it.
 */
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// UpdatePage.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePage : Window
    {
        private UpdatePageViewModel _viewModel;
        private bool isAutoUpdate;

        public UpdatePage(bool isAutoUpdate,int type)
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
            _viewModel = this.DataContext as UpdatePageViewModel;
            this.isAutoUpdate = isAutoUpdate;
            // The type is stored before the window loads, so it is set by the time
            // InitUpdateInfoModel runs.
            _viewModel.type = type;
        }

        #region 事件处理

        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The update information is prepared before StartUpdate, so an automatic update starts
            // with it in place. Without the auto flag the window only shows the information.
            _viewModel.InitUpdateInfoModel();

            if (isAutoUpdate)
            {
                _viewModel.StartUpdate(0);
            }
        }

        #endregion

    }
}
