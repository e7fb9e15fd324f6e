using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// DialKeyBoard.xaml 的交互逻辑：拨号键盘，由 Global.DialKeyBoardForm 共用一个实例，只隐藏不关闭
    /// </summary>
    public partial class DialKeyBoard : Window
    {
        public DialKeyBoard()
        {
            InitializeComponent();
            // 号码键输入后视图模型把焦点交回号码框
            ((DialKeyBoardViewModel)this.DataContext).combobox = combobox;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Global.DialKeyBoardForm 只创建一次，关闭按钮改为隐藏
            e.Cancel = true;
            this.Hide();
            // Cleared together with Hide so the shared instance is shown again next time.
            Global.DialKeyBoardIsShow = false;
        }
    }
}
