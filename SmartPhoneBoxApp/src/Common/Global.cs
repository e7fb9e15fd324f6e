/*
 * Holds the application's shared static state: audio playback handles, device and call status,
 * database handles, cloud-account data and the permission checks the views bind to. The instance
 * constructor runs startup in order: it hooks clipboard dialing, applies the language, optionally
 * starts a server task, calls Init, initializes the SDK and opens the device, then starts
 * background tasks, one of which re-checks the cloud account every 30 minutes. TimingTaskTick
 * starts a loop that checks once per second and starts or stops auto-calling on every device in
 * DeviceList according to up to four time windows. Many setters call NotifyStaticPropertyChanged
 * so that bound WPF views refresh.
 */
using ZENVIVEL.Data;
using NAudio.Wave;
using SmartPhoneBoxApp.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WebSocketSharp;

namespace SmartPhoneBoxApp.Common
{
	public partial class Global
	{
		/// <summary>
		/// Backing field for AeraContent, whose setter raises a change notification.
		/// </summary>
		private static string aeraContent;

		/// <summary>
		/// Backing field for TempCloudTalkTimeManageList; the getter replaces null with an empty
		/// list.
		/// </summary>
		private static List<MySqlModel.CloudTalkTimeManage> tempCloudTalkTimeManageList;

		public static string LoginTime;

		/// <summary>
		/// Single shared instance handed out by GetSMSModel and created on its first call.
		/// </summary>
		private static SMSInterface smsModel;

		public static bool HelpIsOpen;

		public static FTPCommon ftpCommon;

		public static WaveOut recordOutput;

		public static AudioFileReader recordOutputReader;

		public static WaveOut InCallOutput;

		public static WaveOut OutCallOutput;

		public static AudioFileReader OutCallAudioReader;

		public static AudioFileReader InCallAudioReader;

		public static int InCallDeviceIndex;

		public static DispatcherTimer InCallTimer;

		public static DispatcherTimer IVRPlayAudioTimer;

		public static WaveOut AudioWaveOut;

		public static AudioFileReader AudioReader;

		public static WebSocket WsMT7688;

		private static LanguageType language;

		/// <summary>
		/// Created in Init; it ticks every 30 seconds and calls OnTimerTick on the UI dispatcher.
		/// </summary>
		private static DispatcherTimer dispatcherTimer;

		public static List<PhoneNotice> phoneNoticeList;

		public static bool DialKeyBoardIsShow;

		/// <summary>
		/// Set in Init from the executing assembly's version, in dotted four-part form.
		/// </summary>
		public static string Version;

		public static EntityCommon LanDBCommon;

		public static string UserMember;

		public static string DiyUserMember;

		public static bool IsUpdateing;

		public static bool IsAutoUpdateing;

		public static MSQLiteCommon HsbSQLite;

		public static Thread TimingTaskThread;

		public static string YXUploadStateUrl;

		/// <summary>
		/// Backing field for LANClientPara, whose setter also updates PollIsEdit and the local poll
		/// table.
		/// </summary>
		private static MySqlModel.ClientPara lanClientPara;

		/// <summary>
		/// Backing field for MC41Connected, which drives both the BasicHomeEnable and the
		/// MC41HomeEnable visibilities.
		/// </summary>
		private static bool mc41Connected;

		private static string pcName;

		private static string simServiceName;

		private static bool isRecordToString;

		private static string pcCode;

		private static List<CallLogDetail> callLogDetailList;

		private static bool manualUpdateEnable;

		private static string helpResult;

		private static int newSMSCount;

		private static bool recordBarEnable;

		private static int recordBarMaxValue;

		private static int recordBarValue;

		private static PType programType;

		private static DialKeyBoard dialKeyBoardForm;

		private static bool recordIsRun;

		private static int callTotalCount;

		private static DeviceCallState deviceCallStateInfo;

		private static string mc1UnConnectPhone;

		private static string mc2UnConnectPhone;

