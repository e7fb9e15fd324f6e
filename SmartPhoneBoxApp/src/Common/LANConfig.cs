/*
 * Network storage settings: address, port, account and a type switch, with a separate FTP port.
 */
namespace SmartPhoneBoxApp.Common
{
    public class LANConfig
    {
        public string ip;
        public string port;
        /// <summary>
        /// 文件存取账号
        /// </summary>
        public string username;
        public string password;
        /// <summary>
        /// 1FTP存取 其他值用硬盘存取
        /// </summary>
        public string type;
        public string ftpport;
    }
}
