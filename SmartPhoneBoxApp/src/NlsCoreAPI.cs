/*
 * Defines structs laid out sequentially with ANSI strings for native marshalling, plus P/Invoke
 * declarations into NlsCoreAPI.dll for speech recognition. SetParameter registers a notification
 * callback. Audio is streamed with SendAudioData and ended with CloseTask for a given aiIndex.
 * GetToken fills a TokenModel from access key credentials, and SpeechRecognFile returns a raw
 * pointer to its result.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace SmartPhoneBoxApp
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct BasicSettings  //基本设置
    {
        /// <summary>
        /// ByValArray with SizeConst 2 embeds two uints inline, so each of these arrays must hold
        /// two elements when it is marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] mobile_module_volume;   //手机模块音量大小
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] mobile_module_gain;   //手机模块音量增益
        public byte ivr_volume;  //传输通路音量增大
        public byte ivr_gain;  //传输通路增益
        public byte dial_in_delay_time_cfg; //接通后延迟传输通话时间(单位:1秒)
        public byte calling_waiting_time_cfg;  //std_dial_in_off_hook最小间隔时间(单位:1秒)
        public ushort talking_ivr_service_timeout_cfg;//通话过程检测最小间隔时间(单位:1秒)
        public byte talking_ivr_delay_time_cfg;//停止通话过程检测时间(单位:1秒)
        public byte sim1_call_forward_when_busy;//SIM1通话忙转发开关
        public ushort sim_max_service_time;//每SIM卡允许最大服务时间(单位:分钟) 0 -- 表示不需要限制
        /// <summary>
        /// ByValTStr embeds a fixed 24-byte ANSI buffer that includes the terminator, so at most 23
        /// characters survive marshalling and longer strings are truncated. IsNullable writes a
        /// null value as xsi:nil in XML.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24), XmlElement(IsNullable = true)]
        public string add_ip;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24), XmlElement(IsNullable = true)]
        public string sim_puk;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24), XmlElement(IsNullable = true)]
        public string sim_pin;
        /// <summary>
        /// Only 16 bytes are inline here, so at most 15 characters are kept.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16),XmlElement(IsNullable = true)]
        public string sim_imei;  //模块IMEI卡号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24), XmlElement(IsNullable = true)]
        public string cfwd_busy_dest;  //转发忙号
        public byte call_monitor_enable;//会话监测使能

        /// <summary>
        /// Compares a set of settings field by field. First, null arrays on this instance are
        /// replaced with two zeros, so an unset array compares equal to {0, 0}. Null arrays on the
        /// other value raise an exception, and the catch turns that into false.
        /// </summary>
        public override bool Equals(object ob)
        {
            try
            {
                // Only a boxed BasicSettings can be equal; any other type, or null, returns false.
                if (ob is BasicSettings bs)
                {
                    if (mobile_module_gain == null)
                    {
                        mobile_module_gain = new uint[2];
                    }
                    if (mobile_module_volume == null)
                    {
                        mobile_module_volume = new uint[2];
                    }
                    return add_ip == bs.add_ip
                        && calling_waiting_time_cfg == bs.calling_waiting_time_cfg
                        && dial_in_delay_time_cfg == bs.dial_in_delay_time_cfg
                        && ivr_gain == bs.ivr_gain
                        && ivr_volume == bs.ivr_volume
                        && mobile_module_gain[0] == bs.mobile_module_gain[0]
                        && mobile_module_gain[1] == bs.mobile_module_gain[1]
                        && mobile_module_volume[0] == bs.mobile_module_volume[0]
                        && mobile_module_volume[1] == bs.mobile_module_volume[1]
                        && sim_imei == bs.sim_imei
                        && sim_max_service_time == bs.sim_max_service_time
                        && talking_ivr_delay_time_cfg == bs.talking_ivr_delay_time_cfg
                        && talking_ivr_service_timeout_cfg == bs.talking_ivr_service_timeout_cfg
                        && call_monitor_enable == bs.call_monitor_enable;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CallForward
    {
        public byte enable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;

        public override bool Equals(object obj)
        {
            try
            {
                if (obj is CallForward fw)
                {
                    // The strings are compared by value with ==, so two null numbers are equal.
                    return fw.enable == this.enable && fw.number ==this.number;
                }
                return false;
            }
            catch 
            {
                return false;
            }
        }
    }

    public class NlsCoreSDK
    {
        public const string DLLPath = "NlsCoreAPI.dll";

        /// <summary>
        /// The delegate is marshalled as a function pointer. The caller must keep a reference to it
        /// for as long as native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport(NlsCoreSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetParameter(SpeechRecognParameter speechRecognParameter,[MarshalAs(UnmanagedType.FunctionPtr)] NotifyCallBack nofityCallBack);

        [DllImport(NlsCoreSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendAudioData(int aiIndex, Byte[] data, int length);

        [DllImport(NlsCoreSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CloseTask(int aiIndex);

        [DllImport(NlsCoreSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetToken(string AccessKeyID,string AccessKeySecret, ref TokenModel tokenModel);

        /// <summary>
        /// Returns an unmanaged pointer rather than a string, so the caller must marshal the result
        /// itself.
        /// </summary>
        [DllImport(NlsCoreSDK.DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SpeechRecognFile(string token, string appkey, string filePath);
    }
}
