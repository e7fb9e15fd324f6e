using System.Windows;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// UserGroupEdit.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupEdit : Window
    {
        /// <summary>
        /// 输入的分组名称，ShowDialog() 返回 true 后由调用方读取
        /// </summary>
        public string groupName;

        /// <param name="name">原分组名称，新增时为 null</param>
        public UserGroupEdit(string name)
        {
            InitializeComponent();
            txtName.Text = name ?? string.Empty;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Blank input keeps the dialog open and leaves groupName unset.
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                return;
            }
            // Stored trimmed: "  Sales " becomes "Sales".
            groupName = txtName.Text.Trim();
            DialogResult = true;
        }
    }
}
