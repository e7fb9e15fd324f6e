/*
 * Builds the application's view-model registry on MvvmLight's process-wide SimpleIoc.Default
 * container and exposes one getter per view model for data binding. The constructor must run
 * first: it points the CommonServiceLocator at that container and registers every view-model type,
 * and all getters then resolve through ServiceLocator.Current. Registration only records a type.
 * SimpleIoc creates an instance on the first request and, because no key is passed, hands back
 * that same instance on later requests, so every view or caller reading a property shares one
 * object per type. A few getters are static, so code can reach those view models without holding a
 * locator instance.
 */
namespace SmartPhoneBoxApp.ViewModel
{
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.Ioc;

    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// Use the <strong>mvvmlocatorproperty</strong> snippet to add ViewModels
    /// to this locator.
    /// </para>
    /// <para>
    /// In Silverlight and WPF, place the ViewModelLocator in the App.xaml resources:
    /// </para>
    /// <code>
    /// &lt;Application.Resources&gt;
    ///     &lt;vm:ViewModelLocator xmlns:vm="clr-namespace:SmartPhoneBoxApp.ViewModel"
    ///                                     x:Key="Locator" /&gt;
    /// &lt;/Application.Resources&gt;
    /// </code>
    /// <para> Then use:</para>
    /// <code>DataContext="{Binding Source={StaticResource Locator}, Path=ViewModelName}"</code>
    /// <para>
    /// You can also use Blend to do all this with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // This must precede any property read, because every getter below goes through
            // ServiceLocator.Current, and this is where the provider is set. The static getters
            // have no instance of their own, so they work only after some ViewModelLocator has
            // been constructed, for example by the App.xaml resource. SimpleIoc.Default is a
            // single shared container, so constructing a second locator repeats all of these calls
            // against the same registrations.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
          
            // Register<T>() with no factory and no key only records the concrete type. SimpleIoc
            // builds the object on the first GetInstance call and resolves constructor parameters
            // from this same container at that moment. Because of that, the order of these
            // Register lines does not matter when one view model takes another as a constructor
            // argument, as long as every type is registered before anything resolves it.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SystemSetViewModel>();
            SimpleIoc.Default.Register<DeviceManageViewModel>();
            SimpleIoc.Default.Register<HelpPageViewModel>();
            SimpleIoc.Default.Register<PhoneNoticeViewModel>();
            SimpleIoc.Default.Register<HomeViewModel>();
            SimpleIoc.Default.Register<HangupParaSetViewModel>();
            SimpleIoc.Default.Register<HangupParaEditViewModel>();
            SimpleIoc.Default.Register<UpdatePageViewModel>();
            SimpleIoc.Default.Register<BasiSetViewModel>();
            SimpleIoc.Default.Register<ContactsViewModel>();
            SimpleIoc.Default.Register<ContactsColumnEditViewModel>();
            SimpleIoc.Default.Register<ContactsEditViewModel>();
            SimpleIoc.Default.Register<CallLogViewModel>();

            // Adding a view model takes two edits: a Register call in this block and a getter
            // further down. A getter for a type that was never registered here cannot be resolved
            // by the container.
            SimpleIoc.Default.Register<CallNumberViewModel>();
            SimpleIoc.Default.Register<SMSManageViewModel>();
            SimpleIoc.Default.Register<CallDetailsViewModel>();
            SimpleIoc.Default.Register<DialKeyBoardViewModel>();
            SimpleIoc.Default.Register<SMSInterfaceViewModel>();
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<SendProblemViewModel>();
            SimpleIoc.Default.Register<ReportCountViewModel>();
            SimpleIoc.Default.Register<CallRemarkTempLateViewModel>();
            SimpleIoc.Default.Register<SpeechRecognActionSetViewModel>();
            SimpleIoc.Default.Register<SpeechRecognActionEditViewModel>();
            SimpleIoc.Default.Register<AutoRepairViewModel>();
            SimpleIoc.Default.Register<AISetViewModel>();
            SimpleIoc.Default.Register<RecognSignSetViewModel>();
            SimpleIoc.Default.Register<RecognSignEditViewModel>();
            SimpleIoc.Default.Register<RecognSignDetailEditViewModel>();
         
