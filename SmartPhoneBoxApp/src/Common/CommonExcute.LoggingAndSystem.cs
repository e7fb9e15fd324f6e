using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 所有成员都是静态的，所以 CommonExcute 为静态类，ToDataTable、ObjectToString 可按扩展方法调用
    /// （WriteException 另有 ExceptionExtension：using static 导入不了扩展方法的简单名调用）
    /// </summary>
    public static partial class CommonExcute
    {
        #region 字段与锁

        private static readonly object GetAudioPIDLock = new object();
        private static readonly object GetPidVidLock = new object();
        private static readonly object CheckReplayLock = new object();
        /// <summary>
        /// Guards the IsReadCallNumber check in LoadCallNumberList.
        /// </summary>
        private static readonly object ReadCallNumberLock = new object();

        /// <summary>
        /// 号码列表是否正在读取
        /// </summary>
        private static bool IsReadCallNumber;

        /// <summary>
        /// 换卡前的CCID
        /// </summary>
        private static string lastCCID;

        private static string email163Password;
        private static string emailhostPassword;

        /// <summary>
        /// 本地 WebSocket 服务（端口取自设置）
        /// </summary>
        private static readonly ServerExcute server = new ServerExcute();

        /// <summary>
        /// 声卡PID后两位的候选值，按顺序取第一个未被占用的
        /// </summary>
        private static readonly List<string> SystemPID = Enumerable.Range(0, 256).Select(t => t.ToString("X2")).ToList();

        /// <summary>
        /// 运营商允许的网络制式（nwscanmode）
        /// </summary>
        private static readonly List<KeyValueInfo> OperatorNetList = new List<KeyValueInfo>
        {
            new KeyValueInfo { key = "CHINA MOBILE", value = "0,1,4,3" },
            new KeyValueInfo { key = "CHN-CT", value = "0,6,8,3" },
            new KeyValueInfo { key = "CHN-UNICOM", value = "0,1,2,3" },
        };

        #endregion

        #region 日志

        /// <summary>
        /// 记录异常到日志
        /// </summary>
        public static void WriteException(Exception ex, LogMsg logMsg = null, [CallerMemberName] string memberName = "")
        {
            // A null logMsg leaves the middle slot empty. The exception's full ToString, with
            // type, message and stack, comes last.
            WriteLog(string.Format("Exception [{0}]{1} {2}", memberName, logMsg?.msg, ex));
        }

        /// <summary>
        /// 记录执行的SQL
        /// </summary>
        public static void WriteSqlLog(string sql, [CallerMemberName] string memberName = "")
        {
            WriteLog(string.Format("SQL [{0}] {1}", memberName, sql));
        }

        /// <summary>
        /// 记录耗时
        /// </summary>
        public static void ShowUseTime(TimeSpan useTime, [CallerMemberName] string memberName = "")
        {
            // The value is cut to whole milliseconds, so 1.9 ms logs as 1.
            WriteLog(string.Format("[{0}] 用时 {1} ms", memberName, (long)useTime.TotalMilliseconds));
        }

        #endregion

        #region 转换

        /// <summary>
        /// 只取时分秒
        /// </summary>
        public static TimeSpan GetTsByDateTime(DateTime dateTime)
        {
            // Date and milliseconds are dropped: 13:05:42.750 becomes 13:05:42.
            return new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        /// <summary>
        /// JSON 转对象，失败返回默认值（不改动反斜杠，与 StringToObject 不同）
        /// </summary>
        public static T JsonToObject<T>(string json)
        {
            try
            {
                // Malformed input is logged together with the text and turns into default(T), the
                // same value a JSON null produces.
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                WriteException(ex, new LogMsg { msg = $" json=[{json}]" });
                return default(T);
            }
        }

        /// <summary>
        /// 取出字符串中的数字
        /// </summary>
        public static string StringToNumber(string str)
        {
            return GetNumberByString(str);
        }

        /// <summary>
        /// 输入框只保留数字
        /// </summary>
        public static string PhoneNumberFilter(string str)
        {
            return GetNumberByString(str);
        }

        /// <summary>
        /// 字符串转枚举（不区分大小写），无法转换时为默认值
        /// </summary>
        public static T ToEnum<T>(string value) where T : struct
        {
            T result;
            // Numeric strings also parse, even to values the enum does not define. Null or
            // unmatched input gives default(T), the member with value 0.
            return Enum.TryParse(value, true, out result) ? result : default(T);
        }

        /// <summary>
        /// MC41 通道序号(0起)转通道名 MC1~MC4
        /// </summary>
        public static string GetChannelsgByChannels(int channels)
        {
            // 0 gives "MC1" and 3 gives "MC4". Negative input gives an empty string. No upper
            // bound is applied, so 4 gives "MC5".
            return channels >= 0 ? "MC" + (channels + 1) : string.Empty;
        }

        #endregion

        #region 系统

        /// <summary>
        /// 执行命令行并返回输出
        /// </summary>
        public static string RunCmd(string command)
        {
            string output = string.Empty;
            try
            {
                WriteLog($"RunCmd [{command}]");
                // /c runs the command and then closes the shell, so ReadToEnd reaches the end of
                // the stream.
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true
                };
                using (Process p = Process.Start(startInfo))
                {
                    // The output is read to the end before WaitForExit. Waiting first can block
                    // for good once the child fills the pipe buffer. Only stdout is redirected, so
                    // error text is not part of the returned string.
                    output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return output;
        }

        /// <summary>
        /// Sequential layout keeps the eight 16-bit fields in the order Win32 SYSTEMTIME expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        /// <summary>
        /// 设置本机时间（需要管理员权限）
        /// </summary>
        public static bool SetLocalDateTime(DateTime dateTime)
        {
            bool result = false;
            try
            {
                // DayOfWeek counts Sunday as 0, the same numbering SYSTEMTIME uses. The fields are
                // taken as local time whatever dateTime.Kind is.
                SYSTEMTIME time = new SYSTEMTIME
                {
                    wYear = (ushort)dateTime.Year,
                    wMonth = (ushort)dateTime.Month,
                    wDayOfWeek = (ushort)dateTime.DayOfWeek,
                    wDay = (ushort)dateTime.Day,
                    wHour = (ushort)dateTime.Hour,
                    wMinute = (ushort)dateTime.Minute,
                    wSecond = (ushort)dateTime.Second,
                    wMilliseconds = (ushort)dateTime.Millisecond
                };
                // Without the privilege this returns false rather than throwing. SetLastError lets
                // the reason be read from Marshal.GetLastWin32Error.
                result = SetLocalTime(ref time);
                WriteLog($"SetLocalDateTime [{dateTime:yyyy-MM-dd HH:mm:ss}] {result}");
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return result;
        }

        /// <summary>
        /// 取网络时间（网站应答头 Date），失败返回 DateTime.MinValue
        /// </summary>
        public static DateTime GetNetDatetime()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://www.baidu.com");
                request.Method = "HEAD";
                // A timeout after 5 s surfaces as a WebException, which is caught below.
                request.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    DateTime date;
                    // The Date header is in GMT, and the trailing GMT makes TryParse return local
                    // time. That suits SetLocalDateTime. Parsing uses the current culture.
                    if (DateTime.TryParse(response.Headers["Date"], out date))
                    {
                        return date;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            // Also returned when the header is missing or unparsable.
            return DateTime.MinValue;
        }

        /// <summary>
        /// 解压到指定目录（覆盖同名文件）
        /// </summary>
        public static bool ExtractZIP(string zipFile, string targetPath)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(zipFile))
                {
                    // Existing files are replaced without prompting. A missing or damaged archive
                    // throws, and false is returned.
                    zip.ExtractAll(targetPath, ExtractExistingFileAction.OverwriteSilently);
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteException(ex);
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// ex.WriteException() 的扩展方法形式
    /// </summary>
    public static class ExceptionExtension
    {
        public static void WriteException(this Exception ex, LogMsg logMsg = null, [CallerMemberName] string memberName = "")
        {
            // Passing memberName on explicitly keeps the original caller's name in the log.
            // Without it, the compiler would fill in the name of this extension method instead.
            CommonExcute.WriteException(ex, logMsg, memberName);
        }
    }
}
