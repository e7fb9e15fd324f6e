using System.Windows;
using WpfUIKit.Controls;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>
    /// 固件升级状态：出错后是否继续重试、升级是否成功
    /// </summary>
    public class UpadteModel
    {
        /// <summary>
        /// 是否重连后重新发送固件
        /// </summary>
        public bool isContinue { get; set; }

        /// <summary>
        /// 升级是否成功
        /// </summary>
        public bool isUpdateSeccuess { get; set; }

        /// <summary>
        /// 发送固件时出现异常：询问是否重试（界面线程调用）
        /// </summary>
        public void MsgBoxExMsgError()
        {
            // Yes means reconnect and send the firmware again. Any other answer leaves isContinue
            // false.
            isContinue = AskRetry();
        }

        /// <summary>
        /// 重新打开升级连接失败：询问是否重试（界面线程调用）
        /// </summary>
        public void MsgBoxExMsg()
        {
            isContinue = AskRetry();
        }

        /// <summary>
        /// Same prompt as MsgBoxExMsgError, under a clearer name.
        /// </summary>
        public void ShowUpdateError() => MsgBoxExMsgError();

        /// <summary>
        /// Same prompt as MsgBoxExMsg, under a clearer name.
        /// </summary>
        public void ShowReconnectFailed() => MsgBoxExMsg();

        private static bool AskRetry()
        {
            // Only the Yes button returns true. No, or closing the dialog any other way, counts as
            // declining the retry.
            return DialogWindow.ShowMessage(CommonExcute.GetStringByName("shengjishibaishifouchongshi"), CommonExcute.GetStringByName("cuowu"), MessageBoxButton.YesNo, MessageType.Error) == MessageBoxResult.Yes;
        }
    }

    /// <summary>
    /// 一轮固件发送的状态，form 在各轮之间共用
    /// </summary>
    public class UpdateRecode
    {
        public UpadteModel form { get; set; }

        /// <summary>
        /// info is a second name for form. Setting either replaces the UpadteModel that every round
        /// shares.
        /// </summary>
        public UpadteModel info { get => form; set => form = value; }

        /// <summary>
        /// 需要断开重连后重新发送
        /// </summary>
        public bool isCheckResendFlag { get; set; }

        /// <summary>
        /// 完整性校验失败(0xFF)：标记重连后重新发送
        /// </summary>
        public void MsgBoxErrorMsg()
        {
            // form must be set before this runs. No dialog is shown here: the round is marked to
            // retry without asking the user.
            form.isContinue = true;
            // isUpdateSeccuess copies isContinue, so both flags end true.
            form.isUpdateSeccuess = form.isContinue;
            isCheckResendFlag = true;
        }

        public void ShowCheckFailed() => MsgBoxErrorMsg();
    }

    /// <summary>
    /// USB 固件升级一轮发送的状态（同 UpdateRecode）
    /// </summary>
    public class ChanBaoComputer : UpdateRecode
    {
    }
}
