// Stand-in for WpfUIKit (a WPF control kit, not served by any registry): the base of the app's main window.
using System.Windows;

namespace WpfUIKit.Controls
{
    public class ModernWidow : Window
    {
    }
}