		private static string mc3UnConnectPhone;

		private static string mc4UnConnectPhone;

		private static byte mc1simbytesign;

		private static byte mc2simbytesign;

		private static byte mc3simbytesign;

		private static byte mc4simbytesign;

		private static string mc1SIMSign;

		private static string mc2SIMSign;

		private static string mc3SIMSign;

		private static string mc4SIMSign;

		private static string mc1SIMServer;

		private static string mc2SIMServer;

		private static string mc3SIMServer;

		private static string mc4SIMServer;

		/// <summary>
		/// Four parallel groups of fields, one per numbered mc slot, hold type, phone, state, start
		/// time and talk time.
		/// </summary>
		private static string mc1Type;

		private static string mc1Phone;

		private static string mc1State;

		private static string mc1StartTime;

		private static int mc1TalkTime;

		private static string mc2Type;

		private static string mc2Phone;

		private static string mc2State;

		private static string mc2StartTime;

		private static int mc2TalkTime;

		private static string mc3Type;

		private static string mc3Phone;

		private static string mc3State;

		private static string mc3StartTime;

		private static int mc3TalkTime;

		private static string mc4Type;

		private static string mc4Phone;

		private static string mc4State;

		private static string mc4StartTime;

		private static int mc4TalkTime;

		private static List<DeviceCallState> deviceCallStateList;

		private static List<AutoCallState> autoCallList;

		private static AutoCallState autoCallStateInfo;

		private static bool isStartPolling;

		private static CallNumber selectedCallNumber;

		private static ObservableCollection<CallNumber> callNumberList;

		private static int callNumberTotalCount;

		private static int callNumberAlreadyDialCount;

		private static int hmdCount;

		private static int callNumberNotDialCount;

		private static ObservableCollection<DeviceInfo> simCBList;

		private static ObservableCollection<DeviceInfo> audioSwitchList;

		private static ObservableCollection<DeviceInfo> basicDeviceList;

		private static List<SIMCBBindingModel> simCBBindingList;

		private static List<string> pidVidList;

		private static byte sim1GignalValue;

		private static byte sim2GignalValue;

		private static BitmapImage sim1ImageTemp;

		private static bool mc1IsNormal;

		private static bool mc2IsNormal;

		private static bool mc3IsNormal;

		private static bool mc4IsNormal;

		private static List<HmdManageModel> allHmdManageList;

		public static DeviceNotifyCallBack_Multi deviceNotifyCallBack;

		private static NotifyCallBack mNotifyCallBack;

		private static List<List<int>> alyRightRecordIndexList;

		private static List<List<int>> alyLeftRecordIndexList;

		private static bool isBusy;

		private static string busyIndicateMsg;

		private static double indicateProgressValue;

		private static string publicNetworkIP;

		private static string ccid;

		private static string ccidPhoneNumber;

		private static int currDayDialNumber;

		public static void Test()
		{
		}

