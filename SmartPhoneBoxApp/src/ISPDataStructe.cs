/*
 * Defines the managed shapes exchanged with the native phone-box SDK. These are callback delegates
 * for native-to-managed notifications, enums for device, boot, call and report codes, and structs
 * that mirror native structures field by field. The structs have no StructLayout attribute, so C#
 * gives them sequential layout with default packing and ANSI strings. Field order, field types and
 * every SizeConst therefore fix the native byte layout whenever they are marshaled. Reordering,
 * retyping or resizing a field shifts every offset after it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using static System.Collections.Specialized.BitVector32;
using static System.Net.Mime.MediaTypeNames;

namespace SmartPhoneBoxApp
{
    /// <summary>
    /// The payload handed to NotifyCallBack by value. stausCode, isEndResult and the other fields
    /// carry no marshaling attributes, so each one uses the default marshaling for its type.
    /// </summary>
    public struct ResultModel
    {
        public int stausCode;
        public int isEndResult;

        public string taskID;
        public string resultMsg;

        public string deviceName;
        public int sentenceTime;
        public int asrchannels;
        public bool isconnected;

        public object originjson;//原始字符串json
    }

    /// <summary>
    /// Cdecl callbacks that native code invokes. The managed delegate instance given to native code
    /// must stay referenced, for example in a field, for as long as native code may call it.
    /// Otherwise the garbage collector can reclaim it and a later callback will jump into freed
    /// memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void NotifyCallBack(ResultModel resultModel);

    /// <summary>
    /// pMsg is passed by ref, so native code hands over the address of a pointer slot rather than
    /// the message itself. The meaning of the pointed-to data is selected by msgType.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void DeviceNotifyCallBack(byte msgType, ref IntPtr pMsg);

    /// <summary>
    /// CharSet.Ansi makes deviceIndex arrive as an 8-bit char string. This differs from the Unicode
    /// single-device callback above.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void DeviceNotifyCallBack_Multi(string deviceIndex, byte msgType, ref IntPtr pMsg);

    // 系统当前状态
    public enum DEVICE_STATE_E
    {
        /// <summary>
        /// Values run implicitly from 0 to DEVICE_READY = 8. They line up number for number with
        /// BOOTUP_STATE_E, for example DEVICE_INIT_IVR = 7 and DEVICE_BOOTUP_IVR = 7.
        /// </summary>
        DEVICE_STARTING = 0,                                 // 设备刚启动，还没有启动初始化完成
        DEVICE_INIT_MODULE_1_STARTING,                       // 初始化主模块中
        DEVICE_INIT_MODULE_1_READ_SIM,                       // 正在读取主模块SIM卡中
        DEVICE_INIT_MODULE_1_REGISTER_NET_SERVICE,           // 正在注册主模块网络服务中
        DEVICE_INIT_MODULE_2_STARTING,                       // 初始化副模块1中
        DEVICE_INIT_MODULE_2_READ_SIM,                       // 正在读取副模块1-SIM卡中
        DEVICE_INIT_MODULE_2_REGISTER_NET_SERVICE,           // 正在注册副模块1-网络服务中
        DEVICE_INIT_IVR,                                     // 正在注册IVR
        DEVICE_READY,                                        // 系统正常运行中
    };

    /* 启动进度应答值 */
    [TypeConverter(typeof(SmartPhoneBoxApp.Converters.EnumDescriptionTypeConverter))]
    public enum BOOTUP_STATE_E
    {
        /// <summary>
        /// The TypeConverter attribute makes TypeDescriptor-based conversion, such as data binding,
        /// use EnumDescriptionTypeConverter instead of the default enum converter. The Description
        /// texts sit beside each member for that purpose.
        /// </summary>
        [Description("设备启动中...")]                          DEVICE_BOOTUP_STARTING = 0,                                 // 设备刚启动，还没有启动初始化完成
        [Description("正在初始化主模块...")]                    DEVICE_BOOTUP_INIT_MODULE_1_STARTING,                       // 初始化主模块中
        [Description("正在读取SIM卡1...")]                      DEVICE_BOOTUP_INIT_MODULE_1_READ_SIM,                       // 正在读取主模块SIM卡中
        [Description("正在注册主模块网络...")]                  DEVICE_BOOTUP_INIT_MODULE_1_REGISTER_NET_SERVICE,           // 正在注册主模块网络服务中
        [Description("正在初始化副模块...")]                    DEVICE_BOOTUP_INIT_MODULE_2_STARTING,                       // 初始化副模块1中
        [Description("正在读取SIM卡2...")]                      DEVICE_BOOTUP_INIT_MODULE_2_READ_SIM,                       // 正在读取副模块1-SIM卡中
        [Description("正在注册副模块网络...")]                  DEVICE_BOOTUP_INIT_MODULE_2_REGISTER_NET_SERVICE,           // 正在注册副模块1-网络服务中
        [Description("正在注册IVR...")]                        DEVICE_BOOTUP_IVR,                                         // 正在注册IVR
        /// <summary>
        /// Implicitly 8, the member after DEVICE_BOOTUP_IVR = 7. Its description is a single space
        /// rather than an empty string.
        /// </summary>
        [Description(" ")] DEVICE_BOOTUP_FINISHED,                                      
    }

    /* 话务机设备ID定义 */
    public enum DEVICE_ID_E
    {
        /// <summary>
        /// Real devices are numbered 0 to 5, so six devices in all.
        /// </summary>
        DEVICE_ID_1 = 0,
        DEVICE_ID_2,
        DEVICE_ID_3,
        DEVICE_ID_4,
        DEVICE_ID_5,
        DEVICE_ID_6,
        /// <summary>
        /// The sentinel codes are 252 to 255. They sit at the top of the byte range, well clear of
        /// the 0 to 5 device indexes.
        /// </summary>
        DEVICE_ID_MALLOC = 0xFC,      // 该设备被畅拨进行分配
        DEVICE_ID_IN_USING = 0xFD,    // 该设备已经在使用中了
        DEVICE_ID_UNKNOWN = 0xFE,    // 未知设备，需要重新扫描设备
        DEVICE_ID_OVERFLOW = 0xFF,   // 溢出
    }

    /* 设备当前状态 */
    public struct DeviceState_t
    {
        public byte state;
    }

    /* 报表命令类型 */
    public enum REPORT_CMD_E
    {
        /// <summary>
        /// Explicit and sparse values, so the members cannot be enumerated by counting. Codes 41 to
        /// 45 and 183 are numerically equal to the matching CMDCallState members.
        /// </summary>
        CMD_REPORT_CALL_OUTGOING = 41,            // 报告正在呼出请求
        CMD_REPORT_CALL_RINGBACK = 42,            // 报告本机对端正在振铃
        CMD_REPORT_CALL_INCOMING = 43,            // 报告有电话呼入
        CMD_REPORT_CALL_CONNECTED = 44,           // 报告通话已经建立
        CMD_REPORT_CALL_HANGUP = 45,              // 报告通话结束，这个固定发送2次

        CMD_REPORT_NEW_SMS_INCOMING = 49,          // 报告有新短信进来

        CMD_QUERY_SIGNAL_STRENGTH_LEVEL = 50,     // 查询信号量
        CMD_CONTROL_SIM_STATE_REPORT = 51,        //模块工作目录上传

        CMD_RUN_AT_COMMAND = 180,                 // 执行自定义AT命令
        CMD_REPORT_TRACE = 182,                   // 报告调试信息 ( 以报表的方式告诉电脑端调试信息 )

        CMD_REPORT_CALL_IDLE = 183,               // 报告本机对端的通话状态不存在
        CMD_REPORT_CALL_DTMF = 186,               // 报告DTMF状态

        CMD_CONTROL_BOOTUP_STATE_REPORT = 187,    // 报告系统启动状态
        CMD_REPORT_CALL_NOT_BEEN_ANSWERED = 190,  // 通话没有被真人处理: 不管超时，还是对方直接挂机
        CMD_REPORT_LAST_CALL_RECORD = 191,        // 上次中途开店时的最后一条通话记录，系统启动指定后就自动上传

        CMD_REPORT_DEVICE_DISCONNECTED_REPORT = 192,      // 报告串口设备断开报文
        CMD_CONTROL_DEVICE_CONNECT_EXCEPTION_REPORT = 193,      // 报告通话异常报文
        CMD_CONTROL_CALL_WAITING_LOG_REPORT = 194, //等待通话日志

        CMD_CONTROL_SIM_CB_UPDATE_STATE = 244,              // 上报SIMCB状态
    } ;

    /* 通话状态命令 */
    public enum CMDCallState
    {
        /// <summary>
        /// -1 matches no report code. It can mark a state that has not been set from a report yet.
        /// </summary>
        [Description(" ")]          UNKNOWN = -1,
        [Description("正在呼出")]    CMD_CONTROL_CALL_OUTGOING = 41,
        [Description("对方振铃")]    CMD_CONTROL_CALL_RINGBACK = 42,
        [Description("呼入")]        CMD_CONTROL_CALL_INCOMING = 43,
        [Description("已接通")]      CMD_CONTROL_CALL_CONNECTED = 44,
        [Description("挂机")]        CMD_CONTROL_CALL_HANGUP = 45,
        [Description("空闲")]        CMD_CONTROL_CALL_IDLE = 183,
    }

    /* 电话状态定义 */
    public enum CALL_STATE_E
    {
        /// <summary>
        /// Values are explicit with gaps (1, then 5 to 9, then 15). A raw byte such as 2 or 10 maps
        /// to no named member, and casting it still yields an unnamed enum value.
        /// </summary>
        CALL_STATE_DISABLE = 0,     //通话功能关闭
        CALL_STATE_IDLE = 1,        // 空闲状态
        CALL_STATE_CALLING = 5, // 本机正在呼出
        CALL_STATE_RING = 6,        // 本机正在被呼叫
        CALL_STATE_ANSWER = 7,      // 本机应答中
        CALL_STATE_RINGBACK = 8,    // 本机对端正在被呼叫( 可以分辨对端收到呼叫请求还是是响铃 )
        CALL_STATE_TALKING = 9,     // 通话中...
        CALL_STATE_HANGUP = 15,      // 对方挂机了
    } ;

    /* 通话方向定义 */
    public enum CALL_DIRECTION_E
    {
        CALL_DIRECTION_OUTGOING = 0,  //呼出
        CALL_DIRECTION_INCOMING = 1,  // 呼入
    }

    /* 来电接入状态 */
    public enum CALL_CONNECTSTATE_E
    {
        CALL_DIS_CONNECTED = 0,     //来电未接入（基本正常的挂机）
        CALL_DISANSWERED = 1,       //来电接入，但是未应答
        CALL_ANSWERED = 2,          //来电接入，已应答
        CALL_MISSANSWERED = 3,      //来电接入，接入失败
    }

    /* 主模块类型 */
    public enum MOBILE_MODULE_ID_E
    {
        MOBILE_MODULE_GSM = 0,         // GSM 主模块
        MOBILE_MODULE_CDMA = 1,        // CDMA 主模块
    }

    /* 话务机版本号 */
    public struct DLLVersion_t
    {
        /// <summary>
        /// ByValTStr embeds a fixed inline char buffer of SizeConst slots, here 32. When marshaled
        /// out from managed code, a longer string is cut to SizeConst - 1 characters so the last
        /// slot can hold the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string version;     //当前DLL的版本号
    }

    /* 话务机配置：代理的标识字符串 */
    public struct PProductAgentInfo
    {
        /// <summary>
        /// With a SizeConst of 16, at most 15 characters survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string agent_string;  //代理以及渠道的标识字符串
    }

    /* 产品信息 */
    public struct ProductInfo
    {
        /// <summary>
        /// Four inline buffers of 12, 24, 12 and 12 bytes in this order, so 60 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string model_name;  //产品名称

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string serial_num;  //产品编号

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string hw_version;  //硬件版本号

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string sw_version;  //软件版本号
    }

    /* 相关通话信息 */
    public struct CallInfo_t
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;       //当前通话中的号码
    }

    /* 设备的通话记录 */
    public struct CallRecord_t
    {
        /// <summary>
        /// Two single bytes, then inline buffers of 32 + 32 + 32 + 24. With no padding needed, the
        /// struct takes 122 bytes.
        /// </summary>
        public Byte call_type;            //当前通话类型( 0: 呼出  1: 呼入 )
        public Byte connected_state;      //呼入时是否已经被接通了( 0: 没接通  1: 接通了  2: 呼叫失败 )

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string startTime;          //通话创建时间

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string answerTime;         //通话接通时间

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string endTime;            //挂机时间

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;             //本次通话的号码
    }

    /* 通话号码隐藏设置 */
    public struct CallSettings
    {
        /// <summary>
        /// Two one-byte flags at offsets 0 and 1.
        /// </summary>
        public byte hid_outgoing_number_enable;
        public byte hid_incoming_number_enable;
    }

    public struct BTPIN
    {
        /// <summary>
        /// SizeConst 5 leaves room for at most 4 characters plus the terminator. IsNullable = true
        /// makes XmlSerializer write a null pin as an element with xsi:nil instead of omitting it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        [XmlElement(IsNullable = true)]
        public string pin;
    }

    /* 信号量 */
    public struct Signallevel
    {
        /// <summary>
        /// ByValArray embeds exactly two bytes inline. A managed array shorter than SizeConst fails
        /// to marshal, so level must be created with two elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] level;        //信号量( 具体值请参照AT+CSQ )
    }

    /* SIM卡错误 */
    public struct SIM_Error
    {
        public byte error_type;
    }

    /* SIM运营商信息 */
    public struct SIMService_t
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sim_ccid;               // SIM卡CCID号

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string service_provider;      // 运营商 China Unicom
    }

    /* 模块信息 */
    public struct MobileModuleInfo
    {
        /// <summary>
        /// Layout: module_id at 0, is_enable at 1, the UInt16 at 2 (already aligned, so no
        /// padding), and the two flags at 4 and 5. The strings of 16, 16, 32, 32 and 16 bytes then
        /// follow, for a total of 118 bytes.
        /// </summary>
        public Byte module_id;                      // 主模块类型ID
        public Byte is_enable;                      // 主模块是否有效( 1: 启用  0: 禁用 )

        /// <summary>
        /// A UInt16 tops out at 65535, in whatever unit the device reports.
        /// </summary>
        public UInt16 total_talking_time;           // 已积累总通话时长

        public Byte is_sim_ready;                   // 是否已经检查了SIM卡; 只要模块是启用状态，那进行话机初始化的时候，就得是需要包含这个模块的初始化过程 ( 0: 还没有初始化这个模块的SIM卡 1: 已经初始化了SIM卡 )
        public Byte is_connected_service;           // 是否已经注册到网络了 ( 0: 还没有注册网络  1:已经注册网络了 )

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string module_name;                  // 主模块名称(EC200N-CN)

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string sw_version;                   // 主模块固件版本

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string module_imei;                  // IMEI标识号

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sim_ccid;                     // SIM卡CCID号

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string telecom_service_name;         // 运营商
    }

    /* 短信条数 */
    public struct SMS_Count
    {
        /// <summary>
        /// Both counts are single bytes, so neither can exceed 255.
        /// </summary>
        public byte usedCount;   // 已使用条数
        public byte totalCount;  // 总条数
    }

    /* 短信记录 */
    public struct SMSRecord_t
    {
        /// <summary>
        /// Two bytes, then inline buffers of 32, 24 and 140, for 198 bytes in all.
        /// </summary>
        public byte index;          // 下标
        public byte type;           // SMS短信类型: 0: GSM 1: UNICODE HEX CODE( 目前默认都用这个 )

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string time;                         // 接收短信时间

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;                       // 目标号码

        /// <summary>
        /// The last of the 140 slots holds the terminator, so at most 139 characters are written
        /// back when marshaling out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 140)]
        public string content;             // 短信的内容: 注意GSM短信只支持80个字符，最大长度限制： 140 bytes, 满 140字节后自动结束

    };

    /* MP3文件操作 */
    public struct Mp3Operation
    {
        /// <summary>
        /// type at offset 0, then one padding byte so the UInt16 index aligns at offset 2, giving a
        /// 4-byte struct. index can exceed 255 even though 255 has a special meaning.
        /// </summary>
        public byte type;       //操作类型( 0: 播放某个指定的文件 )
        public UInt16 index;    //本地下标, 如果下标是255，表示是通过HTTP下载过来的, 对应到播放名称是 "DemoAudio.mp3 " 格式的.
    }

    // Mp3文件存储状态
    public struct Mp3State
    {
        /// <summary>
        /// Eight single bytes occupy offsets 0 to 7 and release_size sits at 8. The three 4-byte
        /// arrays follow at 10, 14 and 18, for a 22-byte struct with no padding.
        /// </summary>
        public Byte is_tf_card_connected;           // TF卡是否已经被设备成功识别了( 0: 未识别  1: 识别成功 )
        public Byte u_disk_enable;                  // U盘是否启用

        public Byte record_enable;                  // 是否启用通话录音
        public Byte record_peer_voice_only_enable;  // 是否只录对方声音

        public Byte record_quality;                 // 音频品质【0:标准 1: 优质】
        public Byte ivr_outgoing_file_id;           // IVR外呼录音文件id
        public Byte ivr_incoming_file_id;           // IVR呼入录音文件id
        public Byte ivr_transfer_file_id;           // IVR转接录音文件id

        public UInt16 release_size;                 // TF卡可使用的总容量大小( 单位: M )

        /// <summary>
        /// Each of these arrays needs at least four managed elements to marshal, one per IVR file
        /// slot.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] outgoing_ivr_file_exist;       // IVR外呼录音是否存在( 0: 不存在  1: 存在 )

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] incoming_ivr_file_exist;       // IVR呼入录音是否存在( 0: 不存在  1: 存在 )

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] transfer_ivr_file_exist;       // IVR转接录音是否存在( 0: 不存在  1: 存在 )
    }

    /* 通话记录  */
    public struct CallLog_E
    {
        /// <summary>
        /// The three bytes at 0 to 2 are followed by one padding byte, so duration_time_seconds
        /// aligns at 4 and start_time_year at 6. The five date bytes then fill 8 to 12 and number
        /// fills 13 to 36. The size rounds up to 38 bytes.
        /// </summary>
        public Byte call_type;                // 本次通话类型( 0: 呼出  1: 呼入 )
        public Byte is_forward;               // 是否压机转接过( 0: 否 1: 是 )

        public Byte transfer_key;             // 转接时，按下来的键

        /// <summary>
        /// As a UInt16, the duration caps at 65535 seconds, about 18.2 hours.
        /// </summary>
        public UInt16 duration_time_seconds;   // 本次通话的通时时长
        public UInt16 start_time_year;           // 通话开始时间 - 年
        public Byte start_time_month;          // 通话开始时间 - 月
        public Byte start_time_day;            // 通话开始时间 - 日
        public Byte start_time_hour;           // 通话开始时间 - 小时
        public Byte start_time_minute;         // 通话开始时间 - 分钟
        public Byte start_time_second;         // 通话开始时间 - 秒

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;                    // 来电号码
    }

    /* 快速查询时更新的通话记录条数 */
    public struct CalllogCnt
    {
        /// <summary>
        /// A UInt16, so the count can never exceed 65535.
        /// </summary>
        public UInt16 call_log_cnt;                // 快速查询方式时，更新的通话记录条数  ( 范围在: 0 ~ MAX_TALKING_LOG_CNT )
    }

    /* 电话本 */
    public struct Contact
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string number;      // 电话本内存储的号码
    }

    /* 智能客服当前状态 */
    public struct CallState_t
    {
        public byte state;      // 返回见CALL_STATE_E枚举
    }

    /* 智能客服Agent受限制设置 */
    public struct CallAgentSettings
    {
        /// <summary>
        /// Seven single bytes fill offsets 0 to 6, then one padding byte places the ushort at 8.
        /// transfer_dest_number fills 10 to 33, giving 34 bytes.
        /// </summary>
        public byte mode;              //模式( 1: 支持转接模式   2: 只有IVR工作模式   3: IVR和AGent一起工作模式 )
        public byte headset_info_enable;    //是否启用headset信息

        public byte talking_auto_transfer_enable;       //通话结束时是否自动转接agent
        public byte talking_auto_transfer_delay_time_out;   //通话结束后，自动转接所需的延时时间

        public byte transfer_key;                       //用户按下的转接键
        public byte transfer_waiting_answer_time_out;   //转接成功后，等待对方接听的超时时间值

        public byte incoming_call_direct_to_agent;      //来电直接转接Agent( 0: 不转接   1: 立即转接  2: ring后，t秒继续转接  )
        public ushort transfer_succeed_hangup_time_out;    //转接成功后，通话最大时长限制 ( 0: 畅拨不进行本地自己的挂机行为 1 ~ 65535: 多少秒后自动强制挂机 )

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        [XmlElement(IsNullable = true)]
        public string transfer_dest_number;             // 转接的目标地： 比如 1234567   如果需要按键控制转接，那指定的caller_dest_number是用于开始转接的目标地 
    }

    /* 音频输出切换 */
    public struct AudioSwitch
    {
        public Byte cur_id;     //当前要使用是哪个Audio音频输出
        public Byte max_cnt;    //总共有几个可切换的音频输出
    }

    /* 畅拨定时任务(新) */
    public struct AutoDialTimerNew
    {
        /// <summary>
        /// Seven single bytes with no padding. The on and off times are hour and minute pairs, not
        /// a combined time value.
        /// </summary>
        public Byte is_enable;           // 是否启用:    0: 禁用   0x5a: 启用
        public Byte is_tmp_off;          // 当前是否临时被关闭了( 方便在执行中的任务插入新的需要紧急处理的任务 ) 等新任务处理完成后，会自动修改它为启用。
        public Byte is_runing;           // 当前是否正在运行中:      0: 不在运行   0x5a: 运行中

        public Byte start_hour;          // 每天的开始时间 - 小时
        public Byte start_minute;        // 每天的开始时间 - 分钟

        public Byte end_hour;            // 每天的结束时间 - 小时
        public Byte end_minute;          // 每天的结束时间 - 分钟
    }

    /* 其他websocket地址信息 */
    public struct OtherWebSocketInfo
    {
        /// <summary>
        /// isEnable at 0, ipAdd at 1 to 24, ipPort at 25 to 32, and heartBeat at 33 to 34, for 35
        /// bytes.
        /// </summary>
        public Byte isEnable;           // 是否启用

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string ipAdd;          // ip

        /// <summary>
        /// SizeConst 8 allows a port string of up to 7 characters, such as "8088".
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string ipPort;        // 端口: "8088"

        /// <summary>
        /// Exactly two bytes are carried. A longer heartbeat text cannot fit in this field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] heartBeat;           // HEART BEAT 心跳数据: "PONG", 长度:2
    }

    public struct SIMCBCur
    {
        /// <summary>
        /// Two single bytes, each a small index into SIM cards or layers.
        /// </summary>
        public Byte simid;          // 当前SIMCB是启用到哪个SIM卡去了( 0: SIM卡1  1: SIM卡2 )
        public Byte layerid;       // 当前SIMCB是启用到SIM卡的哪个层去工作了 ( 0: C1  1: C2 2: C3 )
    }

    public struct SIMCBState
    {
        /// <summary>
        /// Sixteen unsigned bytes. A native value of -1 stored in one byte reads here as 255.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] state;      // -1:非启用 0:待机中 1:正在通话中

    }
}
