namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Windows API 的枚举类型
    /// </summary>
    public enum WindowsAPIType
    {
        /// <summary>
        /// 物理内存
        /// </summary>
        Win32_PhysicalMemory,
        /// <summary>
        /// 处理器
        /// </summary>
        Win32_Processor,
        /// <summary>
        /// 磁盘信息
        /// </summary>
        win32_DiskDrive,
        /// <summary>
        /// 计算机厂商信息
        /// </summary>
        Win32_ComputerSystemProduct,
        /// <summary>
        /// 显示器0
        /// </summary>
        Win32_DesktopMonitor,
        /// <summary>
        /// 显示器1
        /// </summary>
        Win32_VideoController,
        /// <summary>
        /// 操作系统
        /// </summary>
        Win32_OperatingSystem,
        /// <summary>
        /// 计算机系统
        /// </summary>
        Win32_ComputerSystem
    }
}