		/// <summary>
		/// Any exception in this sequence is shown in a message box and logged, and the steps after
		/// the failing one do not run.
		/// </summary>
		public Global()
		{
			try
			{
				ClipboardNotification clipboardNotification = new ClipboardNotification();
				// Each clipboard change raises this event, which runs the static ClipboardUpdate
				// below.
				clipboardNotification.ClipboardUpdate += ClipboardUpdate;
				CommonExcute.ChangeLanguage(language);
				LocalConfig configInfo = ConfigInfo;
				// The server starts only when a config exists and WebSocketEnable is true;
				// GetValueOrDefault treats an unset flag as false.
				if (configInfo != null && configInfo.WebSocketEnable.GetValueOrDefault())
				{
					Task.Factory.StartNew(delegate
					{
						CommonExcute.StartServer();
					});
				}
				// Init creates the lists, the timer, the SQLite handles and the device-type tables
				// before the SDK and the device are opened.
				Init();
				SmartPhoneBoxSDK.InitSDK("logs");
				RefreshCallback();
				OpenDevice();
				// This task and the ones after it run on thread-pool threads, concurrently with
				// the rest of the constructor.
				Task.Factory.StartNew(BackgroundInit);
				Task.Factory.StartNew(delegate
				{
					try
					{
						// The exception is logged inside the task because nothing awaits this task
						// to observe it.
						UpdateAIInfoModel();
					}
					catch (Exception ex)
					{
						CommonExcute.WriteException(ex);
					}
				});
				// This loop never exits; each pass re-reads ConfigInfo and then sleeps 1,800,000
				// ms (30 minutes), so config changes take effect on the next pass.
				Task.Factory.StartNew(delegate
				{
					while (true)
					{
						if (ConfigInfo.CloudManageEnable.GetValueOrDefault())
						{
							try
							{
								// The name goes into a SQL string literal, so backslashes and
								// single quotes are doubled first; for example O'Neil becomes
								// O''Neil. A null name becomes an empty string.
								string userName = (ConfigInfo.CloudManageUserName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
								// FirstOrDefault returns null when no row matches, and that null
								// leads to the wrong-account branch below.
								TempCloudManage = App.newEntityCommon.GetListBySQL<MySqlModel.CloudManage>($"select * from cloudmanage where username = '{userName}'").FirstOrDefault();
								// The stored password is compared by plain string equality with
								// the configured one.
								if (TempCloudManage != null && TempCloudManage.Password == ConfigInfo.CloudManagePassword)
								{
									if (TempCloudManage.IsEnable)
									{
										CloudManageIsUserClose = TempCloudManage.IsUserClose;
										if (!string.IsNullOrWhiteSpace(TempCloudManage.DHBSwitchSIMCount))
										{
											// The count is parsed as an integer: "3" turns on auto
											// switching with a count of 3, and "0" turns it off
											// with a count of 0. A non-numeric value throws, and
											// the empty catch below swallows it.
											PeripheralStateInfo.autoswitchsimenable = Convert.ToInt32(TempCloudManage.DHBSwitchSIMCount) > 0;
											PeripheralStateInfo.cbcallcountswitchsim = Convert.ToInt32(TempCloudManage.DHBSwitchSIMCount);
										}
										if (!string.IsNullOrWhiteSpace(TempCloudManage.MinVersion) && new Version(TempCloudManage.MinVersion) > Assembly.GetExecutingAssembly().GetName().Version)
										{
											// The dialog is shown through Dispatcher.Invoke
											// because WPF windows must be created on the UI
											// thread, and this loop runs on a pool thread.
											System.Windows.Application.Current.Dispatcher.Invoke(delegate
											{
												WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("dangqianbanbdiyuxushangyunyaoqiuzuidibanbenqingshengjiruanjian"), CommonExcute.GetStringByName("tishi"));
											});
											// Assigning an empty CloudManage record, rather than
											// null, keeps TempCloudManage non-null for the code
											// that reads its fields.
											TempCloudManage = new MySqlModel.CloudManage();
										}
									}
									else
									{
										System.Windows.Application.Current.Dispatcher.Invoke(delegate
										{
											WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("xushangyunzhanghaoyijinyong"), CommonExcute.GetStringByName("tishi"));
										});
										TempCloudManage = new MySqlModel.CloudManage();
									}
								}
								else
								{
									System.Windows.Application.Current.Dispatcher.Invoke(delegate
									{
										WpfUIKit.Controls.DialogWindow.ShowMessage(CommonExcute.GetStringByName("xushangyunzhanghaohuomimacuowu"), CommonExcute.GetStringByName("tishi"));
									});
									TempCloudManage = new MySqlModel.CloudManage();
								}
							}
							catch
							{
							}
						}
						else
						{
							// When cloud management is disabled, the user-close flag is forced to
							// true on every pass.
							CloudManageIsUserClose = true;
						}
						// This flag is set after every pass, whichever branch ran, including a
						// pass whose query threw.
						TempColumndManageIsInit = true;
						Thread.Sleep(1800000);
					}
				});
				Task.Factory.StartNew(delegate
				{
					// InitDialFirstList runs in its own task, while InitHmdManage and InitZoneAera
					// below run on the constructing thread.
					InitDialFirstList();
				});
				InitHmdManage();
				InitZoneAera();
			}
			catch (Exception ex2)
			{
				System.Windows.MessageBox.Show(ex2.ToString());
				CommonExcute.WriteException(ex2);
			}
		}

