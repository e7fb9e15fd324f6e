// Stand-in for WpfUIKit (a WPF control kit, not served by any registry): the kind of a DialogWindow message.
namespace WpfUIKit.Controls
{
    public enum MessageType
    {
        Default,
        Info,
        Information = Info,
        Question,
        Warning,
        Error,
        ERROR = Error,
        Success
    }
}
