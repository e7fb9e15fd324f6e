/*
 * Declares a pair of navigation hooks, one for leaving a page that returns a bool and one for
 * arriving.
 */
namespace SmartPhoneBoxApp.Infrastructure
{
    /// <summary>
    /// 暂未使用
    /// </summary>
    interface INavigate
    {
        bool OnNavigatedFrom();
        void OnNavigatedTo();
    }
}
