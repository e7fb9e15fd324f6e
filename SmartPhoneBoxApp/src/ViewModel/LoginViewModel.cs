using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ZENVIVEL.Data;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View;
using static SmartPhoneBoxApp.Common.CommonExcute;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// View model for the login window. Login runs on a background task, so every dialog is shown
    /// through the Dispatcher and every property setter raises a change notification.
    /// </summary>
    public class LoginViewModel  : ViewModelBase
    {
        /// <summary>
        /// Must be set before a successful login, because Login sets its DialogResult on the UI
        /// thread.
        /// </summary>
        public Login LoginFrom;

        public LoginViewModel()
        {
            CommandLogin = new RelayCommand(()=>
            {
                Login();
            });

            CommandChangeLocal = new RelayCommand(() =>
            {
                ChangeLocal();
            });
        }

        public ICommand CommandLogin { set; get; }
        public ICommand CommandChangeLocal { set; get; }

        /// <summary>
        /// 网络修复程序
        /// </summary>
        void NetRepair()
        {
            // Runs on a background task. It listens on UDP port 9555 for a reply whose payload is
            // the FTP port as digits. The sender becomes the new IP, and it gives up after about
            // ten seconds.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IsBusy = true;
                    BusyContent = GetStringByName("lianjieshibai") + " " + GetStringByName("zhengzaixiufu");

                    //等待返回结果
                    bool isReturn = false;

                    //监听服务器返回的对应port端口
                    UdpClient udpclient = new UdpClient(9555);
                    // Starts null; Receive fills it with the sender's address.
                    IPEndPoint endPoint = null;

                    //接收时间设置为10S
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // Ten one-second ticks. For example, a = 4 shows "(5/10)" and a
                            // progress of 0.5. The countdown stops early once the receiver sets
                            // isReturn.
                            for (var a=0;a<10;a++)
                            {
                                Thread.Sleep(1000);

                                if(isReturn)
                                {
                                    return;
                                }

                                // Login's finally clears IsBusy after LoginCheck starts this
                                // repair, so the countdown turns the busy indicator back on.
                                if(!IsBusy)
                                {
                                    IsBusy = true;
                                }

                                BusyContent = GetStringByName("lianjieshibai") + " " + GetStringByName("zhengzaixiufu") + $"({a + 1}/{10})";
                                IndicateProgressValue = (double)(a + 1) / (double)10;
                            }

                            // Closing the client makes the pending Receive throw, which ends the
                            // receiver loop through its catch.
                            if (!isReturn)
                            {
                                udpclient.Close();
                                IsBusy = false;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi63"), GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteException(ex);
                        }
                    });

                    //等待返回结果
                    Task.Factory.StartNew(() =>
                    {
                        // Payloads that are not numeric are ignored and the wait continues. Any
                        // exception, including the one raised by Close, ends the loop.
                        while (true)
                        {
                            try
                            {
                                //接收UDP服务端发来的数据
                                byte[] receiveBytes = udpclient.Receive(ref endPoint);

                                //拿到对方端（server)的IP地址
                                string serverIp = endPoint.Address.ToString();

                                //转换为字符串(得到对方发来的端口号)
                                string portString = Encoding.UTF8.GetString(receiveBytes);

                                if(StringIsNumber(portString))
                                {
                                    //有返回，直接结束，不再判断返回时间了
                                    isReturn = true;
                                    // Closing frees port 9555, so a later repair round can bind it
                                    // again.
                                    udpclient.Close();

                                    //复制相关参数
                                    IP = serverIp;
                                    FtpPort = portString;

                                    IsBusy = false;

                                    // Retries with the discovered address. If that fails too,
                                    // LoginCheck can start another repair round.
                                    Login();
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteException(ex);
                                break;
                            }
                        }
                    });
                }
                catch(Exception ex)
                {
                    // Reached when, for example, port 9555 is already bound and the UdpClient
                    // constructor throws.
                    WriteException(ex);
                    IsBusy = false;
                }
            });
        }

        bool isBusy = false;
        /// <summary>
        /// 界面等待图标是否可见
        /// </summary>
        public bool IsBusy
        {
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
            get
            {
                return isBusy;
            }
        }

        string busyContent;
        /// <summary>
        /// 界面等待图标提示文本
        /// </summary>
        public string BusyContent
        {
            set
            {
                busyContent = value;
                RaisePropertyChanged("BusyContent");
            }
            get
            {
                return busyContent;
            }
        }

        double indicateProgressValue = 0;

        /// <summary>
        /// 界面等待图标进度条的值
        /// </summary>
        public double IndicateProgressValue
        {
            set
            {
                indicateProgressValue = value;
                RaisePropertyChanged("IndicateProgressValue");
            }
            get
            {
                return indicateProgressValue;
            }
        }

        /// <summary>
        /// 切换为单机版
        /// </summary>
        void ChangeLocal()
        {
            // Sets type to '0' on every lanconfig row, then starts a new process from the working
            // directory before exiting this one. The new instance only starts if the working
            // directory holds the executable.
            try
            {
                //更改数据库的连接方式
                SQLiteCommon.ExecuteSql($"update lanconfig set type = '0'");

                //重启系统
                System.Diagnostics.Process.Start(Environment.CurrentDirectory + @"\SmartPhoneBoxApp.exe");
                ExitSystem("LoginViewModel.ChangeLocal");
            }
            catch(Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// Loads saved settings from the first lanconfig row. An empty table throws at Rows[0] and
        /// is logged, leaving the fields unset.
        /// </summary>
        public void Init()
        {
            try
            {
                var lanconfig = SQLiteCommon.GetDataTableBySql("select * from lanconfig");

                var lanConfig = new LANConfig();
                lanConfig.ip = lanconfig.Rows[0]["ip"].ToString();
                lanConfig.port = lanconfig.Rows[0]["port"].ToString();
                lanConfig.username = lanconfig.Rows[0]["username"].ToString();
                lanConfig.password = lanconfig.Rows[0]["password"].ToString();
                lanConfig.type = lanconfig.Rows[0]["type"].ToString();
                lanConfig.ftpport = lanconfig.Rows[0]["ftpport"].ToString();

                IP = lanConfig.ip;
                Port = lanConfig.port;
                UserName = lanConfig.username;
                Password = lanConfig.password;
                // The stored password is already in hashed form, so making EPassword equal to
                // Password stops Login from hashing it a second time.
                EPassword = lanConfig.password;
                FtpPort = lanConfig.ftpport;
                // A non-blank stored password means it was saved last time, so the checkbox starts
                // ticked.
                IsSavePassword = !string.IsNullOrWhiteSpace(Password);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// 登录检测
        /// </summary>
        /// <returns></returns>
        bool LoginCheck()
        {
            // The checks run in a fixed order: required fields, database reachability, then FTP
            // login. Each failure either shows a message or starts NetRepair, and then returns
            // false. Dialogs go through the Dispatcher because this runs on Login's background
            // task.
            try
            {
                BusyContent = GetStringByName("zhengzaijiancha");

                if (string.IsNullOrWhiteSpace(IP) || string.IsNullOrWhiteSpace(Port))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi32"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                    });
                    return false;
                }

                // FtpPort must be numeric before Convert.ToInt32 below. A digit string too large
                // for an int still throws and lands in the outer catch.
                if(!StringIsNumber(FtpPort))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi40"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                    });
                    return false;
                }
                
                if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi33"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                    });
                    return false;
                }

                //判断能否连上服务器
                BusyContent = GetStringByName("zhengzailianjiefuwuqi");

                string connectedstring = $"server={IP};port={Port};database=SmartPhoneBoxDB;username=root;password=YOUR_DB_PASSWORD;charset=utf8;Allow User Variables=True;sqltype=mysql;";
                // Replaced on every attempt, even when the probe below fails.
                Global.LanDBCommon = new EntityCommon(connectedstring);

                try
                {
                    // A cheap probe query. Failure starts UDP discovery, which calls Login again
                    // once a server replies.
                    Global.LanDBCommon.GetDataTable("select 1");
                }
                catch (Exception ex)
                {
                    WriteException(ex);
                    WriteLog($"connectedstring = server={IP};port={Port};database=SmartPhoneBoxDB");
                    NetRepair();
                    return false;
                }

                //判断能否连上FTP
                Global.ftpCommon = new FTPCommon(IPAddress.Parse(IP), System.Convert.ToInt32(FtpPort), UserName, Global.SoftwareVersion);

                //登录FTP
                if (!Global.ftpCommon.Login())
                {
                    // When the FTP helper reports isRepair, discovery is retried instead of
                    // showing an error.
                    if(Global.ftpCommon.isRepair)
                    {
                        NetRepair();
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi41"), GetStringByName("cuowu"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Error);
                        });
                    }

                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        static string SqlText(string value)
        {
            // Doubles single quotes so the value fits inside a '...' literal, e.g. O'Neil becomes
            // O''Neil. Null stays null and interpolates as empty text.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 登录
        /// </summary>
        public void Login()
        {
            // Runs the whole login off the UI thread. The finally clears the busy indicator on
            // every path.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IsBusy = true;

                    if (LoginCheck())
                    {
                        // Hashes only a newly typed password. An unchanged stored value already
                        // equals the hash.
                        if(EPassword != Password)
                            EPassword = CommonExcute.MD5Encry(Password, "x");

                        //验证登录
                        BusyContent = GetStringByName("zhengzaidenglu");

                        var users = Global.LanDBCommon.GetList<User>();

                        // The user name match ignores case, and the first matching user wins.
                        if (users.Any(t => t.UserName.ToLower() == UserName.ToLower()))
                        {
                            var user = users.First(t => t.UserName.ToLower() == UserName.ToLower());

                            //将单引号等东西去掉
                            user.UserName = user.UserName.Replace(" ", "").Replace("'", "").Replace("`", "");

                            if (user.Password == EPassword)
                            {
                                if (user.IsEnable)
                                {
                                    // Saves the connection settings. The password column gets the
                                    // hash only when IsSavePassword is set; otherwise it is
                                    // emptied, and Init will leave the checkbox unticked next
                                    // time.
                                    SQLiteCommon.ExecuteSql($"update lanconfig set ip='{SqlText(IP)}',port='{SqlText(Port)}',username='{SqlText(UserName)}',password='{SqlText(IsSavePassword ? EPassword : "")}',ftpport = '{SqlText(FtpPort)}'");
                                    Global.LoginUser = user;
                                    Global.LANClientPara = Global.LanDBCommon.GetList<ClientPara>().FirstOrDefault();
                                    Global.LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff");

                                    //获取登录信息，如果没有记录则新增记录
                                    var loginInfo = Global.LanDBCommon.GetList<LoginInfo>().FirstOrDefault(t => t.userid == user.ID);

                                    if (loginInfo == null)
                                    {
                                        loginInfo = new LoginInfo();
                                        loginInfo.islogin = true;
                                        loginInfo.userid = user.ID;
                                        loginInfo.logintime = Global.LoginTime;

                                        //获取本机电脑的IP地址
                                        try
                                        {
                                            // Keeps addresses whose text has exactly four
                                            // dot-separated parts, so IPv6 addresses are skipped.
                                            // If the lookup throws, ip stays unset and the record
                                            // is still written.
                                            var ips = Dns.GetHostAddresses("").ToList().Where(t => t.ToString().Split('.').Count() == 4).ToList();
                                            loginInfo.ip = ips != null && ips.Count > 0 ? ips[0].ToString() : GetStringByName("weizhi");
                                        }
                                        catch
                                        {

                                        }
                                        Global.LanDBCommon.Insert(loginInfo);
                                    }
                                    else
                                    {
                                        loginInfo.islogin = true;
                                        loginInfo.logintime = Global.LoginTime;

                                        //获取本机电脑的IP地址
                                        try
                                        {
                                            var ips= Dns.GetHostAddresses("").ToList().Where(t => t.ToString().Split('.').Count() == 4).ToList();
                                            loginInfo.ip = ips != null && ips.Count > 0 ? ips[0].ToString() : GetStringByName("weizhi");
                                        }
                                        catch
                                        {

                                        }
                                        Global.LanDBCommon.Update(loginInfo);
                                    }


                                    //-------------------------------获取数据权限和操作权限从
                                    Global.UserAction = Global.LanDBCommon.GetList<Privilege>().FirstOrDefault(t => t.UserID == user.ID);

                                    var dataPrivielges = Global.LanDBCommon.GetList<DataPrivilege>();
                                    var dataPrivilege = dataPrivielges.FirstOrDefault(t => t.UserID == user.ID);
                                    List<string> members = new List<string>();
                                    

                                    // Member holds user IDs separated by commas.
                                    if (dataPrivilege!=null && !string.IsNullOrWhiteSpace(dataPrivilege.Member))
                                    {
                                        members = dataPrivilege.Member.Split(',').ToList();
                                    }

                                    // A group administrator also sees every other user in the same
                                    // group.
                                    if (user.GroupID > 0 && user.IsGroupAdmin)
                                    {
                                        var us = Global.LanDBCommon.GetListBySQL<User>($"select * from user where groupid = {user.GroupID} and id <> {user.ID}");

                                        foreach (var u in us)
                                        {
                                            members.Add(u.ID.ToString());
                                        }
                                    }

                                    if (members.Count > 0)
                                    {
                                        // Builds filter text for other queries. For example,
                                        // members ["3","7"] gives "userid = 3 or userid = 7" and
                                        // "a.userid = 3 or a.userid = 7".
                                        Global.UserMember = "userid = " + string.Join(" or userid = ", members);
                                        Global.DiyUserMember = "a.userid = " + string.Join(" or a.userid = ", members);
                                    }
                                    else
                                    {
                                        Global.UserMember = string.Empty;
                                    }

                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // Setting DialogResult closes the login dialog, which has
                                        // to happen on the UI thread.
                                        LoginFrom.DialogResult = true;
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi36"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                    });
                                }
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi35"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                WpfUIKit.Controls.DialogWindow.ShowMessage(GetStringByName("tishi37"), GetStringByName("tishi"), MessageBoxButton.OK, WpfUIKit.Controls.MessageType.Warning);
                            });
                        }
                    } 
                }
                catch (Exception ex)
                {
                    WriteException(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        bool isSavePassword = false;
        public bool IsSavePassword
        {
            set
            {
                isSavePassword = value;
                RaisePropertyChanged("IsSavePassword");
            }
            get
            {
                return isSavePassword;
            }
        }

        string ftpPort;
        public string FtpPort
        {
            set
            {
                ftpPort = value;
                RaisePropertyChanged("FtpPort");
            }
            get
            {
                return ftpPort;
            }
        }

        string ip;
        public string IP
        {
            set
            {
                ip = value;
                RaisePropertyChanged("IP");
            }
            get
            {
                return ip;
            }
        }

        string port;
        public string Port
        {
            set
            {
                port = value;
                RaisePropertyChanged("Port");
            }
            get
            {
                return port;
            }
        }

        string userName;
        public string UserName
        {
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
            get
            {
                return userName;
            }
        }

        string password;
        public string Password
        {
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
            get
            {
                return password;
            }
        }

        string ePassword;
        public string EPassword
        {
            set
            {
                ePassword = value;
                RaisePropertyChanged("EPassword");
            }
            get
            {
                return ePassword;
            }
        }
    }
}
