using SmartPhoneBoxApp.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SelectContactsGroup.xaml 的交互逻辑：选择联系人分组，ShowDialog() 为 true 时由 GroupID 取回
    /// </summary>
    public partial class SelectContactsGroup : Window
    {
        /// <summary>
        /// 选中分组的 id
        /// </summary>
        public int GroupID;

        public SelectContactsGroup()
        {
            InitializeComponent();
            try
            {
                List<ContactsGroup> list = new List<ContactsGroup>();
                string sql = "select * from contactsgroup";
                // Local mode reads SQLite; every other mode reads the LAN database.
                DataTable dt = (Global.ProgramType == PType.Local) ? SQLiteCommon.GetDataTableBySql(sql) : Global.LanDBCommon.GetDataTable(sql);
                foreach (DataRow item in dt.Rows)
                {
                    // 负 id 的分组不可选，"all" 显示为本地化名称
                    if (Convert.ToInt32(item["id"]) >= 0)
                    {
                        list.Add(new ContactsGroup
                        {
                            id = Convert.ToInt32(item["id"]),
                            name = item["name"].ToString() == "all" ? CommonExcute.GetStringByName("suoyou") : item["name"].ToString()
                        });
                    }
                }
                cmbGroup.ItemsSource = list;
                // With no selectable group nothing is selected, so OK cannot close the dialog.
                cmbGroup.SelectedIndex = list.Count > 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                // A failed query leaves the combo box empty; the exception is only logged.
                CommonExcute.WriteException(ex);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // With no group selected the dialog stays open and GroupID keeps its default of 0.
            if (cmbGroup.SelectedItem is ContactsGroup group)
            {
                GroupID = group.id;
                DialogResult = true;
            }
        }
    }
}
