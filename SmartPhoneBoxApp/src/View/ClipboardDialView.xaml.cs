using SmartPhoneBoxApp.Common;
using System;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ClipboardDialView.xaml 的交互逻辑：复制到剪贴板的号码旁弹出的拨号小窗（Global.ClipboardUpdate）
    /// </summary>
    public partial class ClipboardDialView : Window
    {
        private string phone;

        /// <summary>
        /// 从剪贴板取出的号码
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                // The setter also writes the text box, so Phone must be set after construction.
                txtPhone.Text = value;
            }
        }

        public ClipboardDialView()
        {
            InitializeComponent();
        }

        private void DialButton_Click(object sender, RoutedEventArgs e)
        {
            // Dials from the device in Global.DeviceInfo using the stored Phone, not the text box.
            CommonExcute.ManualDial(Global.DeviceInfo, Phone);
            Close();
        }

        private void SMSButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes first, then shows the modal SMS window owned by the main window instead of
            // this one.
            Close();
            SMSInterface sms = Global.GetSMSModel(Phone, -1, "");
            sms.Owner = Application.Current.MainWindow;
            sms.ShowDialog();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // 点到别处即关闭
            if (this.IsLoaded)
            {
                Close();
            }
        }
    }
}
