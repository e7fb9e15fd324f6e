/*
 * Holds one SMS setting in sequential layout with Unicode strings, so it marshals as a fixed-size
 * native struct of three bytes and a text field.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace SmartPhoneBoxApp
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SmsForCustomer
    {
        public byte is_enable;
        public byte sim_id;
        public byte min_talking_time;

        /// <summary>
        /// Marshals as 400 inline UTF-16 characters, with the terminator counted among them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400), XmlElement(IsNullable = true)]
        public string content;
        /* 长度由耳机制定，要保证两边长度一致
         * 字符串结束符也要计算长度，如果要发400个数字，长度应为401
         */
    }
}
