/*
 * Declares P/Invoke entry points into IspSdk.dll for port and USB link control, packet sync,
 * firmware block writes with resend, and device version and ID queries. Every member is static
 * extern with no managed body. Each call therefore runs the native export directly, and bool
 * results marked I1 are read as one byte.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using static System.Collections.Specialized.BitVector32;
using static System.Net.Mime.MediaTypeNames;

namespace SmartPhoneBoxApp
{
    public static class ISPSDK
    {
        #region Dll
        /// <summary>
        /// A bare file name lets the loader resolve the library next to the executable rather than
        /// at the root of the current drive.
        /// </summary>
        public const string DllPath = @"IspSdk.dll";
        #endregion

        #region 监听USB连接状态
        /// <summary>
        /// Imports without a CallingConvention use the platform default, which is StdCall on 32-bit
        /// Windows.
        /// </summary>
        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Test();

        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern void SetInterface();

        /// <summary>
        /// The parameter and the result are both one-byte bools. bErrorMsg defaults to false when
        /// the caller omits it.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "OpenPort", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool OpenPort([MarshalAs(UnmanagedType.I1)] bool bErrorMsg=false);

        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ClosePort();//关闭端口

        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckUSBLink();//检查USB连接

        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SyncPackno();//同步包号码

        /// <summary>
        /// For a string return, the marshaler copies the native UTF-16 text and frees the native
        /// buffer with CoTaskMemFree. The export must therefore allocate that buffer in a
        /// compatible way.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string GetDevPathName();//获取USB路径或名称
        #endregion

        #region 升级
        /// <summary>
        /// buffer passes as a pointer to its first element. Its length is not sent, only the three
        /// uint values.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UpdateAPROM(uint start_addr, uint total_len, uint cur_addr, byte[] buffer);

        [DllImport(DllPath)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckResendFlag();//检查重发标志

        /// <summary>
        /// Without MarshalAs I1, this bool result is read as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CMDResend();//重发
        #endregion

        #region 获取设备信息
        [DllImport(DllPath)]
        public static extern int GetDeviceVersion();//获取设备版本号 int

        [DllImport(DllPath)]
        public static extern int GetDeviceID();//获取设备ID
        #endregion
    }
}
