using SmartPhoneBoxApp.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SelectDeviceView.xaml 的交互逻辑：勾选设备并编辑拨号前缀，ShowDialog() 为 true 时由 content 取回逗号分隔的设备名
    /// </summary>
    public partial class SelectDeviceView : Window
    {
        /// <summary>
        /// 勾选的设备名，逗号分隔
        /// </summary>
        public string content;

        /// <summary>
        /// 不连接视图模型（SelecteDeviceViewModel 构造时用它作初值）
        /// </summary>
        public SelectDeviceView()
        {
            InitializeComponent();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as SelecteDeviceViewModel)?.Edit();
        }
    }
}
