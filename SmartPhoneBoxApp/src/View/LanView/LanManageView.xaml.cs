using SmartPhoneBoxApp.ViewModel.LanViewModel;

namespace SmartPhoneBoxApp.View.LanView
{
    /// <summary>
    /// LanManageView.xaml 的交互逻辑
    /// </summary>
    public partial class LanManageView : Infrastructure.NavigateUserControl
    {
        public LanManageView()
        {
            InitializeComponent();
            // 各管理页面由视图模型放入 PageControls
            if (DataContext is LanManageViewModel viewModel)
            {
                // Skipped when DataContext is not a LanManageViewModel, which leaves PageControls
                // unset.
                viewModel.PageControls = PageControls;
            }
        }
    }
}
