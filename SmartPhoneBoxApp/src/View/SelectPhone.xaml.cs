using CommonServiceLocator;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.ViewModel;
using System.Collections.Generic;
using System.Windows;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// SelectPhone.xaml 的交互逻辑：联系人有多个号码时选择一个，ShowDialog() 为 true 时由 selectPhoneNumber 取回所选列名
    /// </summary>
    public partial class SelectPhone : Window
    {
        /// <summary>
        /// 选中号码所在的列名
        /// </summary>
        public string selectPhoneNumber;

        /// <summary>
        /// 不连接视图模型（SelectPhoneViewModel 构造时用它作初值）
        /// </summary>
        public SelectPhone()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout through the parameterless constructor first.
        /// </summary>
        public SelectPhone(List<PhoneListModel> phoneList) : this()
        {
            // Here the view model comes from the service locator, not the XAML, and becomes
            // DataContext only after Init has run.
            SelectPhoneViewModel viewModel = ServiceLocator.Current.GetInstance<SelectPhoneViewModel>();
            viewModel._view = this;
            viewModel.phoneList = phoneList;
            viewModel.Init();
            this.DataContext = viewModel;
        }
    }
}
