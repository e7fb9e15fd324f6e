/*
 * Exposes the bindable state of AutoRepairViewModel as properties that the view reads and writes.
 * Most properties pair a backing field with a setter that stores the value and then raises
 * PropertyChanged under the property's own name. The Switch3 to Switch6 setters also derive the
 * matching Open and Close enable flags from the text they receive. WebsocketState and
 * CloudVisEnable have no backing field and are computed on each read from RealTimeState and
 * Global.ConfigInfo. OnNavigatedTo runs Init and then refreshes WebsocketState, so the view picks
 * up the server state each time it is shown.
 */
using SmartPhoneBoxApp.Common;
using System.Collections.ObjectModel;
using System.Windows;

namespace SmartPhoneBoxApp.ViewModel
{
    public partial class AutoRepairViewModel : GalaSoft.MvvmLight.ViewModelBase, Infrastructure.INavigate
    {
        /// <summary>
        /// Setting this derives both button flags from one comparison against the localized "dakai"
        /// string. A match gives Open3Enable true and Close3Enable false. Any other text gives
        /// Open3Enable false and Close3Enable true, and so does null, because string == accepts
        /// null. Both flags are raised before Switch3Content itself, so a binding that reacts to
        /// the switch text already sees the updated flags.
        /// </summary>
        public string Switch3Content
        {
            get
            {
                return switch3Content; ;
            }
            set
            {
                switch3Content = value;
                Open3Enable = value == CommonExcute.GetStringByName("dakai") ? true : false;
                Close3Enable = !(value == CommonExcute.GetStringByName("dakai"));
                RaisePropertyChanged("Switch3Content");
            }
        }
        /// <summary>
        /// Same rule as Switch3Content. Open4Enable follows the "dakai" match and Close4Enable is
        /// its opposite.
        /// </summary>
        public string Switch4Content
        {
            get
            {
                return switch4Content; ;
            }
            set
            {
                switch4Content = value;
                Open4Enable = value == CommonExcute.GetStringByName("dakai") ? true : false;
                Close4Enable = !(value == CommonExcute.GetStringByName("dakai"));
                RaisePropertyChanged("Switch4Content");
            }
        }
        /// <summary>
        /// Follows the same pattern as Switch3Content for the fifth pair, so Open5Enable and
        /// Close5Enable are always opposites after this setter runs.
        /// </summary>
        public string Switch5Content
        {
            get
            {
                return switch5Content; ;
            }
            set
            {
                switch5Content = value;
                Open5Enable = value == CommonExcute.GetStringByName("dakai") ? true : false;
                Close5Enable = !(value == CommonExcute.GetStringByName("dakai"));
                RaisePropertyChanged("Switch5Content");
            }
        }
        /// <summary>
        /// Same pattern for the sixth pair: a "dakai" match enables Open6 and disables Close6, and
        /// any other value does the reverse.
        /// </summary>
        public string Switch6Content
        {
            get
            {
                return switch6Content; ;
            }
            set
            {
                switch6Content = value;
                Open6Enable = value == CommonExcute.GetStringByName("dakai") ? true : false;
                Close6Enable = !(value == CommonExcute.GetStringByName("dakai"));
                RaisePropertyChanged("Switch6Content");
            }
        }
        /// <summary>
        /// The Open and Close flags are plain notifying properties. Every setter raises
        /// PropertyChanged even when the new value equals the stored one, so assigning the same
        /// value still refreshes bindings. No setter here derives Open1, Open2, Close1 or Close2;
        /// they change only when assigned directly.
        /// </summary>
        public bool Open1Enable
        {
            get { return open1Enable; }
            set { open1Enable = value; RaisePropertyChanged("Open1Enable"); }
        }
        public bool Open2Enable
        {
            get { return open2Enable; }
            set { open2Enable = value; RaisePropertyChanged("Open2Enable"); }
        }
        public bool Open3Enable
        {
            get { return open3Enable; }
            set { open3Enable = value; RaisePropertyChanged("Open3Enable"); }
        }
        public bool Open4Enable
        {
            get { return open4Enable; }
            set { open4Enable = value; RaisePropertyChanged("Open4Enable"); }
        }
        public bool Open5Enable
        {
            get { return open5Enable; }
            set { open5Enable = value; RaisePropertyChanged("Open5Enable"); }
        }
        public bool Open6Enable
        {
            get { return open6Enable; }
            set { open6Enable = value; RaisePropertyChanged("Open6Enable"); }
        }

        public bool Close1Enable
        {
            get { return close1Enable; }
            set { close1Enable = value; RaisePropertyChanged("Close1Enable"); }
        }
        public bool Close2Enable
        {
            get { return close2Enable; }
            set { close2Enable = value; RaisePropertyChanged("Close2Enable"); }
        }
        public bool Close3Enable
        {
            get { return close3Enable; }
            set { close3Enable = value; RaisePropertyChanged("Close3Enable"); }
        }
        public bool Close4Enable
        {
            get { return close4Enable; }
            set { close4Enable = value; RaisePropertyChanged("Close4Enable"); }
        }
        public bool Close5Enable
        {
            get { return close5Enable; }
            set { close5Enable = value; RaisePropertyChanged("Close5Enable"); }
        }
        public bool Close6Enable
        {
            get { return close6Enable; }
            set { close6Enable = value; RaisePropertyChanged("Close6Enable"); }
        }

