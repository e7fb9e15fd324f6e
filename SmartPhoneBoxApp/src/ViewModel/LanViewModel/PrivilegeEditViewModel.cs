/*
 * Backs a dialog that edits one user's boolean rights, or the default template when the user id is
 * -2. Init fills the flag properties from one of two sources: the Privilege row for that user in
 * the LAN database, inserting an empty row first if none exists, or Config.PrivilegeModel. Save
 * copies every flag back into a new Privilege object, writes it to the same place and closes the
 * dialog. Init must run before Save, because Save needs the dialog and row ID that Init stores.
 * The IsAdmin and IsStandard setters cascade into the other flags, so the order of flag
 * assignments matters throughout.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SmartPhoneBoxApp.Common;
using SmartPhoneBoxApp.Common.MySqlModel;
using SmartPhoneBoxApp.View.LanView;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;


namespace SmartPhoneBoxApp.ViewModel.LanViewModel
{
    public class PrivilegeEditViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Id of the user whose rights are edited. -2 selects the template held in Config instead
        /// of a database row. Init overwrites it, and Save reads it to pick the destination.
        /// </summary>
        public int UserID = 0;
        /// <summary>
        /// Key of the Privilege row, or of the template, loaded by Init. Save copies it into the
        /// object it writes, so the update targets that same record. It stays 0 until Init runs.
        /// </summary>
        private int ID;
        /// <summary>
        /// Dialog handed to Init and closed by Save after a write; Save relies on Init having set
        /// it.
        /// </summary>
        private PrivilegeEdit EditForm;
        #endregion

        /// <summary>
        /// Only the commands are created here; nothing is loaded, so the view must call Init with a
        /// user id and the dialog before the bound flags hold real values.
        /// </summary>
        public PrivilegeEditViewModel()
        {
            // Save writes either the database or the template depending on UserID at the moment
            // the command runs.
            CommandSave = new RelayCommand(() => Save(), false);
            CommandImportModel = new RelayCommand(ImportModel, false);
        }

        #region 界面参数
        #region 共通操作
        public ICommand CommandSave { get; set; }
        public ICommand CommandImportModel { get; set; }
        /// <summary>
        /// Copies every flag from the default template into the dialog without saving anything. The
        /// IsAdmin assignment has side effects (true switches every flag on, a change to false
        /// clears the three "look all" flags), so it comes first and the template's flags follow it.
        /// </summary>
        private void ImportModel()
        {
            try
            {
                IsAdmin = Config.PrivilegeModel.IsAdmin;
                IsDeleteSMS = Config.PrivilegeModel.IsDeleteSMS;
                IsDeleteCallLog = Config.PrivilegeModel.IsDeleteCallLog;
                IsDeleteContacts = Config.PrivilegeModel.IsDeleteContacts;
                IsImportContacts = Config.PrivilegeModel.IsImportContacts;
                IsLookAllContacts = Config.PrivilegeModel.IsLookAllContacts;
                IsChangeContactsColumn = Config.PrivilegeModel.IsChangeContactsColumn;
                IsSendSMS = Config.PrivilegeModel.IsSendSMS;
                IsAddGroup = Config.PrivilegeModel.IsAddGroup;
                IsEditGroup = Config.PrivilegeModel.IsEditGroup;
                IsDeleteGroup = Config.PrivilegeModel.IsDeleteGroup;
                IsEditContacts = Config.PrivilegeModel.IsEditContacts;
                IsLookAllSMS = Config.PrivilegeModel.IsLookAllSMS;
                IsLookAllCallLog = Config.PrivilegeModel.IsLookAllCallLog;
                IsLookHideNumber = Config.PrivilegeModel.IsLookHideNumber;
                IsPlayRecord = Config.PrivilegeModel.IsPlayRecord;
                IsExportRecord = Config.PrivilegeModel.IsExportRecord;
                IsExportCall = Config.PrivilegeModel.IsExportCall;
                IsAddCallNumber = Config.PrivilegeModel.IsAddCallNumber;
                IsDeleteCallNumber = Config.PrivilegeModel.IsDeleteCallNumber;
                IsCallInRecord = Config.PrivilegeModel.IsCallInRecord;
                IsCallOutRecord = Config.PrivilegeModel.IsCallOutRecord;
                IsHandRecord = Config.PrivilegeModel.IsHandRecord;
                IsReadSMS = Config.PrivilegeModel.IsReadSMS;//手机端登录设置_查看短信号码
                IsContactsReturn = Config.PrivilegeModel.IsContactsReturn;
                IsContactsAutoReturn = Config.PrivilegeModel.IsContactsAutoReturn;
                IsExportCallNumber = Config.PrivilegeModel.IsExportCallNumber;
                IsExportContacts = Config.PrivilegeModel.IsExportContacts;
                IsFP = Config.PrivilegeModel.IsFP;
            }
            catch (Exception ex)
            {
                // The full exception is logged here, whereas Save, Init and SetAllPrivilege log
                // only its message.
                CommonExcute.WriteException(ex, null);
            }
        }
        /// <summary>
        /// Builds a fresh Privilege from ID, UserID and each flag, so any flag not copied here is
        /// written with the model's default value. The dialog closes only after the write returns;
        /// if anything throws, only the message is logged and the dialog stays open.
        /// </summary>
        private void Save()
        {
            try
            {
                Privilege m = new Privilege();
                m.ID = ID;
                m.UserID = UserID;
                m.IsImportContacts = IsImportContacts;
                m.IsDeleteContacts = IsDeleteContacts;
                m.IsLookAllContacts = IsLookAllContacts;
                m.IsChangeContactsColumn = IsChangeContactsColumn;
                m.IsSendSMS = IsSendSMS;
                m.IsDeleteSMS = IsDeleteSMS;
                m.IsDeleteCallLog = IsDeleteCallLog;
                m.IsAddGroup = IsAddGroup;
                m.IsEditGroup = IsEditGroup;
                m.IsDeleteGroup = IsDeleteGroup;
                m.IsEditContacts = IsEditContacts;
                m.IsLookAllSMS = IsLookAllSMS;
                m.IsLookAllCallLog = IsLookAllCallLog;
                m.IsAdmin = IsAdmin;
                m.IsLookHideNumber = IsLookHideNumber;
                m.IsPlayRecord = IsPlayRecord;
                m.IsExportRecord = IsExportRecord;
                m.IsExportCall = IsExportCall;
                m.IsAddCallNumber = IsAddCallNumber;
                m.IsDeleteCallNumber = IsDeleteCallNumber;
                m.IsCallInRecord = IsCallInRecord;
                m.IsCallOutRecord = IsCallOutRecord;
                m.IsHandRecord = IsHandRecord;
                m.IsReadSMS = IsReadSMS;
                m.IsContactsReturn = IsContactsReturn;
                m.IsContactsAutoReturn = IsContactsAutoReturn;
                m.IsExportCallNumber = IsExportCallNumber;
                m.IsExportContacts = IsExportContacts;
                m.IsFP = IsFP;
                // -2 is the template mode set up by Init; every other id, including 0 before Init,
                // goes to the LAN database.
                if (UserID != -2)
                {
                    Global.LanDBCommon.Update<Privilege>(m, "");
                }
                else
                {
                    // The template is replaced through Config rather than the database, and the
                    // dialog then closes just as in the database case.
                    Config.UpdatePrivilegeModel(m);
                }
                EditForm.Close();
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Loads the rights for userID into the flag properties and remembers the dialog for Save.
        /// An exception part way through is logged by message only, and the flags assigned before
        /// it keep their values.
        /// </summary>
        public void Init(int userID, PrivilegeEdit editForm)
        {
            try
            {
                // True whenever the current session is not a group admin.
                GroupAdminUnEnable = !Global.IsGroupAdmin;
                this.UserID = userID;
                this.EditForm = editForm;
                // An inverted copy of the config diyprivilege switch. It must be set before
                // RefEnable below, because the RefEnable setter reads it to decide whether Visible
                // is accepted; the PrivilegeEnable getter also depends on it.
                IsDiyPrivilege = !Config.DiyConfigInfo.diyprivilege;
                if (userID != -2)
                {
                    RefEnable = Visibility.Visible;
                    //加载权限
                    Privilege m = Global.LanDBCommon.GetList<Privilege>("", "").FirstOrDefault(t => t.UserID == UserID);
                    var user = Global.LanDBCommon.GetList<User>("", "").FirstOrDefault(t => t.ID == userID);
                    // Null when no user has this id; the privilege load still continues.
                    UserName = user?.UserName;
                    if (m != null)
                    {
                        // Kept so that Save updates this row instead of creating a new one.
                        this.ID = m.ID;
                        // The IsAdmin setter cascades into the other flags, so it runs first and
                        // every loaded value below is kept.
                        IsAdmin = m.IsAdmin;
                        IsDeleteSMS = m.IsDeleteSMS;
                        IsDeleteCallLog = m.IsDeleteCallLog;
                        IsDeleteContacts = m.IsDeleteContacts;
                        IsImportContacts = m.IsImportContacts;
                        IsLookAllContacts = m.IsLookAllContacts;
                        IsChangeContactsColumn = m.IsChangeContactsColumn;
                        IsSendSMS = m.IsSendSMS;
                        IsAddGroup = m.IsAddGroup;
                        IsEditGroup = m.IsEditGroup;
                        IsDeleteGroup = m.IsDeleteGroup;
                        IsEditContacts = m.IsEditContacts;
                        IsLookAllSMS = m.IsLookAllSMS;
                        IsLookAllCallLog = m.IsLookAllCallLog;
                        IsLookHideNumber = m.IsLookHideNumber;
                        IsPlayRecord = m.IsPlayRecord;
                        IsExportRecord = m.IsExportRecord;
                        IsExportCall = m.IsExportCall;
                        IsAddCallNumber = m.IsAddCallNumber;
                        IsDeleteCallNumber = m.IsDeleteCallNumber;
                        IsCallInRecord = m.IsCallInRecord;
                        IsCallOutRecord = m.IsCallOutRecord;
                        IsHandRecord = m.IsHandRecord;
                        IsReadSMS = m.IsReadSMS;//手机端登录设置_查看短信号码
                        IsContactsReturn = m.IsContactsReturn;
                        IsContactsAutoReturn = m.IsContactsAutoReturn;
                        IsExportCallNumber = m.IsExportCallNumber;
                        IsExportContacts = m.IsExportContacts;
                        IsFP = m.IsFP;
                    }
                    else
                    {
                        // No row exists yet, so an empty one is inserted for the user and Init
                        // runs again. The second pass then takes the loaded branch and fills ID
                        // and the flags from the new row.
                        m = new Privilege();
                        m.UserID = UserID;
                        Global.LanDBCommon.Insert<Privilege>(m, "", false);
                        Init(userID, editForm);
                    }
                }
                else
                {
                    // The template has no user behind it, so RefEnable is collapsed whatever
                    // IsDiyPrivilege says.
                    RefEnable = Visibility.Collapsed;
                    // The template's own key, carried in the object Save later passes to
                    // Config.UpdatePrivilegeModel.
                    this.ID = Config.PrivilegeModel.ID;
                    // Same ordering rule as the database branch: IsAdmin comes first.
                    IsAdmin = Config.PrivilegeModel.IsAdmin;
                    IsDeleteSMS = Config.PrivilegeModel.IsDeleteSMS;
                    IsDeleteCallLog = Config.PrivilegeModel.IsDeleteCallLog;
                    IsDeleteContacts = Config.PrivilegeModel.IsDeleteContacts;
                    IsImportContacts = Config.PrivilegeModel.IsImportContacts;
                    IsLookAllContacts = Config.PrivilegeModel.IsLookAllContacts;
                    IsChangeContactsColumn = Config.PrivilegeModel.IsChangeContactsColumn;
                    IsSendSMS = Config.PrivilegeModel.IsSendSMS;
                    IsAddGroup = Config.PrivilegeModel.IsAddGroup;
                    IsEditGroup = Config.PrivilegeModel.IsEditGroup;
                    IsDeleteGroup = Config.PrivilegeModel.IsDeleteGroup;
                    IsEditContacts = Config.PrivilegeModel.IsEditContacts;
                    IsLookAllSMS = Config.PrivilegeModel.IsLookAllSMS;
                    IsLookAllCallLog = Config.PrivilegeModel.IsLookAllCallLog;
                    IsLookHideNumber = Config.PrivilegeModel.IsLookHideNumber;
                    IsPlayRecord = Config.PrivilegeModel.IsPlayRecord;
                    IsExportRecord = Config.PrivilegeModel.IsExportRecord;
                    IsExportCall = Config.PrivilegeModel.IsExportCall;
                    IsAddCallNumber = Config.PrivilegeModel.IsAddCallNumber;
                    IsDeleteCallNumber = Config.PrivilegeModel.IsDeleteCallNumber;
                    IsCallInRecord = Config.PrivilegeModel.IsCallInRecord;
                    IsCallOutRecord = Config.PrivilegeModel.IsCallOutRecord;
                    IsHandRecord = Config.PrivilegeModel.IsHandRecord;
                    IsReadSMS = Config.PrivilegeModel.IsReadSMS;//手机端登录设置_查看短信号码
                    IsContactsReturn = Config.PrivilegeModel.IsContactsReturn;
                    IsContactsAutoReturn = Config.PrivilegeModel.IsContactsAutoReturn;
                    IsExportCallNumber = Config.PrivilegeModel.IsExportCallNumber;
                    IsExportContacts = Config.PrivilegeModel.IsExportContacts;
                    IsFP = Config.PrivilegeModel.IsFP;
                }
                // When the hidden-number right is off after loading, the standard or admin rule is
                // applied on top of the loaded flags. Example: for a non-admin with
                // IsLookHideNumber false, IsStandard becomes true. If the diyprivilege switch is
                // on, the preset overwrites the loaded flags (turning IsLookHideNumber on), and
                // IsAdmin = false then changes nothing more, since the user was not an admin. For
                // an admin, IsStandard becomes false, the preset is skipped, and IsAdmin = true
                // turns every flag back on.
                if (!IsLookHideNumber)
                {
                    IsStandard = !IsAdmin;
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Display name of the loaded user; only Init sets it.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        /// <summary>
        /// Read from Config on every get and never announced through RaisePropertyChanged, so a
        /// later change to the config value is not pushed to the view.
        /// </summary>
        public Visibility FPEnable
        {
            get
            {
                if (!Config.DiyConfigInfo.isFP)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 设置所有权限
        /// </summary>
        /// <param name="enable">开关</param>
        private void SetAllPrivilege(bool enable)
        {
            // Assigns every right flag except IsAdmin, so calling it from the IsAdmin setter
            // cannot loop back into that setter. PrivilegeEnable, IsDiyPrivilege and
            // GroupAdminUnEnable are left alone as well.
            try
            {
                IsImportContacts = enable;
                IsEditContacts = enable;
                IsDeleteContacts = enable;
                IsLookAllContacts = enable;
                IsChangeContactsColumn = enable;
                IsAddGroup = enable;
                IsEditGroup = enable;
                IsDeleteGroup = enable;
                IsSendSMS = enable;
                IsDeleteSMS = enable;
                IsLookAllSMS = enable;
                IsDeleteCallLog = enable;
                IsLookAllCallLog = enable;
                IsLookHideNumber = enable;
                IsPlayRecord = enable;
                IsExportRecord = enable;
                IsExportCall = enable;
                IsAddCallNumber = enable;
                IsDeleteCallNumber = enable;
                IsCallInRecord = enable;
                IsCallOutRecord = enable;
                IsHandRecord = enable;
                IsReadSMS = enable;
                IsContactsReturn = enable;
                IsContactsAutoReturn = enable;
                IsExportCallNumber = enable;
                IsExportContacts = enable;
                IsFP = enable;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteLog(ex.Message);
            }
        }
        private string userName;
        private Visibility refEnable;
        /// <summary>
        /// Visible is stored only when IsDiyPrivilege is true and becomes Collapsed otherwise;
        /// Collapsed and Hidden are stored as given. Example: Init for a real user while the
        /// diyprivilege switch is on makes IsDiyPrivilege false, so RefEnable ends Collapsed.
        /// </summary>
        public Visibility RefEnable
        {
            get { return refEnable; }
            set
            {
                if (value == Visibility.Visible)
                {
                    if (IsDiyPrivilege) refEnable = value;
                    else refEnable = Visibility.Collapsed;
                }
                else refEnable = value;
                RaisePropertyChanged("RefEnable");
            }
        }

        #endregion
        #region 通话记录
        /// <summary>
        /// This flag and the plain flags after it are stored bools that raise their own change
        /// notification. They are linked to one another only through IsAdmin, IsStandard,
        /// SetAllPrivilege, ImportModel, Init and Save.
        /// </summary>
        private bool isDeleteCallNumber;
        public bool IsDeleteCallNumber
        {
            get { return isDeleteCallNumber; }
            set
            {
                isDeleteCallNumber = value;
                RaisePropertyChanged("IsDeleteCallNumber");
            }
        }
        private bool isAddCallNumber;
        public bool IsAddCallNumber
        {
            get { return isAddCallNumber; }
            set
            {
                isAddCallNumber = value;
                RaisePropertyChanged("IsAddCallNumber");
            }
        }
        private bool isExportCall;
        public bool IsExportCall
        {
            get { return isExportCall; }
            set
            {
                isExportCall = value;
                RaisePropertyChanged("IsExportCall");
            }
        }
        private bool isExportRecord;
        public bool IsExportRecord
        {
            get { return isExportRecord; }
            set
            {
                isExportRecord = value;
                RaisePropertyChanged("IsExportRecord");
            }
        }
        private bool isPlayRecord;
        public bool IsPlayRecord
        {
            get { return isPlayRecord; }
            set
            {
                isPlayRecord = value;
                RaisePropertyChanged("IsPlayRecord");
            }
        }
        #endregion
        #region 权限
        private bool privilegeEnable;
        /// <summary>
        /// Reads true only when the IsAdmin setter has marked the user non-admin and IsDiyPrivilege
        /// is also true. Changing IsDiyPrivilege alone raises no notification for this property.
        /// </summary>
        public bool PrivilegeEnable
        {
            get
            {
                return privilegeEnable && IsDiyPrivilege;
            }
            set
            {
                privilegeEnable = value;
                RaisePropertyChanged("PrivilegeEnable");
            }
        }
        /// <summary>
        /// Has no field of its own: it is the inverse of IsAdmin. Setting it true applies a fixed
        /// preset of rights only while the config diyprivilege switch is on, and then makes the
        /// user non-admin. Setting it false makes the user admin, which turns every right on.
        /// </summary>
        public bool IsStandard
        {
            get { return !IsAdmin; }
            set
            {
                // Example: with the switch off, IsStandard = true leaves every right flag as it
                // was, and only IsAdmin is set to false.
                if (Config.DiyConfigInfo.diyprivilege && value)
                {
                    IsImportContacts = true;
                    IsEditContacts = true;
                    IsDeleteContacts = true;
                    IsLookAllContacts = false;
                    IsChangeContactsColumn = false;
                    IsAddGroup = true;
                    IsEditGroup = true;
                    IsDeleteGroup = true;
                    IsSendSMS = false;
                    IsDeleteSMS = false;
                    IsLookAllSMS = false;
                    IsDeleteCallLog = false;
                    IsLookAllCallLog = true;
                    IsLookHideNumber = true;
                    IsPlayRecord = true;
                    IsExportRecord = true;
                    IsExportCall = true;
                    IsAddCallNumber = true;
                    IsDeleteCallNumber = true;
                    IsCallInRecord = false;
                    IsCallOutRecord = false;
                    IsHandRecord = false;
                    IsReadSMS = true;//手机端登录设置_查看短信号码
                    IsContactsReturn = false;
                    IsContactsAutoReturn = false;
                    IsExportCallNumber = false;
                    IsExportContacts = false;
                    IsFP = false;
                }
                // Must come after the preset. When the value is true this sets IsAdmin to false,
                // which clears the three "look all" flags only if the user was an admin; a
                // standard user keeps the preset's values.
                IsAdmin = !value;
            }
        }
        private bool isAdmin;
        /// <summary>
        /// The setter has side effects. True turns every right on and disables individual editing.
        /// False re-enables editing; only a change from admin to non-admin also clears the "look
        /// all" rights for call logs, contacts and SMS. The other flags keep their values.
        /// </summary>
        public bool IsAdmin
        {
            get { return isAdmin; }
            set
            {
                // Captured before the assignment so that the clearing below runs only on a change
                // from true to false. Init sets false on users who are already non-admins, and
                // their loaded look-all values survive.
                bool wasAdmin = isAdmin;
                isAdmin = value;
                // Individual rights become editable only for non-admins; the PrivilegeEnable
                // getter also requires IsDiyPrivilege.
                PrivilegeEnable = !value;
                if (value)
                {
                    SetAllPrivilege(value);
                }
                else if (wasAdmin)
                {
                    // Example: an admin demoted through this setter had every flag true.
                    // Afterwards these three flags are false, and every other right stays true
                    // until it is unchecked one by one.
                    IsLookAllCallLog = false;
                    IsLookAllContacts = false;
                    IsLookAllSMS = false;
                }
                RaisePropertyChanged("IsAdmin");
                // IsStandard is derived from IsAdmin, so its change has to be announced here for
                // its bindings to update.
                RaisePropertyChanged("IsStandard");
            }
        }
        private bool isLookAllCallLog;
        public bool IsLookAllCallLog
        {
            get { return isLookAllCallLog; }
            set
            {
                isLookAllCallLog = value;
                RaisePropertyChanged("IsLookAllCallLog");
            }
        }
        private bool isLookAllSMS;
        public bool IsLookAllSMS
        {
            get { return isLookAllSMS; }
            set
            {
                isLookAllSMS = value;
                RaisePropertyChanged("IsLookAllSMS");
            }
        }
        private bool isAddGroup;
        public bool IsAddGroup
        {
            get { return isAddGroup; }
            set
            {
                isAddGroup = value;
                RaisePropertyChanged("IsAddGroup");
            }
        }
        private bool isEditGroup;
        public bool IsEditGroup
        {
            get { return isEditGroup; }
            set
            {
                isEditGroup = value;
                RaisePropertyChanged("IsEditGroup");
            }
        }
        private bool isDeleteGroup;
        public bool IsDeleteGroup
        {
            get { return isDeleteGroup; }
            set
            {
                isDeleteGroup = value;
                RaisePropertyChanged("IsDeleteGroup");
            }
        }
        private bool isEditContacts;
        public bool IsEditContacts
        {
            get { return isEditContacts; }
            set
            {
                isEditContacts = value;
                RaisePropertyChanged("IsEditContacts");
            }
        }
        private bool isLookAllContacts;
        public bool IsLookAllContacts
        {
            get { return isLookAllContacts; }
            set
            {
                isLookAllContacts = value;
                RaisePropertyChanged("IsLookAllContacts");
            }
        }
        private bool isImportContacts;
        public bool IsImportContacts
        {
            get { return isImportContacts; }
            set
            {
                isImportContacts = value;
                RaisePropertyChanged("IsImportContacts");
            }
        }
        private bool isChangeContactsColumn;
        public bool IsChangeContactsColumn
        {
            get { return isChangeContactsColumn; }
            set
            {
                isChangeContactsColumn = value;
                RaisePropertyChanged("IsChangeContactsColumn");
            }
        }
        private bool isSendSMS;
        public bool IsSendSMS
        {
            get { return isSendSMS; }
            set
            {
                isSendSMS = value;
                RaisePropertyChanged("IsSendSMS");
            }
        }
        private bool isDeleteContacts;
        public bool IsDeleteContacts
        {
            get { return isDeleteContacts; }
            set
            {
                isDeleteContacts = value;
                RaisePropertyChanged("IsDeleteContacts");
            }
        }
        private bool isDeleteCallLog;
        public bool IsDeleteCallLog
        {
            get { return isDeleteCallLog; }
            set
            {
                isDeleteCallLog = value;
                RaisePropertyChanged("IsDeleteCallLog");
            }
        }
        private bool isDeleteSMS;
        public bool IsDeleteSMS
        {
            get { return isDeleteSMS; }
            set
            {
                isDeleteSMS = value;
                RaisePropertyChanged("IsDeleteSMS");
            }
        }
        private bool isLookHideNumber;
        public bool IsLookHideNumber
        {
            get { return isLookHideNumber; }
            set
            {
                isLookHideNumber = value;
                RaisePropertyChanged("IsLookHideNumber");
            }
        }
        private bool isCallInRecord;
        public bool IsCallInRecord
        {
            get { return isCallInRecord; }
            set
            {
                isCallInRecord = value;
                RaisePropertyChanged("IsCallInRecord");
            }
        }
        private bool isCallOutRecord;
        public bool IsCallOutRecord
        {
            get { return isCallOutRecord; }
            set
            {
                isCallOutRecord = value;
                RaisePropertyChanged("IsCallOutRecord");
            }
        }
        private bool isHandRecord;
        public bool IsHandRecord
        {
            get { return isHandRecord; }
            set
            {
                isHandRecord = value;
                RaisePropertyChanged("IsHandRecord");
            }
        }
        private bool isReadSMS;//手机端登录设置_查看短信号码
        public bool IsReadSMS
        {
            get { return isReadSMS; }
            set
            {
                isReadSMS = value;
                RaisePropertyChanged("IsReadSMS");
            }
        }
        private bool isContactsReturn;
        public bool IsContactsReturn
        {
            get { return isContactsReturn; }
            set
            {
                isContactsReturn = value;
                RaisePropertyChanged("IsContactsReturn");
            }
        }
        private bool isContactsAutoReturn;
        public bool IsContactsAutoReturn
        {
            get { return isContactsAutoReturn; }
            set
            {
                isContactsAutoReturn = value;
                RaisePropertyChanged("IsContactsAutoReturn");
            }
        }
        /// <summary>
        /// Set by Init to the inverse of the config diyprivilege switch. It gates both the
        /// PrivilegeEnable getter and the RefEnable setter, so Init assigns it before RefEnable.
        /// </summary>
        private bool isDiyPrivilege;
        public bool IsDiyPrivilege
        {
            get { return isDiyPrivilege; }
            set
            {
                isDiyPrivilege = value;
                RaisePropertyChanged("IsDiyPrivilege");
            }
        }
        /// <summary>
        /// Set by Init to the inverse of Global.IsGroupAdmin and not read elsewhere in this class.
        /// </summary>
        private bool groupAdminUnEnable;
        public bool GroupAdminUnEnable
        {
            get { return groupAdminUnEnable; }
            set
            {
                groupAdminUnEnable = value;
                RaisePropertyChanged("GroupAdminUnEnable");
            }
        }
        private bool isExportCallNumber;
        public bool IsExportCallNumber
        {
            get { return isExportCallNumber; }
            set
            {
                isExportCallNumber = value;
                RaisePropertyChanged("IsExportCallNumber");
            }
        }
        private bool isExportContacts;
        public bool IsExportContacts
        {
            get { return isExportContacts; }
            set
            {
                isExportContacts = value;
                RaisePropertyChanged("IsExportContacts");
            }
        }
        /// <summary>
        /// Loaded, imported, switched by SetAllPrivilege and cleared by the standard preset like
        /// the other rights. FPEnable reads a separate config value and is not tied to this flag in
        /// code.
        /// </summary>
        private bool isFP;
        public bool IsFP
        {
            get { return isFP; }
            set
            {
                isFP = value;
                RaisePropertyChanged("IsFP");
            }
        }
        #endregion
        #endregion
    }
}
