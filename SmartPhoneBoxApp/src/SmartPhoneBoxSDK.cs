using System;
using System.Runtime.InteropServices;

namespace SmartPhoneBoxApp
{
    /// <summary>
    /// P/Invoke entry points of the phone box's native SDK. Every _Multi call names the box by
    /// the device name that Initialize_Multi handed out. Results come back as native blocks
    /// (ref IntPtr or an IntPtr return) that callers copy with Marshal.PtrToStructure or
    /// PtrToStringAnsi and then release with Free. Bool results are read as one byte.
    /// </summary>
    public static class SmartPhoneBoxSDK
    {
        /// <summary>
        /// The DLL is loaded by file name through the normal DLL search path. It must sit beside
        /// the executable or on that path.
        /// </summary>
        public const string DLLPath = "SmartPhoneBoxSDK.dll";

        #region 初始化 / 设备
        /// <summary>
        /// Every declaration uses Cdecl and must match the native export. The wrong convention
        /// corrupts the stack on return. String parameters are marshalled as ANSI.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitSDK(string logPath);

        /// <summary>
        /// Opens the next box; returns its name as an ANSI string (empty when none is left), freed with Free.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Initialize_Multi();

        /// <summary>
        /// The delegate must stay referenced (Global.deviceNotifyCallBack) while the box is open.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNotifyCallBack_Multi(string deviceName, DeviceNotifyCallBack_Multi callBack);

        /// <summary>
        /// Only after this call may the delegate passed to SetNotifyCallBack_Multi be released.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseDevice_Multi(string deviceName);

        /// <summary>
        /// Releases a block or string the SDK returned.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr ptr);

        /// <summary>
        /// On success pVersion points at a DLLVersion_t block, which must be copied and then
        /// released with Free.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetDLLVersion(ref IntPtr pVersion);//DLLVersion_t
        #endregion

        #region 通话 / 短信 / AT
        /// <summary>
        /// I1 reads the native one-byte bool. The default four-byte BOOL marshalling would pick up
        /// stray bytes and could report a false result as true.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool Dial_Multi(string deviceName, string number);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool PasswordDial_Multi(string deviceName, string number, string password);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool Answer_Multi(string deviceName);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool HangUp_Multi(string deviceName);

        /// <summary>
        /// The key is passed as a single byte, so each call sends exactly one DTMF key.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SendDTMF_Multi(string deviceName, byte key);

        /// <summary>
        /// content is the UTF-8 bytes of the text.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SendSMS_Multi(string deviceName, string number, byte[] content);

        /// <summary>
        /// Returns the module's reply as an ANSI string, freed with Free.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ExcuteAtCommand_Multi(string deviceName, string atCommand);
        #endregion

        #region 查询 (ref IntPtr, 用 Free 释放)
        /// <summary>
        /// Each query in this region fills pInfo with a native block laid out as the type named
        /// after it. Copy it with Marshal.PtrToStructure, then release it with Free.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetProductInfos_Multi(string deviceName, ref IntPtr pInfo);//ProductInfo

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetProductAgentInfo_Multi(string deviceName, ref IntPtr pInfo);//PProductAgentInfo

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetMainModuleInfo_Multi(string deviceName, ref IntPtr pInfo);//MobileModuleInfo

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetSIMService_Multi(string deviceName, ref IntPtr pInfo);//SIMService_t

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetSMSCount_Multi(string deviceName, ref IntPtr pInfo);//SMS_Count

        /// <summary>
        /// The record index is a byte, so only records 0 to 255 can be addressed.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetSMSRecord_Multi(string deviceName, byte index, ref IntPtr pInfo);//SMSRecord_t

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetSignalLevel_Multi(string deviceName, ref IntPtr pInfo);//Signallevel

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetDeviceState_Multi(string deviceName, ref IntPtr pInfo);//DeviceState_t

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetCallState_Multi(string deviceName, ref IntPtr pInfo);//CallState_t

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetSwitchStatus_Multi(string deviceName, ref IntPtr pInfo);//SwitchStatus

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetBasicSettings_Multi(string deviceName, ref IntPtr pInfo);//BasicSettings

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetCallForward_Multi(string deviceName, ref IntPtr pInfo);//CallForward

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetUSBAudio_Multi(string deviceName, ref IntPtr pInfo);//UsbAudio

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetWebsocketInfo_Multi(string deviceName, ref IntPtr pInfo);//OtherWebSocketInfo

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool GetBTPIN_Multi(string deviceName, ref IntPtr pInfo);//BTPIN
        #endregion