		public static List<DeviceType> UpdateBootCheckDeviceTypeList => updateBootCheckDeviceTypeList;

		/// <summary>
		/// Acts only when ClipboardDial is enabled and the device is both connected and enabled.
		/// </summary>
		public static void ClipboardUpdate()
		{
			if (ConfigInfo.ClipboardDial.GetValueOrDefault() && IsDeviceConnected && DeviceInfo.DeviceEnable)
			{
				string clipboardText = System.Windows.Clipboard.GetText();
				string number = CommonExcute.StringToNumber(clipboardText);
				// The text extracted by StringToNumber must be at least 5 characters long, so a
				// result such as 1234 is ignored.
				if (!string.IsNullOrWhiteSpace(number) && number.Length >= 5)
				{
					System.Windows.Application.Current.Dispatcher.Invoke(delegate
					{
						// Any popup already open is closed first, so only one clipboard dial
						// window exists at a time.
						if (ClipboardDialForm != null)
						{
							ClipboardDialForm.Close();
						}
						ClipboardDialForm = new ClipboardDialView();
						int x = System.Windows.Forms.Cursor.Position.X;
						int y = System.Windows.Forms.Cursor.Position.Y;
						// The popup opens at the mouse cursor, 15 units to its right.
						ClipboardDialForm.Top = y;
						ClipboardDialForm.Left = x + 15;
						ClipboardDialForm.Phone = number;
						ClipboardDialForm.Show();
					});
				}
			}
		}

		public static void UpdateAIInfoModel()
		{
			// When AI is disabled, AIInfoModel keeps whatever value it had before.
			if (AISetStateInfo.AIEnable)
			{
				AIInfoModel = CommonExcute.GetALiYunAccountByUserName(AISetStateInfo.UserName);
			}
		}

		public static string AeraContent
		{
			get
			{
				return aeraContent;
			}
			set
			{
				aeraContent = value;
				NotifyStaticPropertyChanged("AeraContent");
			}
		}