            // Registration is keyed by the full type, so each entry in this list stands on its own
            // regardless of how similar the names look.
            SimpleIoc.Default.Register<SelectPhoneViewModel>();
            SimpleIoc.Default.Register<PeripheralManageViewModel>();
            SimpleIoc.Default.Register<TaskRemindViewModel>();
            SimpleIoc.Default.Register<TaskRemindEditViewModel>();
            SimpleIoc.Default.Register<TaskRemindNoticeViewModel>();
            SimpleIoc.Default.Register<AIUnRecordQueryViewModel>();
            SimpleIoc.Default.Register<AIAnswerViewModel>();
            // The LanViewModel-qualified types go into the same default container as the
            // unqualified ones. They are told apart by their full type, not by the short class
            // name.
            SimpleIoc.Default.Register<LanViewModel.LanManageViewModel>();
            SimpleIoc.Default.Register<LanViewModel.UserManageViewModel>();
            SimpleIoc.Default.Register<LanViewModel.UserEditViewModel>();
            SimpleIoc.Default.Register<LanViewModel.PrivilegeEditViewModel>();
            SimpleIoc.Default.Register<LanViewModel.PrivilegeManagementViewModel>();
            SimpleIoc.Default.Register<LanViewModel.SelectUserViewModel>();
            SimpleIoc.Default.Register<LanViewModel.DataPrivilegeManageViewModel>();
            SimpleIoc.Default.Register<LanViewModel.DataImportViewModel>();
            SimpleIoc.Default.Register<LanViewModel.ContactsManageViewModel>();
            SimpleIoc.Default.Register<LanViewModel.CallNumberManageViewModel>();
            SimpleIoc.Default.Register<EasyAISetViewModel>();
            SimpleIoc.Default.Register<SIMCBBindingViewModel>();
            SimpleIoc.Default.Register<PollingSetViewModel>();
            SimpleIoc.Default.Register<ContactsColumnOrderViewModel>();
            SimpleIoc.Default.Register<LanViewModel.UserGroupManageViewModel>();
            SimpleIoc.Default.Register<CBSIMStateViewModel>();
            SimpleIoc.Default.Register<FileManageViewModel>();
            SimpleIoc.Default.Register<SelecteDeviceViewModel>();
            SimpleIoc.Default.Register<HmdManageViewModel>();
            SimpleIoc.Default.Register<YXDeviceViewModel>();
        }
        /// <summary>
        /// XAML binds to this through the Locator resource with Path=Main. Each read returns the
        /// container's cached instance rather than a new one, so every view bound here shares one
        /// MainViewModel and its state.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Like the other getters, this one stores nothing in the locator. The single cached
        /// instance lives in SimpleIoc, so reading the property again costs only a container
        /// lookup.
        /// </summary>
        public SystemSetViewModel SystemSetVM
        {
            get { return ServiceLocator.Current.GetInstance<SystemSetViewModel>(); }

        }

        /// <summary>
        /// This getter is static, so code can call ViewModelLocator.DeviceManageVM directly without
        /// a locator instance. It still needs a locator to have been constructed earlier so that
        /// ServiceLocator.Current has a provider.
        /// </summary>
        public static DeviceManageViewModel DeviceManageVM
        {
            get { return ServiceLocator.Current.GetInstance<DeviceManageViewModel>(); }

        }

        public HelpPageViewModel HelpPageVM
        {
            get { return ServiceLocator.Current.GetInstance<HelpPageViewModel>(); }

        }

        public PhoneNoticeViewModel PhoneNoticeVM
        {
            get { return ServiceLocator.Current.GetInstance<PhoneNoticeViewModel>(); }

        }
        /// <summary>
        /// A static getter, so code can reach HomeViewModel without holding the locator. It returns
        /// the same object that any instance-based resolution of HomeViewModel gets from the shared
        /// container.
        /// </summary>
        public static HomeViewModel HomeVM
        {
            get { return ServiceLocator.Current.GetInstance<HomeViewModel>(); }

        }
        public HangupParaSetViewModel HangupParaSetVM
        {
            get { return ServiceLocator.Current.GetInstance<HangupParaSetViewModel>(); }

        }

        public HangupParaEditViewModel HangupParaEditVM
        {
            get { return ServiceLocator.Current.GetInstance<HangupParaEditViewModel>(); }

        }
        public UpdatePageViewModel UpdatePageVM
        {
            get { return ServiceLocator.Current.GetInstance<UpdatePageViewModel>(); }

        }
        public BasiSetViewModel BasiSetVM
        {
            get { return ServiceLocator.Current.GetInstance<BasiSetViewModel>(); }

        }
        public ContactsViewModel ContactsVM
        {
            get { return ServiceLocator.Current.GetInstance<ContactsViewModel>(); }

        }

        /// <summary>
        /// The three contact-related getters around here each resolve a distinct registered type.
        /// Any state they share has to pass through those view models themselves, because the
        /// locator keeps nothing between calls.
        /// </summary>
        public ContactsColumnEditViewModel ContactsColumnEditVM
        {
            get { return ServiceLocator.Current.GetInstance<ContactsColumnEditViewModel>(); }

        }
        public ContactsEditViewModel ContactsEditVM
        {
            get { return ServiceLocator.Current.GetInstance<ContactsEditViewModel>(); }

        }
        public CallLogViewModel CallLogVM
        {
            get { return ServiceLocator.Current.GetInstance<CallLogViewModel>(); }

        }

        public CallNumberViewModel CallNumberVM
        {
            get { return ServiceLocator.Current.GetInstance<CallNumberViewModel>(); }

        }

        /// <summary>
        /// A static getter that follows the same rule as the other static ones: it works only once
        /// the constructor has set the locator provider.
        /// </summary>
        public static SMSManageViewModel SMSManageVM
        {
            get { return ServiceLocator.Current.GetInstance<SMSManageViewModel>(); }

        }
        public CallDetailsViewModel CallDetailsVM
        {
            get { return ServiceLocator.Current.GetInstance<CallDetailsViewModel>(); }

        }

        public DialKeyBoardViewModel DialKeyBoardVM
        {
            get { return ServiceLocator.Current.GetInstance<DialKeyBoardViewModel>(); }

        }
        public SMSInterfaceViewModel SMSInterfaceVM
        {
            get { return ServiceLocator.Current.GetInstance<SMSInterfaceViewModel>(); }

        }
        public LoginViewModel LoginVM
        {
            get { return ServiceLocator.Current.GetInstance<LoginViewModel>(); }

        }
        public SendProblemViewModel SendProblemVM
        {
            get { return ServiceLocator.Current.GetInstance<SendProblemViewModel>(); }

        }
        public ReportCountViewModel ReportCountVM
        {
            get { return ServiceLocator.Current.GetInstance<ReportCountViewModel>(); }

        }
        public CallRemarkTempLateViewModel CallRemarkTempLateVM
        {
            get { return ServiceLocator.Current.GetInstance<CallRemarkTempLateViewModel>(); }

        }
      
        public SpeechRecognActionSetViewModel SpeechRecognActionSetVM
        {
            get { return ServiceLocator.Current.GetInstance<SpeechRecognActionSetViewModel>(); }

        }
        public SpeechRecognActionEditViewModel SpeechRecognActionEditVM
        {
            get { return ServiceLocator.Current.GetInstance<SpeechRecognActionEditViewModel>(); }

        }
        /// <summary>
        /// A static getter whose instance comes from the same cache as every other request for
        /// AutoRepairViewModel.
        /// </summary>
        public static AutoRepairViewModel AutoRepairVM
        {
            get { return ServiceLocator.Current.GetInstance<AutoRepairViewModel>(); }

        }
        public AISetViewModel AISetVM
        {
            get { return ServiceLocator.Current.GetInstance<AISetViewModel>(); }

        }
        public RecognSignSetViewModel RecognSignSetVM
        {
            get { return ServiceLocator.Current.GetInstance<RecognSignSetViewModel>(); }

        }
        public RecognSignEditViewModel RecognSignEditVM
        {
            get { return ServiceLocator.Current.GetInstance<RecognSignEditViewModel>(); }

        }
        public RecognSignDetailEditViewModel RecognSignDetailEditVM
        {
            get { return ServiceLocator.Current.GetInstance<RecognSignDetailEditViewModel>(); }

        }
      
        public SelectPhoneViewModel SelectPhoneVM
        {
            get { return ServiceLocator.Current.GetInstance<SelectPhoneViewModel>(); }

        }
        /// <summary>
        /// The property name is PeripheralManageVN, and binding paths have to use that exact
        /// spelling to reach PeripheralManageViewModel.
        /// </summary>
        public PeripheralManageViewModel PeripheralManageVN
        {
            get { return ServiceLocator.Current.GetInstance<PeripheralManageViewModel>(); }

        }
        public TaskRemindViewModel TaskRemindVM
        {
            get { return ServiceLocator.Current.GetInstance<TaskRemindViewModel>(); }

        }
        public TaskRemindEditViewModel TaskRemindEditVM
        {
            get { return ServiceLocator.Current.GetInstance<TaskRemindEditViewModel>(); }

        }
        public TaskRemindNoticeViewModel TaskRemindNoticeVM
        {
            get { return ServiceLocator.Current.GetInstance<TaskRemindNoticeViewModel>(); }

        }
        public AIUnRecordQueryViewModel AIUnRecordQueryVM
        {
            get { return ServiceLocator.Current.GetInstance<AIUnRecordQueryViewModel>(); }

        }

        public AIAnswerViewModel AIAnswerVM
        {
            get { return ServiceLocator.Current.GetInstance<AIAnswerViewModel>(); }

        }
        /// <summary>
        /// This getter and the following LanViewModel getters resolve the types registered in the
        /// qualified block of the constructor. Each returns that type's single shared instance.
        /// </summary>
        public LanViewModel.LanManageViewModel LanManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.LanManageViewModel>(); }

        }
    
        public LanViewModel.UserManageViewModel UserManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.UserManageViewModel>(); }

        }
        public LanViewModel.UserEditViewModel UserEditVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.UserEditViewModel>(); }

        }
      
        public LanViewModel.PrivilegeEditViewModel PrivilegeEditVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.PrivilegeEditViewModel>(); }

        }
        public LanViewModel.PrivilegeManagementViewModel PrivilegeManagementVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.PrivilegeManagementViewModel>(); }

        }
        public LanViewModel.SelectUserViewModel SelectUserVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.SelectUserViewModel>(); }

        }
        public LanViewModel.DataPrivilegeManageViewModel DataPrivilegeManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.DataPrivilegeManageViewModel>(); }

        }
        public LanViewModel.DataImportViewModel DataImportVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.DataImportViewModel>(); }

        }
        public LanViewModel.ContactsManageViewModel ContactsManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.ContactsManageViewModel>(); }

        }

        /// <summary>
        /// Every LanViewModel property in this run maps one-to-one onto a Register call. Removing
        /// either the registration or the getter leaves the other one unusable.
        /// </summary>
        public LanViewModel.CallNumberManageViewModel CallNumberManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.CallNumberManageViewModel>(); }

        }
        public EasyAISetViewModel EasyAISetVM
        {
            get { return ServiceLocator.Current.GetInstance<EasyAISetViewModel>(); }

        }
        public SIMCBBindingViewModel SIMCBBindingVM
        {
            get { return ServiceLocator.Current.GetInstance<SIMCBBindingViewModel>(); }

        }
        public PollingSetViewModel PollingSetVM
        {
            get { return ServiceLocator.Current.GetInstance<PollingSetViewModel>(); }

        }
        public ContactsColumnOrderViewModel ContactsColumnOrderVM
        {
            get { return ServiceLocator.Current.GetInstance<ContactsColumnOrderViewModel>(); }

        }

        /// <summary>
        /// This type is registered later in the constructor than the other LanViewModel types.
        /// Since registration order does not matter for resolution, it behaves the same as they do.
        /// </summary>
        public LanViewModel.UserGroupManageViewModel UserGroupManageVM
        {
            get { return ServiceLocator.Current.GetInstance<LanViewModel.UserGroupManageViewModel>(); }
        }
        /// <summary>
        /// A static getter named CMSIMStateVM that returns CBSIMStateViewModel. Callers and
        /// bindings must use this property name as written.
        /// </summary>
        public static CBSIMStateViewModel CMSIMStateVM
        {
            get { return ServiceLocator.Current.GetInstance<CBSIMStateViewModel>(); }
        }
        /// <summary>
        /// A static getter, like FileManageVM's neighbours, that code can call without a locator
        /// instance once the provider has been set.
        /// </summary>
        public static FileManageViewModel FileManageVM
        {
            get { return ServiceLocator.Current.GetInstance<FileManageViewModel>(); }
        }
        /// <summary>
        /// A static getter for SelecteDeviceViewModel, resolved from the shared container, so every
        /// caller sees the same instance.
        /// </summary>
        public static SelecteDeviceViewModel SelecteDeviceVM
        {
            get { return ServiceLocator.Current.GetInstance<SelecteDeviceViewModel>(); }
        }
        /// <summary>
        /// An instance getter, so XAML bindings reach it through the Locator resource rather than
        /// through a static reference.
        /// </summary>
        public HmdManageViewModel HmdManageVM
        {
            get { return ServiceLocator.Current.GetInstance<HmdManageViewModel>(); }
        }
        /// <summary>
        /// This getter reads the last type registered in the constructor, and like every other
        /// getter it returns that type's single cached instance.
        /// </summary>
        public YXDeviceViewModel YXDeviceVM
        {
            get { return ServiceLocator.Current.GetInstance<YXDeviceViewModel>(); }
        }
        public static void Cleanup()
        {
        }
    }
}
