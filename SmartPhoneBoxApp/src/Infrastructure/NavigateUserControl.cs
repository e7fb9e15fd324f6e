using System.Windows.Controls;

namespace SmartPhoneBoxApp.Infrastructure
{
    /// <summary>
    /// 左侧菜单页面的基类；离开/进入页面由 MainViewModel 通过页面 DataContext 的 INavigate 通知
    /// </summary>
    public class NavigateUserControl : UserControl
    {
    }
}