		private void Init()
		{
			try
			{
				phoneNoticeList = new List<PhoneNotice>();
				dispatcherTimer = new DispatcherTimer();
				DeviceCallStateList = new List<DeviceCallState>();
				AutoCallList = new List<AutoCallState>();
				// 30-second interval; OnTimerTick is attached before Start so that no tick is
				// missed.
				dispatcherTimer.Interval = new TimeSpan(0, 0, 30);
				dispatcherTimer.Tick += OnTimerTick;
				dispatcherTimer.Start();
				Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				// The three databases are opened by relative paths, so they resolve against the
				// process's working directory.
				HsbSQLite = new MSQLiteCommon("DataSource = Hsb\\AISetGenerate.db");
				PhoneZoneSQLite = new MSQLiteCommon("DataSource = PhoneZone.db");
				ZoneAeraSQLite = new MSQLiteCommon("DataSource = ZoneAera.db");
				// Device-type tables: BTList gets EV702, MergeCBList gets thirteen types (EV702
				// among them), CBList gets CB08 and CB16, and OtherWebsocketList gets EV782E and
				// EV785E.
				MergeCBList = new List<DeviceType>();
				BTList.Add(DeviceType.EV702);
				MergeCBList.Add(DeviceType.EV785);
				MergeCBList.Add(DeviceType.EV780MC);
				MergeCBList.Add(DeviceType.EV785B);
				MergeCBList.Add(DeviceType.EV785C);
				MergeCBList.Add(DeviceType.EV784);
				MergeCBList.Add(DeviceType.EV702);
				MergeCBList.Add(DeviceType.EV785M);
				MergeCBList.Add(DeviceType.EV782);
				MergeCBList.Add(DeviceType.EV782E);
				MergeCBList.Add(DeviceType.EV782C);
				MergeCBList.Add(DeviceType.EV785A);
				MergeCBList.Add(DeviceType.EV785E);
				MergeCBList.Add(DeviceType.EV782F);
				CBList = new List<DeviceType>();
				CBList.Add(DeviceType.CB08);
				CBList.Add(DeviceType.CB16);
				// Maps two-digit codes to service names; each code appears in exactly one entry,
				// for example "05" belongs to chn-ct-lte.
				NewSimServiceList = new List<NewSimServiceModel>();
				NewSimServiceModel item = new NewSimServiceModel
				{
					CodeList = new List<string> { "00", "02", "04", "07", "08", "20" },
					ServiceName = "cmcc"
				};
				NewSimServiceModel item2 = new NewSimServiceModel
				{
					CodeList = new List<string> { "03", "05", "11" },
					ServiceName = "chn-ct-lte"
				};
				NewSimServiceModel item3 = new NewSimServiceModel
				{
					CodeList = new List<string> { "01", "06", "09" },
					ServiceName = "chn-unicom"
				};
				NewSimServiceList.Add(item);
				NewSimServiceList.Add(item2);
				NewSimServiceList.Add(item3);
				OtherWebsocketList.Add(DeviceType.EV782E);
				OtherWebsocketList.Add(DeviceType.EV785E);
			}
			catch (Exception ex)
			{
				// The error is logged and swallowed, so the constructor goes on with SDK
				// initialization even if Init failed partway.
				CommonExcute.WriteException(ex);
			}
		}

		public static List<MySqlModel.CloudTalkTimeManage> TempCloudTalkTimeManageList
		{
			get
			{
				// A null assigned through the setter is replaced with a fresh empty list on the
				// next read.
				if (tempCloudTalkTimeManageList == null)
				{
					tempCloudTalkTimeManageList = new List<MySqlModel.CloudTalkTimeManage>();
				}
				return tempCloudTalkTimeManageList;
			}
			set
			{
				tempCloudTalkTimeManageList = value;
			}
		}

		public static MySqlModel.CloudManage TempCloudManage
		{
			get
			{
				return tempCloudManage;
			}
			set
			{
				// Null is converted to an empty record, so after any assignment the getter never
				// returns null.
				if (value == null)
				{
					value = new MySqlModel.CloudManage();
				}
				tempCloudManage = value;
			}
		}

		public static List<DialFirstModel> DialFirstList { get; set; }

		public static List<NewSimServiceModel> NewSimServiceList { get; set; }

		/// <summary>
		/// Returns the shared instance; Init runs only when phone is non-blank, so a call with no
		/// arguments returns the instance as it was last initialized.
		/// </summary>
		public static SMSInterface GetSMSModel(string phone = "", int userid = -1, string ccid = "")
		{
			if (smsModel == null)
			{
				smsModel = new SMSInterface();
			}
			if (!string.IsNullOrWhiteSpace(phone))
			{
				smsModel.Init(phone, userid, ccid);
			}
			return smsModel;
		}

		public static MySqlModel.Privilege UserAction { get; set; }

		public static MySqlModel.User LoginUser { get; set; }

		public static MSQLiteCommon PhoneZoneSQLite { get; set; }

		public static MSQLiteCommon ZoneAeraSQLite { get; set; }

		public static List<OtherDeviceUseInfoModel> OtherDeviceUseInfoList { get; set; }

		public static MySqlModel.AliyunAccountManagement AIInfoModel { get; set; }

		public static DeviceInfo DeviceInfoA { get; set; }

