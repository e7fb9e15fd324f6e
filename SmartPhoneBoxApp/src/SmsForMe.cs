/*
 * Holds an SMS setting that includes a target number, laid out for native marshalling as two flag
 * bytes, a fixed number buffer and 400-character content.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace SmartPhoneBoxApp
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SmsForMe
    {
        public byte is_enable;
        public byte sim_id;

        /// <summary>
        /// Marshals as 24 raw inline bytes rather than as a string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24), XmlElement(IsNullable = true)]
        public byte[] number;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400), XmlElement(IsNullable = true)]
        public string content;
        /* 长度由耳机制定，要保证两边长度一致
         * 字符串结束符也要计算长度，如果要发400个数字，长度应为401
         */
    }
}
