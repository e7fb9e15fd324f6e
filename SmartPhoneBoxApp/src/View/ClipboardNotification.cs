using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// 剪贴板变化通知：用一个只收消息的隐藏窗口注册 AddClipboardFormatListener，收到 WM_CLIPBOARDUPDATE 时引发 ClipboardUpdate
    /// </summary>
    public class ClipboardNotification
    {
        private const int WM_CLIPBOARDUPDATE = 0x031D;
        /// <summary>
        /// -3 is the Win32 HWND_MESSAGE parent, which makes a message-only window that is never
        /// shown.
        /// </summary>
        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);
        /// <summary>
        /// 保持监听窗口存活（调用方不保留实例）
        /// </summary>
        private static ClipboardNotification current;
        private readonly HwndSource hwndSource;

        public event Action ClipboardUpdate;

        public ClipboardNotification()
        {
            // Has no style and no visible surface; it exists only to receive WM_CLIPBOARDUPDATE.
            hwndSource = new HwndSource(new HwndSourceParameters("ClipboardNotification") { ParentWindow = HWND_MESSAGE, WindowStyle = 0 });
            hwndSource.AddHook(WndProc);
            // The hook is added before registering, so the first notification is not lost.
            AddClipboardFormatListener(hwndSource.Handle);
            // The static field keeps the latest instance alive. A second instance replaces the
            // reference.
            current = this;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLIPBOARDUPDATE)
            {
                ClipboardUpdate?.Invoke();
            }
            // handled stays false, so every message still goes on to default processing.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);
    }
}
