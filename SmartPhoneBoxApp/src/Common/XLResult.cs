/*
 * Generic reply: string code, message and untyped data.
 */
namespace SmartPhoneBoxApp.Common
{
    public class XLResult
    {
        ///20000 成功
        ///40000 参数错误
        ///50010 任务已经运行了
        ///50020 任务已经停止运行了
        public string code { get; set; }

        ///成功或失败
        public string msg { get; set; }

        /// <summary>
        /// Object-typed; callers cast or convert it.
        /// </summary>
        public object data { get; set; }
    }
}
