using System;
using System.Collections.Generic;
using System.Windows.Threading;
using WebSocketSharp;
using System.Threading;
using System.Data.SQLite;
using System.Windows;
using NAudio.Wave;
using YTNlsCommonSDKDotNet;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 是否已经确认设备型号 新手机为空 MC51设备登录信息里有返回 MC40设备三码检测器确认后置为true
        /// </summary>
        public bool isCheckDeviced { get; set; }
        /// <summary>
        /// 设备配置信息
        /// </summary>
        public ProductInfo productInfo { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string deviceName { get; set; }
        /// <summary>
        /// SDK多设备接口和回调里的设备标识，即设备名称
        /// </summary>
        public string deviceIndex => deviceName;
        /// <summary>
        /// 是否是蓝牙设备
        /// </summary>
        public bool isBtDevice { get; set; }
        /// <summary>
        /// 是否是医械通版本 防爆盒子
        /// </summary>
        public bool isYxDevice { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceType deviceType { get; set; }
        /// <summary>
        /// 设备工作状态 暂时只有自动盒子
        /// </summary>
        public DeivceWorkState deviceWorkState { get; set; }
        /// <summary>
        /// CCID
        /// </summary>
        public string CCID { get; set; }
        /// <summary>
        /// 呼转标识 自动化呼叫通话结束后需要挂断呼转号码的电话
        /// </summary>
        public bool isTransfer { get; set; }
        /// <summary>
        /// 拨号时间
        /// </summary>
        public string dialTime { get; set; }
        /// <summary>
        /// SIM卡运营商
        /// </summary>
        public string SIMService { get; set; }

        /// <summary>
        /// 运营商对外显示的中文名字 可更改
        /// </summary>
        public string SIMServiceName { get; set; }
        /// <summary>
        /// 声卡输入设备名称
        /// </summary>
        public string InAudioName { get; set; }
        /// <summary>
        /// 声卡输出设备名称
        /// </summary>
        public string OutAudioName { get; set; }
        /// <summary>
        /// 设备通话录音状态
        /// </summary>
        public bool RecordState { get; set; }
        /// <summary>
        /// 声卡进程PID 区分哪个声卡设备 与录音文件名对应上
        /// </summary>
        public string AudioPID { get; set; }

        /// <summary>
        /// 录音写入对象
        /// </summary>
        public WaveFileWriter WaveFileWriterRecord
        {
            // The old recording path; the New* members further down hold the newer recorder.
            get;
            set;
        }

        /// <summary>
        /// wavin AI录音
        /// </summary>
        public WaveInEvent WaveInEventAI
        {
            // Captures input for AI recognition, separate from the call-recording writers.
            get;
            set;
        }

        /// <summary>
        /// 设备是否在通信
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// 是否已经初始化隐藏号码
        /// </summary>
        public bool IsInitHideNumber { get; set; } = false;

        /// <summary>
        /// 无音频设备 就只有外呼和挂机功能 其他功能禁用 因为没有声卡
        /// </summary>
        public bool NoAudioDevice { get; set; }

        #region 对端传入的音频输出

        /// <summary>
        /// 音频输出对象 对端以太网音频传入
        /// </summary>
        public WaveOut streamWaveOut { get; set; }

        /// <summary>
        /// 音频数据集合
        /// </summary>
        public BufferedWaveProvider streamBufferedWaveProvider { get; set; }

        /// <summary>
        /// 音频输出状态
        /// </summary>
        public bool streamStateFlag { get; set; } = false;

        /// <summary>
        /// 音频输出锁
        /// </summary>
        private object _streamLock { get; set; }
        /// <summary>
        /// Created lazily on first read, so every caller sees one shared lock object without a
        /// constructor. The check is not synchronized, so two threads that first read it at the
        /// same moment may each get a different object. Read it once early to avoid that.
        /// </summary>
        public object streamLock
        {
            get
            {
                // A null backing field means no one has read it yet.
                if (_streamLock == null)
                {
                    _streamLock = new object();
                }
                return _streamLock;
            }
        }

        /// <summary>
        /// 音频输出定时器
        /// </summary>
        public CommonTaskNew streamTask { get; set; }

        #endregion

        #region AI对端播放音频处理

        /// <summary>
        /// 播放对端录音定时器
        /// </summary>
        public DispatcherTimer IVRPlayAudioTimer { get; set; }

        /// <summary>
        /// 播放本端录音定时器
        /// </summary>
        public DispatcherTimer LocalPlayAudioTimer { get; set; }

        /// <summary>
        /// 设备对端播放音频
        /// </summary>
        public WaveOut WaveOutOpposite { get; set; }

        /// <summary>
        /// 本地拨打号码播放音频
        /// </summary>
        public WaveOut WaveOutLocal { get; set; }

        /// <summary>
        /// 播放对端音频文件读取器
        /// </summary>
        public AudioFileReader AudioFileReaderOpposite { get; set; }

        /// <summary>
        /// 播放本端音频文件读取器
        /// </summary>
        public AudioFileReader AudioFileReaderLocal { get; set; }

        #endregion

        #region 新的通话录音处理

        /// <summary>
        /// 新的通话录音对象
        /// </summary>
        public WaveInEvent NewWaveInEventRecord { get; set; }

        /// <summary>
        /// 录音写入对象
        /// </summary>
        public WaveFileWriter NewWaveFileWriterRecord { get; set; }

        /// <summary>
        /// 录音文件名集合
        /// </summary>
        public List<string> NewRecordList { get; set; }

        /// <summary>
        /// 当前执行的录音文件名
        /// </summary>
        public string NewRecordCurrFileName { get; set; }

        /// <summary>
        /// 是否有启用录音
        /// </summary>
        public bool NewRecordIsRuning { get; set; }

        /// <summary>
        /// 通话录音存放路径
        /// </summary>
        public string NewRecordPath { get; set; }

        /// <summary>
        /// 录音文件正在使用
        /// </summary>
        public bool NewRecordFileUsing { get; set; }

        #endregion 新的通话录音处理

        /// <summary>
        /// 录音忙碌标识 如果recordBusying==true是判定当前为录音中待转
        /// 当AI拨号时检测到录音未忙碌则需要重置通话时长 可兼容电话通话录音的同时进行AI外呼
        /// 2024-10-16添加
        /// </summary>
        public bool webRecordBusying { get; set; }

        /// <summary>
        /// Web新的通话录音识别检测
        /// 2024-10-16添加
        /// </summary>
        public WaveInEvent NewWebWaveInEventRecordCheck { get; set; }

        /// <summary>
        /// Web新的通话录音识别检测 录音写入对象
        /// 2024-10-16添加
        /// </summary>
        public WaveFileWriter NewWebWaveFileWriterRecordCheck { get; set; }

        /// <summary>
        /// Web新的通话录音识别检测 录音读取对象
        /// 2024-10-16添加
        /// </summary>
        public WaveFileReader NewWebWaveFileReaderrRecordCheck { get; set; }

        /// <summary>
        /// Web新的通话录音对象
        /// 2024-10-16添加
        /// </summary>
        public WaveInEvent NewWebWaveInEventRecord { get; set; }

        /// <summary>
        /// Web录音写入对象
        /// 2024-10-16添加
        /// </summary>
        public WaveFileWriter NewWebWaveFileWriterRecord { get; set; }

        /// <summary>
        /// 2024-11-22添加一个接通之后开始录音 需要做独立处理
        /// </summary>
        public WaveFileWriter NewWebWaveFileWriterRecordConnected { get; set; }

        /// <summary>
        /// Web录音文件名集合
        /// 2024-10-16添加
        /// </summary>
        public List<string> NewWebRecordList { get; set; }

        /// <summary>
        /// FS是否获取到录音文件名
        /// 2024-10-16添加
        /// </summary>
        public bool NewWebRecordIsGetCallLogRecordName { get; set; }

        /// <summary>
        /// FS指定的录音文件名称
        /// 2024-10-16添加
        /// </summary>
        public string NewWebRecordCallLogRecordName { get; set; }

        /// <summary>
        /// 当前执行的录音文件名
        /// 2024-10-16添加
        /// </summary>
        public string NewWebRecordCurrFileName { get; set; }

        /// <summary>
        /// 是否有启用录音
        /// 2024-10-16添加
        /// </summary>
        public bool NewWebRecordIsRuning { get; set; }

        /// <summary>
        /// 通话录音存放路径
        /// 2024-10-16添加
        /// </summary>
        public string NewWebRecordPath { get; set; }

        /// <summary>
        /// 录音文件正在使用
        /// 2024-10-16添加
        /// </summary>
        public bool NewWebRecordFileUsing { get; set; }

        /// <summary>
        /// 是否呼入
        /// </summary>
        public bool IsPhoneOut { get; set; }
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 运营商类型
        /// </summary>
        public string OperatorType { get; set; }

        /// <summary>
        /// 网络类型
        /// </summary>
        public string NetType { get; set; }

        /// <summary>
        /// 是否正在轮询
        /// </summary>
        public bool IsPolling { get; set; }

        /// <summary>
        /// 轮询次数
        /// </summary>
        public int PollingCount { get; set; }

        /// <summary>
        /// 通道数
        /// </summary>
        public int Channels { get; set; }


        /// <summary>
        /// Sim卡服务商称
        /// </summary>
        public string SIMServerName { get; set; }

        /// <summary>
        /// 最近通话时间
        /// </summary>
        public DateTime LastCallTime { get; set; }

        /// <summary>
        /// 是否播放自动化音频任务
        /// </summary>
        public bool IsPlayAudioTask { get; set; }

        /// <summary>
        /// 通话ID
        /// </summary>
        public string TalkID { get; set; }

        /// <summary>
        /// TalkID is not copied here in this class, so this value stays until set.
        /// </summary>
        public string ConstTalkID { get; set; }

        /// <summary>
        /// 通话开始时间
        /// </summary>
        public string WebRecordStartTime { get; set; }

        /// <summary>
        /// 通话停止时间
        /// </summary>
        public string WebRecordStopTime { get; set; }

        /// <summary>
        /// 寄云回拨状态缓存
        /// </summary>
        public byte[] CBState { get; set; }

        /// <summary>
        /// 寄云回拨标识
        /// </summary>
        public string JyCallID { get; set; }

        /// <summary>
        /// 是否正在呼叫
        /// </summary>
        public bool IsCallbackDialing { get; set; }

        /// <summary>
        /// 外呼是否已接通
        /// </summary>
        public bool IsCallbackConnect { get; set; }

        /// <summary>
        /// 模块重启标识
        /// </summary>
        public bool ModularReboot { get; set; }

        /// <summary>
        /// Web额外参数 核实对象数据类型
        /// </summary>
        public object WebExtraPara { get; set; }

        /// <summary>
        /// 医械通回拨callsid标识
        /// </summary>
        public string YXCallbackCallSid { get; set; }

        /// <summary>
        /// 呼叫号码
        /// </summary>
        public string OutNumber { get; set; }

        /// <summary>
        /// 当前号码
        /// </summary>
        public string CurrNumber { get; set; }

        /// <summary>
        /// 是否正在录音
        /// </summary>
        public bool IsRecording { get; set; }

        #region Web录音

        /// <summary>
        /// Playback, reader and writer for Web recording; each must be disposed by its owner when
        /// the call ends.
        /// </summary>
        public WaveOut WaveOutWeb { get; set; }
        public AudioFileReader AudioFileReaderWeb { get; set; }
        public WaveFileWriter WaveFileWriteWeb { get; set; }

        /// <summary>
        /// Together with WebRecordName, this gives the output file location.
        /// </summary>
        public string WebRecordPath { get; set; }
        public string WebRecordName { get; set; }

        #endregion

        #region

        /// <summary>
        /// Per-device recognizer state for the right audio channel; at most one engine is likely in
        /// use, depending on AIVersion.
        /// </summary>
        public XFTXNlsCommon rightChannelXFTXNlsCommonModel { get; set; }
        public YTNlsCommon rightChannelYTNlsCommonModel { get; set; }
        public DiyNlsCommon rightChannelDiyNlsCommonModel { get; set; }

        #endregion

        #region

        /// <summary>
        /// 记录第一次ai识别结果时间
        /// </summary>
        public string AIResultStatTime { get; set; }

        /// <summary>
        /// AI任务开启状态
        /// </summary>
        public bool AIRunEnable { get; set; }

        /// <summary>
        /// 正在执行的AI序号
        /// </summary>
        public int AIIndex { get; set; }

        /// <summary>
        /// 正在使用的AI序号
        /// </summary>
        public int AIUseIndex { get; set; }

        /// <summary>
        /// 异步线程 不等待可能会查找动作跟踪不到
        /// </summary>
        public Thread ActionWaitThread {get;set;} 

        /// <summary>
        /// 当前AI动作
        /// </summary>
        public string CurrActionName { get; set; }

        /// <summary>
        /// 主任务名称
        /// </summary>
        public string MainActionName { get; set; }

        /// <summary>
        /// AI主任务名称
        /// </summary>
        public string AIMainActionName { get; set; }

        /// <summary>
        /// 识别标识缓存队列 防抖1秒执行 兼容单个AI或复制多个AI存在多个标识同时识别的情况
        /// </summary>
        public List<string> CallRecognSignList { get; set; }

        /// <summary>
        /// AI对话结果
        /// </summary>
        public string AIDialogResult { get; set; }

        /// <summary>
        /// 1000毫秒锁
        /// </summary>
        public bool RecognExcuteLock { get; set; }

        /// <summary>
        /// 通话过程时录音时间与AI通话过程中识别不相符的 比如多了几秒或少了几秒 添加一个记录做处理 自动文件持续时长
        /// 
        /// 表格里应该保持一致 以录音为准 AI识别产生的录音有几秒多余操作都要忽略
        /// </summary>
        public List<UnRecordLogModel> UnRecordLogList {get;set;}

        /// <summary>
        /// AI回复问题记录 正常是要走语音识别到文字 文字转译五音 现在只存一个五音 理想目标是AI产生的录音要能直接转文字 通过的这个AI对话记录恢复对话
        /// </summary>
        public List<AIAnswerInfoModel> AIAnswerInfoList {get;set;}

        /// <summary>
        /// WebSocket 讯飞服务专用 录音开启时间 校准录音时间
        /// 为了补偿而生的对象 其实还是为了AI识别
        /// </summary>
        public DateTime RecordStartTime { get; set; }
        /// <summary>
        /// 跟上面一样 但是时间不一样 需要分开
        /// </summary>
        public DateTime AIStartTime { get; set; }
        /// <summary>
        /// 用这个时长抹平录音和AI识别的误差
        /// </summary>
        public int AITimeDiffRecordTime { get; set; }

        /// <summary>
        /// 讯飞websocket做服务
        /// </summary>
        public WebSocket XFWs { get; set; }

        /// <summary>
        /// 百度websocket服务
        /// </summary>
        public WebSocket BDWs { get; set; }

        /// <summary>
        /// 腾讯websocket服务
        /// </summary>
        public WebSocket TXWs { get; set; }

        /// <summary>
        /// 阿里websocket服务客户音频
        /// </summary>
        public WebSocket ALYWs { get; set; }

        /// <summary>
        /// 阿里websocket服务坐席音频
        /// </summary>
        public WebSocket MicALYWs { get; set; }

        #endregion


        /// <summary>
        /// 呼叫任务类型
        /// U013、U022等等外呼类型【请务必外呼后一定记得清除状态】
        /// </summary>
        public string DhbCheckType { get; set; }

        /// <summary>
        /// 云呼外呼计时器
        /// </summary>
        public DateTime CloudManageLastDialTime { get; set; }

        /// <summary>
        /// diy使用 是否使用当前设备
        /// </summary>
        public bool DeviceEnable { get; set; } = true;

        /// <summary>
        /// 设备添加条件部分
        /// </summary>
        #region

        /// <summary>
        /// 是否是局域网版本
        /// </summary>
        public bool IsLanVersion { get; set; }

        /// <summary>
        /// 是否福建版
        /// </summary>
        public bool IsFjVersion { get; set; }

        #endregion

        /// <summary>
        /// web录音失败的类型
        /// </summary>
        public int WebAutoRecordErrorType { get; set; }

        /// <summary>
        /// AXB虚号状态
        /// </summary>
        public bool isAXBUseing { get; set; }
        /// <summary>
        /// AXB虚号外呼设备名称
        /// </summary>
        public string axbUseDeviceName { get; set; }

        /// <summary>
        /// 是否自动自动回删条信息
        /// </summary>
        public bool IsPhoneMessageAutoAnswer { get; set; }

        /// <summary>
        /// API是否关闭连接
        /// </summary>
        public bool IsAPICloseConnect { get; set; }

        #region 通过调用api添加设备需要缓存参数

        /// <summary>
        /// api通过token调用时需要缓存的临时数据
        /// </summary>
        public string WsDeviceEnableToken { get; set; }

        /// <summary>
        /// api通过token调用时需要缓存的临时数据
        /// </summary>
        public string WsDeviceDialToken { get; set; }

        /// <summary>
        /// api禁用接口，外呼是否需要验证，返回值
        /// </summary>
        public string TempDeivceEnablePassword { get; set; }

        /// <summary>
        /// api禁用接口，外呼是否需要验证，返回值
        /// </summary>
        public string TempDeviceDialPassword { get; set; }

        #endregion
    }

    /// <summary>
    /// Update-check reply; data may be null when state reports failure.
    /// </summary>
    public class DeviceServerResult
    {
        public string state { get; set; }
        /// <summary>
        /// The type name Data is generic, so qualify it when other Data types are in scope.
        /// </summary>
        public Data data { get; set; }
    }
    public class Data
    {
        /// <summary>
        /// 3.37
        /// </summary>
        public string version_num { get; set; }
        /// <summary>
        /// bug更新
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// filemd5 lets the downloaded file be checked before install.
        /// </summary>
        public string download_url { get; set; }
        /// <summary>
        /// Compare it against the MD5 of the downloaded bytes.
        /// </summary>
        public string filemd5 { get; set; }
        /// <summary>
        /// appName716V4
        /// </summary>
        public string hw_base { get; set; }
    }
}
