using SmartPhoneBoxApp.ViewModel;
using System.ComponentModel;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SMSInterface.xaml 的交互逻辑：与一个号码的短信会话，由 Global.GetSMSModel 共用一个实例，只隐藏不关闭
    /// </summary>
    public partial class SMSInterface : Window
    {
        private SMSInterfaceViewModel _viewModel;

        public SMSInterface()
        {
            InitializeComponent();
            _viewModel = this.DataContext as SMSInterfaceViewModel;
        }

        /// <summary>
        /// 切换到指定号码的会话
        /// </summary>
        public void Init(string phone, int userid, string ccid)
        {
            _viewModel.Phone = phone;
            _viewModel.userid = userid;
            _viewModel.ccid = ccid;
            // Phone, userid and ccid are set first so that InitMC41Channels and Init both see the
            // new conversation.
            _viewModel.InitMC41Channels();
            _viewModel.Init();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 视图模型只在窗口显示时加载记录
            _viewModel.IsShow = this.IsVisible;
            // A hidden window hands nothing over and loads nothing.
            if (this.IsVisible)
            {
                // 视图模型共用，显示时才交出本窗口的记录列表，加载后由它滚动到底部
                _viewModel.ControlList = ControlList;
                _viewModel.Init();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Global.GetSMSModel 重复使用本窗口，关闭改为隐藏
            e.Cancel = true;
            this.Hide();
        }
    }
}
