namespace SmartPhoneBoxApp.Common
{
    public partial class ServerExcute
    {
    }
}