		public static DeviceInfo DeviceInfoX { get; set; }

		public static bool CloudManageIsUserClose
		{
			get
			{
				return cloudManageIsUserClose;
			}
			set
			{
				cloudManageIsUserClose = value;
				NotifyStaticPropertyChanged("CloudManageIsUserClose");
			}
		}

		/// <summary>
		/// The first call sets IsStartTimingTask and starts the polling loop. Each later call
		/// instead clears the four TaskNIsRun flags and AutoStopAutoCall and returns, so on its
		/// next pass the running loop restarts auto calls if the current time is inside a window.
		/// </summary>
		private static void TimingTaskTick()
		{
			Task.Factory.StartNew(delegate
			{
				try
				{
					if (!IsStartTimingTask)
					{
						IsStartTimingTask = true;
					}
					else
					{
						TimingTaskInfo.Task1IsRun = false;
						TimingTaskInfo.Task2IsRun = false;
						TimingTaskInfo.Task3IsRun = false;
						TimingTaskInfo.Task4IsRun = false;
						AutoStopAutoCall = false;
						return;
					}
					while (true)
					{
						// The loop checks once per second; while timing is disabled or the device
						// is disconnected, nothing changes.
						Thread.Sleep(1000);
						if (TimingTaskInfo.enable && IsDeviceConnected)
						{
							// The current time and each window's start and end all pass through
							// GetTsByDateTime and are compared inclusively at both ends. Windows
							// are checked in order 1 to 4, and the first match wins.
							TimeSpan tsByDateTime = CommonExcute.GetTsByDateTime(DateTime.Now);
							if (TimingTaskInfo.task1enable && tsByDateTime >= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task1startdate)) && tsByDateTime <= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task1enddate)))
							{
								AutoStopAutoCall = false;
								// The TaskNIsRun flag limits StartAllAutoCall to one call per
								// entry into a window, not one per second.
								if (!TimingTaskInfo.Task1IsRun)
								{
									StartAllAutoCall();
									TimingTaskInfo.Task1IsRun = true;
								}
								continue;
							}
							if (TimingTaskInfo.task2enable && tsByDateTime >= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task2startdate)) && tsByDateTime <= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task2enddate)))
							{
								AutoStopAutoCall = false;
								if (!TimingTaskInfo.Task2IsRun)
								{
									StartAllAutoCall();
									TimingTaskInfo.Task2IsRun = true;
								}
								continue;
							}
							if (TimingTaskInfo.task3enable && tsByDateTime >= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task3startdate)) && tsByDateTime <= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task3enddate)))
							{
								AutoStopAutoCall = false;
								if (!TimingTaskInfo.Task3IsRun)
								{
									StartAllAutoCall();
									TimingTaskInfo.Task3IsRun = true;
								}
								continue;
							}
							if (TimingTaskInfo.task4enable && tsByDateTime >= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task4startdate)) && tsByDateTime <= CommonExcute.GetTsByDateTime(Convert.ToDateTime(TimingTaskInfo.task4enddate)))
							{
								AutoStopAutoCall = false;
								if (!TimingTaskInfo.Task4IsRun)
								{
									StartAllAutoCall();
									TimingTaskInfo.Task4IsRun = true;
								}
								continue;
							}
							// Outside all windows the stop happens once. For example, with window
							// 1 set to 09:00–12:00, at 12:00:01 all auto calls are stopped, the
							// flags are reset and AutoStopAutoCall is set true, so later seconds
							// skip until a window matches again.
							if (AutoStopAutoCall)
							{
								continue;
							}
							StopAllAutoCall();
							TimingTaskInfo.Task1IsRun = false;
							TimingTaskInfo.Task2IsRun = false;
							TimingTaskInfo.Task3IsRun = false;
							TimingTaskInfo.Task4IsRun = false;
							AutoStopAutoCall = true;
						}
					}
				}
				catch (Exception ex)
				{
					// An exception ends the loop for good, and because IsStartTimingTask stays
					// true, later TimingTaskTick calls only reset the flags.
					CommonExcute.WriteLog("定时呼叫异常终止");
					CommonExcute.WriteException(ex);
				}
			});
		}

		private static void StopAllAutoCall()
		{
			try
			{
				if (DeviceList != null)
				{
					CommonExcute.WriteLog("定时呼叫触发,停止所有设备自动呼叫");
					foreach (DeviceInfo item in DeviceList)
					{
						// A device is matched to its auto-call state by deviceName; with duplicate
						// names, the first entry found is used.
						AutoCallState autoCallState = (from t in AutoCallList
						where t.deviceInfo.deviceName == item.deviceName
						select t).FirstOrDefault();
						// Devices with no entry in AutoCallList, or whose auto call has not
						// started, are skipped.
						if (autoCallState == null || !autoCallState.isStartAutoCall)
						{
							continue;
						}
						// Each device gets its own waiting task, so one busy device does not delay
						// the others. The foreach variable is fresh on every iteration, so each
						// task keeps its own device.
						Task.Factory.StartNew(delegate
						{
							while (true)
							{
								// The task checks once per second until the device reports HANGUP
								// or IDLE, logging its current state on each wait.
								if (item.deviceWorkState == DeivceWorkState.HANGUP || item.deviceWorkState == DeivceWorkState.IDLE)
								{
									break;
								}
								CommonExcute.WriteLog($"[{item.deviceName}] 等待停止自动呼叫,当前状态[{item.deviceWorkState.ToString()}]");
								Thread.Sleep(1000);
							}
							System.Windows.Application.Current.Dispatcher.Invoke(delegate
							{
								// The stop is marshalled to the UI thread because it goes through
								// the home view model.
								ViewModel.ViewModelLocator.HomeVM.StopAutoCallByDeviceInfo(item);
							});
						});
					}
				}
			}
			catch (Exception ex)
			{
				CommonExcute.WriteException(ex);
			}
		}

		private static void StartAllAutoCall()
		{
			try
			{
				if (DeviceList != null)
				{
					CommonExcute.WriteLog("定时呼叫触发,启动所有设备自动呼叫");
					// Every listed device is started, with no state check; each Invoke completes
					// before the next device is handled.
					foreach (DeviceInfo item in DeviceList)
					{
						System.Windows.Application.Current.Dispatcher.Invoke(delegate
						{
							ViewModel.ViewModelLocator.HomeVM.StartAutoCallByDeviceInfo(item);
						});
					}
				}
			}
			catch (Exception ex)
			{
				CommonExcute.WriteException(ex);
			}
		}

		public static bool IsExportContacts
		{
			get
			{
				// ProgramType Local grants every permission without a logged-in user. Any other type
				// reads the flag from UserAction, and a null UserAction means denied. The
				// permission properties below follow the same pattern, except where noted.
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsExportContacts;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsExportCallNumber
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsExportCallNumber;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsGroupAdmin
		{
			get
			{
				// Only LAN mode can grant group admin. The user must be a non-admin with a GroupID
				// above 0; a null UserAction makes the comparison false, so the result is false.
				if (ProgramType == PType.LAN)
				{
					if (UserAction?.IsAdmin == false && LoginUser.GroupID > 0)
					{
						return LoginUser.IsGroupAdmin;
					}
				}
				return false;
			}
		}

		public static bool IsContactsReturn
		{
			get
			{
				// Unlike most permissions, contact return is denied under ProgramType Local.
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsContactsReturn;
					}
					return false;
				}
				return false;
			}
		}

		public static bool IsContactsAutoReturn
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsContactsAutoReturn;
					}
					return false;
				}
				return false;
			}
		}

		public static bool IsReadSMS
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsReadSMS;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsCallInRecord
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsCallInRecord;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsCallOutRecord
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsCallOutRecord;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsHandRecord
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsHandRecord;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsAddCallNumber
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsAddCallNumber;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsDeleteCallNumber
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsDeleteCallNumber;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsExportCall
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsExportCall;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsExportRecord
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsExportRecord;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsPlayRecord
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsPlayRecord;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsLookHideNumber
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsLookHideNumber;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsAdmin
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsAdmin;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsLookAllContacts
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsLookAllContacts;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsLookAllCallLog
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsLookAllCallLog;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsLookAllSMS
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsLookAllSMS;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsAddGroup
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsAddGroup;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsEditGroup
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsEditGroup;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsDeleteGroup
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsDeleteGroup;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsEditContacts
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsEditContacts;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsSendSMS
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsSendSMS;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsDeleteSMS
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsDeleteSMS;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsDeleteCallLog
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsDeleteCallLog;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsImportContacts
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsImportContacts;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsChangeContactsColumn
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsChangeContactsColumn;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsDeleteContacts
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						return UserAction.IsDeleteContacts;
					}
					return false;
				}
				return true;
			}
		}

		public static bool IsFP
		{
			get
			{
				if (ProgramType != PType.Local)
				{
					if (UserAction != null)
					{
						// Admins always pass this check, and ProgramType Local is denied.
						return UserAction.IsFP || UserAction.IsAdmin;
					}
					return false;
				}
				return false;
			}
		}

		public static MySqlModel.ClientPara LANClientPara
		{
			get
			{
				return lanClientPara;
			}
			set
			{
				lanClientPara = value;
				// The field is assigned before this check, so a null value is stored but skips the
				// poll updates.
				if (value != null)
				{
					try
					{
						// PollIsEdit is set to the inverse of pollenable.
						PollIsEdit = !value.pollenable;
						if (value.pollenable)
						{
							// Quotes are doubled before the values go into SQL literals; the
							// update has no WHERE clause, so every devicecyclic row gets the same
							// count and time.
							string pollCount = Convert.ToString(value.pollcount).Replace("'", "''");
							string pollWaitTime = Convert.ToString(value.pollwaittime).Replace("'", "''");
							SQLiteCommon.ExecuteSql($"update devicecyclic set count='{pollCount}',time='{pollWaitTime}'");
						}
					}
					catch (Exception ex)
					{
						CommonExcute.WriteException(ex);
					}
				}
			}
		}

		public static bool PollIsEdit
		{
			get
			{
				return pollIsEdit;
			}
			set
			{
				pollIsEdit = value;
				NotifyStaticPropertyChanged("PollIsEdit");
			}
		}

		public static Visibility BasicHomeEnable
		{
			get
			{
				// BasicHomeEnable and MC41HomeEnable are always opposites, so exactly one of the
				// two home views is visible.
				if (MC41Connected)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public static Visibility MC41HomeEnable
		{
			get
			{
				if (!MC41Connected)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public static bool MC41Connected
		{
			get
			{
				return mc41Connected;
			}
			set
			{
				mc41Connected = value;
				// All three names are raised because the two visibility properties are computed
				// from MC41Connected and have no setters of their own.
				NotifyStaticPropertyChanged("MC41Connected");
				NotifyStaticPropertyChanged("MC41HomeEnable");
				NotifyStaticPropertyChanged("BasicHomeEnable");
			}
		}

		public static int CurrASState
		{
			get
			{
				return currASState;
			}
			set
			{
				currASState = value;
				NotifyStaticPropertyChanged("CurrASState");
			}
		}

		public static int CurrCBState
		{
			get
			{
				return currCBState;
			}
			set
			{
				currCBState = value;
				NotifyStaticPropertyChanged("CurrCBState");
			}
		}

		public static Visibility AutoUpdateEnable
		{
			get
			{
				return autoUpdateEnable;
			}
			set
			{
				autoUpdateEnable = value;
				NotifyStaticPropertyChanged("AutoUpdateEnable");
			}
		}
	}
}
