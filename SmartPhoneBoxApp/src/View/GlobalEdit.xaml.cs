using SmartPhoneBoxApp.Common;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// GlobalEdit.xaml 的交互逻辑：通用文本输入框，ShowDialog() 为 true 时由 content（及 isphonecolumn）取回输入
    /// </summary>
    public partial class GlobalEdit : Window
    {
        /// <summary>
        /// 输入的文本
        /// </summary>
        public string content;
        /// <summary>
        /// 自定义列是否为电话列（只在列编辑时显示）
        /// </summary>
        public bool isphonecolumn;
        /// <summary>
        /// 是否允许保存空内容
        /// </summary>
        public bool isnull;

        /// <summary>
        /// 新增分组
        /// </summary>
        public GlobalEdit() : this(CommonExcute.GetStringByName("tianjia"), CommonExcute.GetStringByName("fenzu"), string.Empty)
        {
        }

        /// <summary>
        /// 修改分组名称
        /// </summary>
        public GlobalEdit(string content) : this(CommonExcute.GetStringByName("xiugai"), CommonExcute.GetStringByName("fenzu"), content)
        {
        }

        /// <summary>
        /// 联系人自定义列：列名与是否电话列
        /// </summary>
        public GlobalEdit(string content, bool isphonecolumn) : this(CommonExcute.GetStringByName(string.IsNullOrEmpty(content) ? "tianjia" : "xiugai"), CommonExcute.GetStringByName("lie"), content)
        {
            // Only this constructor shows the phone-column checkbox.
            chkPhoneColumn.Visibility = Visibility.Visible;
            chkPhoneColumn.IsChecked = isphonecolumn;
        }

        /// <param name="title">窗口标题</param>
        /// <param name="label">输入项名称</param>
        /// <param name="content">初始文本</param>
        public GlobalEdit(string title, string label, string content)
        {
            // All other constructors end here, so controls exist before they set the checkbox.
            InitializeComponent();
            this.Title = title;
            txtLabel.Text = label;
            txtContent.Text = content;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace input keeps the dialog open unless the caller set isnull first.
            if (!isnull && string.IsNullOrWhiteSpace(txtContent.Text))
            {
                return;
            }
            // Stored untrimmed, exactly as typed.
            content = txtContent.Text;
            // Read from the checkbox in every mode, including when it is hidden.
            isphonecolumn = chkPhoneColumn.IsChecked == true;
            DialogResult = true;
        }
    }
}
