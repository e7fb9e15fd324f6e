using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.View;
using ZENVIVEL.Data;

namespace SmartPhoneBoxApp
{
    /// <summary>
    /// App.xaml 的交互逻辑：单实例、本地数据库、网络版登录，然后打开主窗口
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public static MainWindow main;

        /// <summary>
        /// 只允许运行一个程序，CommonExcute.ExitSystem 退出时释放
        /// </summary>
        public static Mutex mutex;

        /// <summary>
        /// 当前选中的菜单序号
        /// </summary>
        public static int SelectedPage;

        /// <summary>
        /// 升级/激活数据库（App.config 的 EntityCommon 连接串）
        /// </summary>
        public static EntityCommon entityCommon;

        /// <summary>
        /// 云管理数据库（App.config 的 NewEntityCommon 连接串）
        /// </summary>
        public static EntityCommon newEntityCommon;

        /// <summary>
        /// Startup order matters: the single-instance check runs first, then folders and the local
        /// database, then the LAN login, and only then the main window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //切换单机版/切换用户会先启动新进程再退出旧进程，所以等旧进程放开互斥量
            mutex = new Mutex(false, "SmartPhoneBoxApp");
            // An AbandonedMutexException still gives this process ownership, so the empty catch
            // lets startup go on as the owner.
            try
            {
                // If the previous process has not released the mutex within 5 seconds, this
                // instance shuts down instead of running beside it.
                if (!mutex.WaitOne(TimeSpan.FromSeconds(5)))
                {
                    Shutdown();
                    return;
                }
            }
            catch (AbandonedMutexException)
            {
            }

            //数据库、图标等文件都按相对路径读取
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // These resolve against the base directory set just above; CreateDirectory leaves
            // existing folders alone.
            Directory.CreateDirectory("SpeechRecognAction");
            Directory.CreateDirectory("EmalFile");
            Directory.CreateDirectory("SoftwareAudio");
            //本地库在 我的文档\SmartPhoneBoxApp.db（自助修复的备份/还原也用这个位置），由 CheckSQLiteDB 连接
            Config.CheckSQLiteDB(false);
            // Either field is null when its connection string is missing or blank, or when
            // construction throws.
            entityCommon = CreateEntityCommon("EntityCommon");
            newEntityCommon = CreateEntityCommon("NewEntityCommon");

            //lanconfig.type = '1' 为网络版，需先登录
            var lanconfig = SQLiteCommon.GetDataTableBySql("select type from lanconfig");
            // No row, a null table, or any type other than "1" falls back to Local.
            Global.ProgramType = lanconfig?.Rows.Count > 0 && lanconfig.Rows[0]["type"].ToString() == "1" ? PType.LAN : PType.Local;
            // Cancelling or closing the login dialog returns false or null, and both exit.
            if (Global.ProgramType == PType.LAN && new Login().ShowDialog() != true)
            {
                CommonExcute.ExitSystem("App.Login");
                return;
            }

            main = new MainWindow();
            MainWindow = main;
            // Closing the main window ends the application only from this point on.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            main.Show();
        }

        /// <summary>
        /// 按 App.config 中的连接串创建数据库访问对象，未配置时为空
        /// </summary>
        static EntityCommon CreateEntityCommon(string name)
        {
            try
            {
                string connectionString = ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
                // A blank connection string gives null rather than an object that cannot connect.
                return string.IsNullOrWhiteSpace(connectionString) ? null : new EntityCommon(connectionString);
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
                return null;
            }
        }
    }
}