        /// <summary>
        /// The setters do no range checks. LocalValue may be set above LocalMaxValue, and
        /// ChannelValue above ChannelMaxValue, with negative values accepted as well.
        /// </summary>
        public int LocalValue
        {
            get { return localValue; }
            set { localValue = value; RaisePropertyChanged("LocalValue"); }
        }
        public int ChannelValue
        {
            get { return channelValue; }
            set { channelValue = value; RaisePropertyChanged("ChannelValue"); }
        }
        public int LocalMaxValue
        {
            get { return localMaxValue; }
            set { localMaxValue = value; RaisePropertyChanged("LocalMaxValue"); }
        }
        public int ChannelMaxValue
        {
            get { return channelMaxValue; }
            set { channelMaxValue = value; RaisePropertyChanged("ChannelMaxValue"); }
        }

        public bool VolteEnable
        {
            get { return volteEnable; }
            set { volteEnable = value; RaisePropertyChanged("VolteEnable"); }
        }
        public bool CallReportEnable
        {
            get { return callReportEnable; }
            set { callReportEnable = value; RaisePropertyChanged("CallReportEnable"); }
        }

        /// <summary>
        /// Computed on each read from RealTimeState.ServerIsRunning and mapped to the localized
        /// "yunxingzhong" or "weiyunxing" string. Having no setter, it raises no notification on
        /// its own when the server starts or stops, which is why OnNavigatedTo raises it
        /// explicitly.
        /// </summary>
        public string WebsocketState
        {
            get
            {
                if (RealTimeState.ServerIsRunning)
                {
                    return CommonExcute.GetStringByName("yunxingzhong");
                }
                else
                {
                    return CommonExcute.GetStringByName("weiyunxing");
                }
            }
        }
        public bool AutoChangeCMDA
        {
            get { return autoChangeCMDA; }
            set { autoChangeCMDA = false; RaisePropertyChanged("AutoChangeCMDA"); }
        }

        public bool CloudManageEnable
        {
            get { return cloudManageEnable; }
            set { cloudManageEnable = value; RaisePropertyChanged("CloudManageEnable"); }
        }
        /// <summary>
        /// The user name and password are stored exactly as entered and raised like the other
        /// settings, with no trimming or empty check.
        /// </summary>
        public string CloudManageUserName
        {
            get { return cloudManageUserName; }
            set { cloudManageUserName = value; RaisePropertyChanged("CloudManageUserName"); }
        }
        public string CloudManagePassword
        {
            get { return cloudManagePassword; }
            set { cloudManagePassword = value; RaisePropertyChanged("CloudManagePassword"); }
        }
        public bool BeforeDialCheckPin
        {
            get { return beforeDialCheckPin; }
            set { beforeDialCheckPin = value; RaisePropertyChanged("BeforeDialCheckPin"); }
        }
        public bool ShowHmdEnable
        {
            get { return showHmdEnable; }
            set { showHmdEnable = value; RaisePropertyChanged("ShowHmdEnable"); }
        }

        /// <summary>
        /// Visible when Global.ConfigInfo.IsWebsocketVersion is true and Collapsed otherwise. The
        /// value is read on every get and never raised here, so a later change to the config does
        /// not reach the view until something raises CloudVisEnable.
        /// </summary>
        public Visibility CloudVisEnable
        {
            get
            {
                if (Global.ConfigInfo.IsWebsocketVersion == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public bool FMQInCallEnable
        {
            get { return fmqInCallEnable; }
            set { fmqInCallEnable = value; RaisePropertyChanged("FMQInCallEnable"); }
        }
        public string InCallAudioFile
        {
            get { return inCallAudioFile; }
            set { inCallAudioFile = value; RaisePropertyChanged("InCallAudioFile"); }
        }
        public string InCallAudioDevice
        {
            get { return inCallAudioDevice; }
            set { inCallAudioDevice = value; RaisePropertyChanged("InCallAudioDevice"); }
        }
        /// <summary>
        /// Replacing the whole collection raises AudioList. Adding or removing items on the
        /// existing ObservableCollection notifies through the collection itself instead.
        /// </summary>
        public ObservableCollection<string> AudioList
        {
            get { return audioList; }
            set { audioList = value; RaisePropertyChanged("AudioList"); }
        }
        public bool IsInCallAudioEnable
        {
            get { return isInCallAudioEnable; }
            set { isInCallAudioEnable = value; RaisePropertyChanged("IsInCallAudioEnable"); }
        }

        public bool RecordErrorNoRebootDeviceEnable
        {
            get { return recordErrorNoRebootDeviceEnable; }
            set
            {
                recordErrorNoRebootDeviceEnable = value;
                RaisePropertyChanged("RecordErrorNoRebootDeviceEnable");
            }
        }

        /// <summary>
        /// OtherWebsocketIP and OtherWebsocketPort are stored as given, with no format or
        /// port-range check, and are kept whether or not OtherWebsocketEnable is set.
        /// </summary>
        public bool OtherWebsocketEnable
        {
            get { return otherWebsocketEnable; }
            set { otherWebsocketEnable = value; RaisePropertyChanged("OtherWebsocketEnable"); }
        }
        public string OtherWebsocketIP
        {
            get { return otherWebsocketIP; }
            set { otherWebsocketIP = value; RaisePropertyChanged("OtherWebsocketIP"); }
        }
        public int OtherWebsocketPort
        {
            get { return otherWebsocketPort; }
            set { otherWebsocketPort = value; RaisePropertyChanged("OtherWebsocketPort"); }
        }
        /// <summary>
        /// Returns true on every call; nothing is checked or saved when leaving.
        /// </summary>
        public bool OnNavigatedFrom()
        {
            return true;
        }

        public void OnNavigatedTo()
        {
            // Init runs first. WebsocketState is then raised separately because it has no setter
            // that would announce a change.
            Init();
            RaisePropertyChanged("WebsocketState");
        }
    }
}
