using System;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// Windows API 键
    /// 每组内容已空格区分
    /// </summary>
    public enum WindowsAPIKeys
    {
        /// <summary>
        /// 系统名称
        /// </summary>
        Name,
        /// <summary>
        /// 视频处理程序
        /// </summary>
        VideoProcessor,
        /// <summary>
        /// 物理内存 RAM 大小
        /// </summary>
        AdapterRAM,
        /// <summary>
        /// 分辨率宽度
        /// </summary>
        ScreenWidth,
        /// <summary>
        /// 分辨率高度
        /// </summary>
        ScreenHeight,
        /// <summary>
        /// 版本
        /// </summary>
        Version,
        /// <summary>
        /// 硬盘大小
        /// </summary>
        Size,
        /// <summary>
        /// 内存容量
        /// </summary>
        Capacity,
        /// <summary>
        /// 个核数
        /// </summary>
        NumberOfCores,
        /// <summary>
        /// 系统的类型: x32 x64?
        /// </summary>
        SystemType
    }
}
