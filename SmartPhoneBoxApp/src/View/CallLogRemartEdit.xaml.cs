using SmartPhoneBoxApp.Common;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// CallLogRemartEdit.xaml 的交互逻辑：编辑通话备注。传入通话记录时把备注写回该记录，否则由 remarkstr 取回
    /// </summary>
    public partial class CallLogRemartEdit : Window
    {
        /// <summary>
        /// 编辑后的备注
        /// </summary>
        public string remarkstr;
        private CallLogRecord callLog;

        /// <summary>
        /// Chains to the phone/remark constructor first, so callLog must not be null. The record is
        /// stored only after the window is built.
        /// </summary>
        public CallLogRemartEdit(CallLogRecord callLog) : this(callLog.displaynumber, callLog.remark)
        {
            this.callLog = callLog;
        }

        public CallLogRemartEdit(string phone, string remark)
        {
            InitializeComponent();
            txtPhone.Text = phone;
            txtRemark.Text = remark;
            LoadTemplate();
        }

        private void LoadTemplate()
        {
            try
            {
                // 备注模板只存在本地库
                DataTable dt = SQLiteCommon.GetDataTableBySql("select * from callremarktemplate");
                // Each template row contributes its value column. An empty table gives an empty
                // list.
                cmbTemplate.ItemsSource = dt.Rows.Cast<DataRow>().Select(t => t["value"].ToString()).ToList();
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the combo box keeps whatever items it had.
                CommonExcute.WriteException(ex);
            }
        }

        private void cmbTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 选中的模板追加到备注末尾
            if (cmbTemplate.SelectedItem is string value)
            {
                txtRemark.Text = txtRemark.Text + value + " ";
                // Clearing the selection lets the same template be picked again. The change event
                // this raises is ignored because the item is no longer a string.
                cmbTemplate.SelectedItem = null;
            }
        }

        private void TemplateButton_Click(object sender, RoutedEventArgs e)
        {
            new CallRemarkTempLate() { Owner = this }.ShowDialog();
            // Reloads after the template editor closes so added or edited templates show at once.
            LoadTemplate();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            remarkstr = txtRemark.Text;
            // Only the record-based constructor sets callLog. Otherwise callers read remarkstr
            // after DialogResult is true.
            if (callLog != null)
            {
                callLog.remark = remarkstr;
            }
            DialogResult = true;
        }
    }
}
