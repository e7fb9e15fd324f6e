/*
 * Carries one set of local application settings as auto-properties, most of them nullable booleans
 * or strings. A copy constructor clones another instance property by property. Counts, waits,
 * limits and dates are kept as text and are neither parsed nor validated here, so their meaning is
 * fixed wherever they are read. Every property is a string, a nullable bool or an int, so a copy
 * shares no changeable state with its source.
 */
using System;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// A new setting needs both a property and an assignment in the copy constructor. Without the
    /// assignment, copies leave it at null, or at 0 for an int.
    /// </summary>
    public class LocalConfig
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public LocalConfig() { }

        /// <summary>
        /// 拷贝构造方法
        /// </summary>
        /// <param name="config"></param>
        public LocalConfig(LocalConfig config)
        {
            // Any exception is logged and swallowed, and the constructor returns normally with
            // only the properties assigned before the failure. A null config throws on the first
            // read, so no property is copied and every one stays at its default.
            try
            {
                // IP and Point are copied as text, and Point is not checked to be a valid port
                // number.
                this.IP = config.IP;
                this.Point = config.Point;
                this.LogPath = config.LogPath;
                this.RecordPath = config.RecordPath;
                // Nullable flags such as LogEnable keep null distinct from false in the copy, so a
                // setting that was never given stays unset rather than becoming false.
                this.LogEnable = config.LogEnable;
                this.WebSocketEnable = config.WebSocketEnable;
                this.SpeechRecognEnable = config.SpeechRecognEnable;
                // AppKey, Token and the later key, secret and password settings are copied as
                // plain strings with no transformation.
                this.AppKey = config.AppKey;
                this.Token = config.Token;
                this.InCallNoticeEnable = config.InCallNoticeEnable;
                this.OutCallNoticeEnable = config.OutCallNoticeEnable;
                // Silence is a string and is copied without conversion to a number.
                this.Silence = config.Silence;
                this.RecognCallFront = config.RecognCallFront;
                this.RecognCallLast = config.RecognCallLast;
                this.InCallRecord = config.InCallRecord;
                this.OutCallRecord = config.OutCallRecord;
                this.AccessKeyID = config.AccessKeyID;
                this.AccessKeySecret = config.AccessKeySecret;
                this.IsInCallAudioEnable = config.IsInCallAudioEnable;
                this.IsOutCallAudioEnable = config.IsOutCallAudioEnable;
                this.InCallAudioFile = config.InCallAudioFile;
                this.OutCallAudioFile = config.OutCallAudioFile;
                this.InCallAudioDevice = config.InCallAudioDevice;
                this.IsTransferEnable = config.IsTransferEnable;
                this.TransferKey = config.TransferKey;
                this.TransferAudioFile = config.TransferAudioFile;
                this.IsInCallPlayEnable = config.IsInCallPlayEnable;
                this.InCallPlayFile = config.InCallPlayFile;
                this.IsInCallAutoAnswer = config.IsInCallAutoAnswer;
                this.HangUpSMSFront = config.HangUpSMSFront;
                this.HangUpSMSLast = config.HangUpSMSLast;
                this.HangUpSMSContent = config.HangUpSMSContent;
                this.SendSMSType = config.SendSMSType;
                this.IsArtificialRingEnable = config.IsArtificialRingEnable;
                this.ArtificialRingFile = config.ArtificialRingFile;
                // SMSErrorCount is copied as it is. A null value stays null, and this copy does
                // not apply the default of 5 described on the property.
                this.SMSErrorCount = config.SMSErrorCount;
                this.SMSCodeReplaceFrom = config.SMSCodeReplaceFrom;
                this.SMSCodeReplaceTo = config.SMSCodeReplaceTo;
                this.IsUploadRecord = config.IsUploadRecord;
                this.UploadRecordURL = config.UploadRecordURL;
                this.HangUpDTMF = config.HangUpDTMF;
                // TransferWait is a string, as are OutLineWait, PhoneMessageWaitTime and
                // PhoneMessageTime further down. Their units and parsing are left to whatever
                // reads them.
                this.TransferWait = config.TransferWait;
                this.IsHangUpDTMFEnable = config.IsHangUpDTMFEnable;
                this.IsMonitor = config.IsMonitor;
                this.USBSpeaker = config.USBSpeaker;
                this.USBMicrophone = config.USBMicrophone;
                this.USBSpeakerTalking = config.USBSpeakerTalking;
                this.SIMCallMinuteEnable = config.SIMCallMinuteEnable;
                // SIMCallMinuteMax, SIMCallMinuteDate, SIMCallCountMax and SIMCallCountHour are
                // all copied as text, limits and dates alike.
                this.SIMCallMinuteMax = config.SIMCallMinuteMax;
                this.SIMCallMinuteDate = config.SIMCallMinuteDate;
                this.SIMCallCountEnable = config.SIMCallCountEnable;
                this.SIMCallCountMax = config.SIMCallCountMax;
                this.SIMCallCountHour = config.SIMCallCountHour;
                this.SIMCallCountContainUnConnection = config.SIMCallCountContainUnConnection;
                // HideMenuIndex is a single string, and the copy keeps it whole however it lists
                // its menu numbers.
                this.HideMenuIndex = config.HideMenuIndex;
                this.WebHideNumber = config.WebHideNumber;
                this.WebSMSEnable = config.WebSMSEnable;
                this.DeviceMultiEnable = config.DeviceMultiEnable;
                this.OneWayRecord = config.OneWayRecord;
                this.IsAutoStartEnable = config.IsAutoStartEnable;
                this.IsCloseEnable = config.IsCloseEnable;
                this.IsAutoSetUSBAudio = config.IsAutoSetUSBAudio;
                this.IsCompressRecord = config.IsCompressRecord;
                this.IsAutoGroup = config.IsAutoGroup;
                this.IsCallShowContacts = config.IsCallShowContacts;
                // SoftwareType is the only int property, so a source that never set it gives 0 in
                // the copy rather than null.
                this.SoftwareType = config.SoftwareType;
                this.IsLimitDial = config.IsLimitDial;
                // Written without this., this line still assigns the new instance's property, the
                // same as the surrounding lines.
                IsTransferTips = config.IsTransferTips;
                this.FMQInCallEnable = config.FMQInCallEnable;
                this.FMQTransferEnable = config.FMQTransferEnable;
                this.IsWebEncrypy = config.IsWebEncrypy;
                this.IsWebsocketVersion = config.IsWebsocketVersion;
                this.HangupPlayFile = config.HangupPlayFile;
                // Option codes such as WebAIStartType's 0 to 2 are held and copied as strings, so
                // "2" stays the text "2".
                this.WebAIStartType = config.WebAIStartType;
                this.TransferDial = config.TransferDial;
                this.TransferDialTypeWd = config.TransferDialTypeWd;
                this.CallbackDial = config.CallbackDial;
                // CallbackType picks a provider by a short code string. The provider-specific IDs,
                // keys and tokens below are copied whichever type is chosen.
                this.CallbackType = config.CallbackType;
                this.JYCallbackUserID = config.JYCallbackUserID;
                this.JYCallbackAppID = config.JYCallbackAppID;
                this.JYCallbackAppKey = config.JYCallbackAppKey;
                this.YXCallbackAccountID = config.YXCallbackAccountID;
                this.YXCallbackToken = config.YXCallbackToken;
                this.YXCallbackAppID = config.YXCallbackAppID;
                this.YXCallbackEcpID = config.YXCallbackEcpID;
                this.AutoChangeCMDA = config.AutoChangeCMDA;
                this.TransferDialType = config.TransferDialType;
                this.SYAppID = config.SYAppID;
                this.SYAppKey = config.SYAppKey;
                this.SystemNetType = config.SystemNetType;
                this.CloudManageEnable = config.CloudManageEnable;
                this.CloudManageUserName = config.CloudManageUserName;
                this.CloudManagePassword = config.CloudManagePassword;
                this.DoubleAXBVersion = config.DoubleAXBVersion;
                this.DeviceInfoA = config.DeviceInfoA;
                this.DeviceInfoX = config.DeviceInfoX;
                this.WCYApiKey = config.WCYApiKey;
                this.BeforeDialCheckPin = config.BeforeDialCheckPin;
                this.ShowHmdEnable = config.ShowHmdEnable;
                this.ClipboardDial = config.ClipboardDial;
                this.DialShowContacts = config.DialShowContacts;
                // The three DialAutoAddZero settings travel together, and both of their thresholds
                // are copied unparsed. For example, "8" and "1" stay text.
                this.DialAutoAddZeroEnable = config.DialAutoAddZeroEnable;
                this.DialAutoAddZeroAera = config.DialAutoAddZeroAera;
                this.DialAutoAddZeroType = config.DialAutoAddZeroType;
                this.SaveAudio = config.SaveAudio;
                this.OutLineNumber = config.OutLineNumber;
                this.OutLineWait = config.OutLineWait;
                this.DialFirstNumber = config.DialFirstNumber;
                // The four PhoneMessage settings are copied as a group: one flag plus three
                // strings for the wait, the file name and the interval.
                this.PhoneMessageEnable = config.PhoneMessageEnable;
                this.PhoneMessageWaitTime = config.PhoneMessageWaitTime;
                this.PhoneMessageFileName = config.PhoneMessageFileName;
                this.PhoneMessageTime = config.PhoneMessageTime;
                // These two nullable flags are assigned last, so a failure on any earlier line
                // leaves them unset in the copy.
                restartresetaiandautopush = config.restartresetaiandautopush;
                recorderrorreconnectdevice = config.recorderrorreconnectdevice;
            }
            catch (Exception ex)
            {
                // Because the exception is logged instead of thrown, a caller can tell a failed
                // copy from a good one only by inspecting the properties.
                CommonExcute.WriteException(ex);
            }
        }

        /// <summary>
        /// 本地监听端IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 本地监听端端口
        /// </summary>
        public string Point { get; set; }

        /// <summary>
        /// 是否开启WebSocket模式
        /// </summary>
        public bool? WebSocketEnable { get; set; }

        /// <summary>
        /// 日志文件夹路径
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// 录音文件夹路径
        /// </summary>
        public string RecordPath { get; set; }

        /// <summary>
        /// 是否开启日志
        /// </summary>
        public bool? LogEnable { get; set; }

        /// <summary>
        /// 是否开启语音识别
        /// </summary>
        public bool? SpeechRecognEnable { get; set; }

        /// <summary>
        /// 阿里语音识别AppKey
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// 阿里语音识别Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 是否播报来电通知
        /// </summary>
        public bool? InCallNoticeEnable { get; set; }

        /// <summary>
        /// 是否播报呼叫通知
        /// </summary>
        public bool? OutCallNoticeEnable { get; set; }

        /// <summary>
        /// 验证码末尾静音
        /// </summary>
        public string Silence { get; set; }

        /// <summary>
        /// 启用识别通话前录音
        /// </summary>
        public bool? RecognCallFront { get; set; }

        /// <summary>
        /// 启用识别通话后录音
        /// </summary>
        public bool? RecognCallLast { get; set; }

        /// <summary>
        /// 录制来电音频
        /// </summary>
        public bool? InCallRecord { get; set; }

        /// <summary>
        /// 录制呼出音频
        /// </summary>
        public bool? OutCallRecord { get; set; }

        /// <summary>
        /// 天翼账号
        /// </summary>
        public string AccessKeyID { get; set; }

        /// <summary>
        /// 天翼密码
        /// </summary>
        public string AccessKeySecret { get; set; }

        /// <summary>
        /// 来电音频
        /// </summary>
        public bool? IsInCallAudioEnable { get; set; }

        /// <summary>
        /// 呼出音频
        /// </summary>
        public bool? IsOutCallAudioEnable { get; set; }

        /// <summary>
        /// 来电音频播放路径
        /// </summary>
        public string InCallAudioFile { get; set; }

        /// <summary>
        /// 呼出音频播放路径
        /// </summary>
        public string OutCallAudioFile { get; set; }

        /// <summary>
        /// 音频播放设备名
        /// </summary>
        public string InCallAudioDevice { get; set; }

        /// <summary>
        /// 通话转接人工
        /// </summary>
        public bool? IsTransferEnable { get; set; }

        /// <summary>
        /// 转接人工Key
        /// </summary>
        public string TransferKey { get; set; }

        /// <summary>
        /// 提示转接音频
        /// </summary>
        public string TransferAudioFile { get; set; }

        /// <summary>
        /// 本机来电是否启用播放
        /// </summary>
        public bool? IsInCallPlayEnable { get; set; }

        /// <summary>
        /// 来电播放音频
        /// </summary>
        public string InCallPlayFile { get; set; }

        /// <summary>
        /// 来电是否自动接听
        /// </summary>
        public bool? IsInCallAutoAnswer { get; set; }

        /// <summary>
        /// 挂机短信触发开启
        /// </summary>
        public bool? HangUpSMSFront { get; set; }

        /// <summary>
        /// 收到短信触发语音
        /// </summary>
        public bool? HangUpSMSLast { get; set; }

        /// <summary>
        /// 挂机触发发送消息
        /// </summary>
        public string HangUpSMSContent { get; set; }

        /// <summary>
        /// 短信发送方式(one:同一块SIM卡。two:第二块SIM卡）
        /// </summary>
        public string SendSMSType { get; set; }

        /// <summary>
        /// 人工转接提示
        /// </summary>
        public bool? IsArtificialRingEnable { get; set; }

        /// <summary>
        /// 人工振铃音频
        /// </summary>
        public string ArtificialRingFile { get; set; }

        /// <summary>
        /// 发送失败次数
        /// （string，没有此项配置时默认为5，次数设置为0为无限失败次数直至发送成功为止）
        /// </summary>
        public string SMSErrorCount { get; set; }

        /// <summary>
        /// 替换验证码字符串前
        /// </summary>
        public string SMSCodeReplaceFrom { get; set; }

        /// <summary>
        /// 替换验证码字符串后
        /// </summary>
        public string SMSCodeReplaceTo { get; set; }

        /// <summary>
        /// 是否上传录音
        /// </summary>
        public bool? IsUploadRecord { get; set; }

        /// <summary>
        /// 录音上传URL
        /// </summary>
        public string UploadRecordURL { get; set; }

        /// <summary>
        /// 拨号前先挂断
        /// </summary>
        public string HangUpDTMF { get; set; }

        /// <summary>
        /// 转接前排队等待时间
        /// 需等待几秒才能转接人工
        /// </summary>
        public string TransferWait { get; set; }

        /// <summary>
        /// 接口调用时，拨号前是否挂断，
        /// 当需要在接口开通通话时，有通话信息，不能挂断。
        /// 当设置为FALSE时，接口拨号不挂断，使用其他界面拨号呼出正常挂断。
        /// </summary>
        public bool? IsHangUpDTMFEnable { get; set; }

        /// <summary>
        /// 监控客户端是否启用
        /// </summary>
        public bool? IsMonitor { get; set; }

        /// <summary>
        /// 挂机播放文件
        /// </summary>
        public string HangupPlayFile { get; set; }

        /// <summary>
        /// USB声卡扬声器设备
        /// </summary>
        public string USBSpeaker { get; set; }

        /// <summary>
        /// USB声卡麦克风设备
        /// </summary>
        public string USBMicrophone { get; set; }

        /// <summary>
        /// USB声卡通话扬声器设备
        /// </summary>
        public string USBSpeakerTalking { get; set; }

        /// <summary>
        /// SIM通话时长是否开启
        /// </summary>
        public bool? SIMCallMinuteEnable { get; set; }

        /// <summary>
        /// SIM通话时长最大几分钟
        /// </summary>
        public string SIMCallMinuteMax { get; set; }

        /// <summary>
        /// SIM通话时长统计结束日(24年11月)
        /// </summary>
        public string SIMCallMinuteDate { get; set; }

        /// <summary>
        /// SIM通话次数是否开启
        /// </summary>
        public bool? SIMCallCountEnable { get; set; }

        /// <summary>
        /// SIM通话次数最大几次
        /// </summary>
        public string SIMCallCountMax { get; set; }

        /// <summary>
        /// SIM通话次数包含未接通的几小时内
        /// </summary>
        public string SIMCallCountHour { get; set; }

        /// <summary>
        /// SIM通话次数包含未接通
        /// </summary>
        public bool? SIMCallCountContainUnConnection { get; set; }

        /// <summary>
        /// 需要隐藏的菜单序号
        /// </summary>
        public string HideMenuIndex { get; set; }

        /// <summary>
        /// 网页版是否监听被叫
        /// </summary>
        public bool? WebHideNumber { get; set; }

        /// <summary>
        /// 网页版启用单项群呼
        /// </summary>
        public bool? WebSMSEnable { get; set; }

        /// <summary>
        /// 本机设备通话群呼同步挂断
        /// </summary>
        public bool? DeviceMultiEnable { get; set; }

        /// <summary>
        /// 开启单通道录音
        /// </summary>
        public bool? OneWayRecord { get; set; }

        /// <summary>
        /// 开机自动启动
        /// </summary>
        public bool? IsAutoStartEnable { get; set; }

        /// <summary>
        /// 点击最小关闭
        /// </summary>
        public bool? IsCloseEnable { get; set; }

        /// <summary>
        /// 自动设置USB声卡通道
        /// </summary>
        public bool? IsAutoSetUSBAudio { get; set; }

        /// <summary>
        /// 压缩录音文件
        /// </summary>
        public bool? IsCompressRecord { get; set; }

        /// <summary>
        /// 本地软件分组设备过户同步
        /// </summary>
        public bool? IsAutoGroup { get; set; }

        /// <summary>
        /// 拨打和接听是否展示联系人
        /// </summary>
        public bool? IsCallShowContacts { get; set; }

        /// <summary>
        /// 软件类型
        /// </summary>
        public int SoftwareType { get; set; }

        /// <summary>
        /// 登录账号下拨号非添加联系人数字限制
        /// </summary>
        public bool? IsLimitDial { get; set; }

        /// <summary>
        /// 转接人工显示警告
        /// </summary>
        public bool? IsTransferTips { get; set; }

        /// <summary>
        /// 来电响铃启用
        /// </summary>
        public bool? FMQInCallEnable { get; set; }

        /// <summary>
        /// 转人工响铃启用
        /// </summary>
        public bool? FMQTransferEnable { get; set; }

        /// <summary>
        /// 本地web是否启用加密  
        /// </summary>
        public bool? IsWebEncrypy { get; set; }

        /// <summary>
        /// headers中是否有websocket-protocol属性  
        /// </summary>
        public bool? IsWebsocketVersion { get; set; }

        /// <summary>
        /// WEB端处理AI项目(0、匹配挂机按键 1、自动接通 2、接通并匹配挂机按键)  
        /// </summary>
        public string WebAIStartType { get; set; }

        /// <summary>
        /// 转接时是否拨号  
        /// </summary>
        public bool? TransferDial { get; set; }

        /// <summary>
        /// 使用网易改号渠道(True是青语,False是网易)
        /// </summary>
        public bool? TransferDialTypeWd { get; set; }

        /// <summary>
        /// 是否中间API改号拨号  
        /// </summary>
        public bool? CallbackDial { get; set; }

        /// <summary>
        /// 中间API类型(JY:Jy  YX:Yx WCY:Wcy SY:Sy  EJK:Ejk)  
        /// </summary>
        public string CallbackType { get; set; }


        /// <summary>
        /// Jy政企,修改16位,UserID
        /// </summary>
        public string JYCallbackUserID { get; set; }

        /// <summary>
        /// Jy政企,修改16位,AppID
        /// </summary>
        public string JYCallbackAppID { get; set; }

        /// <summary>
        /// Jy政企,修改16位,AppKey
        /// </summary>
        public string JYCallbackAppKey { get; set; }


        /// <summary>
        /// Yx中间API,AccountID
        /// </summary>
        public string YXCallbackAccountID { get; set; }

        /// <summary>
        /// Yx中间API,Token
        /// </summary>
        public string YXCallbackToken { get; set; }

        /// <summary>
        /// Yx中间API,AppID
        /// </summary>
        public string YXCallbackAppID { get; set; }

        /// <summary>
        /// Yx中间API,EcpID
        /// </summary>
        public string YXCallbackEcpID { get; set; }

        /// <summary>
        /// 卫诚云自动切换到CMDA网络
        /// </summary>
        public bool? AutoChangeCMDA { get; set; }


        /// <summary>
        /// 通话中转接手机类型(1、转接本机 2、转接A/X 3、结束通话)  
        /// </summary>
        public string TransferDialType { get; set; }

        /// <summary>
        /// 克隆APPID
        /// </summary>
        public string SYAppID { get; set; }

        /// <summary>
        /// 克隆AppKEY
        /// </summary>
        public string SYAppKey { get; set; }

        /// <summary>
        /// 网络类型(inner:内网,outer:外网)  
        /// </summary>
        public string SystemNetType { get; set; }

        /// <summary>
        /// 云管理启用
        /// </summary>
        public bool? CloudManageEnable { get; set; }

        /// <summary>
        /// 云管理账号
        /// </summary>
        public string CloudManageUserName { get; set; }

        /// <summary>
        /// 云管理密码
        /// </summary>
        public string CloudManagePassword { get; set; }

        /// <summary>
        /// 1、转接手机中间API修改16位
        /// </summary>
        public bool? DoubleAXBVersion { get; set; }

        /// <summary>
        /// 指定8位卡设备1
        /// </summary>
        public string DeviceInfoA { get; set; }

        /// <summary>
        /// 暂时不要
        /// </summary>
        public string DeviceInfoX { get; set; }

        /// <summary>
        /// 维C云API
        /// </summary>
        public string WCYApiKey { get; set; }

        /// <summary>
        /// 拨号前检查SIM卡状态以保证通话正常
        /// </summary>
        public bool? BeforeDialCheckPin { get; set; }

        /// <summary>
        /// 拨打界面显示黑名单选项 
        /// </summary>
        public bool? ShowHmdEnable { get; set; }

        /// <summary>
        /// 拨号界面拨号框自动获取剪切板内容
        /// </summary>
        public bool? ClipboardDial { get; set; }

        /// <summary>
        /// 在dial方法上新增参数来展示联系人列表  
        /// </summary>
        public bool? DialShowContacts { get; set; }

        /// <summary>
        /// 拨号号码前是否自动添加0的功能  
        /// </summary>
        public bool? DialAutoAddZeroEnable { get; set; }

        /// <summary>
        /// 这里填写 小于几位  
        /// </summary>
        public string DialAutoAddZeroAera { get; set; }

        /// <summary>
        /// 这里填写自动添加的0的数量  
        /// </summary>
        public string DialAutoAddZeroType { get; set; }

        /// <summary>
        /// 录音音频转换移动录音地址  
        /// </summary>
        public string SaveAudio { get; set; }

        /// <summary>
        /// 触发呼出的数值  
        /// </summary>
        public string OutLineNumber { get; set; }

        /// <summary>
        /// 延迟呼出的数值  
        /// </summary>
        public string OutLineWait { get; set; }

        /// <summary>
        /// 手机拨号是否忽略首字母  
        /// </summary>
        public string DialFirstNumber { get; set; }

        /// <summary>
        /// 开启话机撩挂启用
        /// </summary>
        public bool? PhoneMessageEnable { get; set; }

        /// <summary>
        /// 13秒等待时间
        /// </summary>
        public string PhoneMessageWaitTime { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string PhoneMessageFileName { get; set; }

        /// <summary>
        /// 多次循环时间间隔
        /// </summary>
        public string PhoneMessageTime { get; set; }

        /// <summary>
        /// 重启执行AI和重启执行文字消息推送规则
        /// </summary>
        public bool? restartresetaiandautopush { get; set; }

        /// <summary>
        /// 每分钟查询是否连接中断，如果断开则会重连USB设备
        /// </summary>
        public bool? recorderrorreconnectdevice { get; set; }
    }
}