        #region 设置
        /// <summary>
        /// Settings structs are passed by value. Their managed layout must match the native struct
        /// field for field, or the box receives shifted values.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetBasicSettings_Multi(string deviceName, BasicSettings settings);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetCallSettings_Multi(string deviceName, CallSettings settings);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetUSBAudio_Multi(string deviceName, UsbAudio usbAudio);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetProductAgentInfo_Multi(string deviceName, PProductAgentInfo agentInfo);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetWebsocketInfo_Multi(string deviceName, OtherWebSocketInfo wsInfo);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetBTPIN_Multi(string deviceName, BTPIN pin);

        /// <summary>
        /// enable is a byte here but an int in Set_buzz_ring_Multi. Each width must match its
        /// native export.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetFJVersion_Multi(string deviceName, byte enable);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool Set_buzz_ring_Multi(string deviceName, int enable);

        /// <summary>
        /// Writes the PC's current date and time to the box.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetCurTimeDate_Multi(string deviceName);
        #endregion

        #region 音频通路 (SwitchStatus 各字段, 1: 开 0: 关)
        /// <summary>
        /// Each call switches one audio path, taking 1 for on and 0 for off. The paths correspond
        /// to the fields of SwitchStatus.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetAudioEnable_USBAudio_To_USBRecord_Multi(string deviceName, int enable);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetAudioEnable_USBAudio_To_Headset_Multi(string deviceName, int enable);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetAudioEnable_Channel_To_Headset_Multi(string deviceName, int enable);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetAudioEnable_Headset_to_Channel_Multi(string deviceName, int enable);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetAudioEnable_Headset_To_USBRecord_Multi(string deviceName, int enable);

        /// <summary>
        /// Uses the same 1 or 0 flag as the audio path calls.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SetMobileModule_Upgrade_enable_Multi(string deviceName, int enable);
        #endregion

        #region 音频切换器 (AS03/AS04)
        /// <summary>
        /// The AudioSwich calls take no device name. They address the audio switcher, not a box
        /// opened by Initialize_Multi.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool AudioSwich_GetCurChannel(ref IntPtr pSwitch);//AudioSwitch

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool AudioSwich_SetCurChannel(byte channel);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool AudioSwich_PowerControlCurChannel(byte channel, byte powerOn);
        #endregion

        #region 卡板 (SIMCB)
        /// <summary>
        /// On success pCur points at a SIMCBCur block, which is released with Free after copying.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SIMCB_GetCurSIM_Multi(string deviceName, ref IntPtr pCur);//SIMCBCur

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SIMCB_GetCurState_Multi(string deviceName, ref IntPtr pState);//SIMCBState

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SIMCB_SwitchID_Multi(string deviceName, byte id);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SIMCB_SwitchNext_Multi(string deviceName);

        /// <summary>
        /// Takes no device name, unlike SIMCB_SwitchNext_Multi.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool SIMCB_SwitchNext();
        #endregion

        #region 重启 / 恢复出厂 / 升级
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool RebootModule_Multi(string deviceName);

        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool ResetToFactoryConfig_Multi(string deviceName);

        /// <summary>
        /// Puts the box into its boot loader for a firmware update.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool UpgradeControl_Multi(string deviceName);

        /// <summary>
        /// Takes no device name, unlike UpgradeControl_Multi.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool UpgradeControl();

        /// <summary>
        /// The path is marshalled as ANSI. Characters outside the system code page become '?', and
        /// then the file cannot be found.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)] public static extern bool Update784_Multi(string deviceName, string filePath);

        /// <summary>
        /// Model name of a box in boot mode; the returned string is released by the marshaller.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern string BootGetDeviceType();

        /// <summary>
        /// Hex text of the option bytes read with GDSDK.GD32HIDIAP_ReadOptionByte.
        /// </summary>
        [DllImport(DLLPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetBootContentByByte(byte[] optionBytes);
        #endregion
    }
}
