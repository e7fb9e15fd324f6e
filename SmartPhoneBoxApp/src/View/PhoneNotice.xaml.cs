using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// PhoneNotice.xaml 的交互逻辑：来电/去电弹窗，每台设备一个（Global.phoneNoticeList），各有自己的视图模型
    /// </summary>
    public partial class PhoneNotice : Window
    {
        /// <summary>
        /// 本窗口的视图模型，由 Global 填写号码、设备和通话状态
        /// </summary>
        public PhoneNoticeViewModel viewModel;
        /// <summary>
        /// 弹窗所属的设备
        /// </summary>
        public DeviceInfo deviceInfo;
        /// <summary>
        /// 窗口已显示且未关闭；CommonExcute.PhoneNoticePositionLoad 只排列打开的弹窗
        /// </summary>
        public bool IsOpen;

        public PhoneNotice()
        {
            InitializeComponent();
            // Each popup gets its own view model instead of one from XAML, so popups for different
            // devices stay separate.
            viewModel = new PhoneNoticeViewModel();
            this.DataContext = viewModel;
            // 靠屏幕工作区右侧，纵向位置由 PhoneNoticePositionLoad 排列
            this.Left = SystemParameters.WorkArea.Width - this.Width;
            // Starts at the bottom-right corner. A 1920x1040 work area and a 300x200 window give
            // Left 1620, Top 840.
            this.Top = SystemParameters.WorkArea.Height - this.Height;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before repositioning so this window is included in the layout.
            IsOpen = true;
            CommonExcute.PhoneNoticePositionLoad();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Cleared before repositioning so the remaining open popups are rearranged without
            // this one.
            IsOpen = false;
            viewModel.CallStop();
            CommonExcute.PhoneNoticePositionLoad();
        }
    }
}
