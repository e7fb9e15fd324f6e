using GalaSoft.MvvmLight;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// Base of the view models with validated input (CallNumberViewModel); it adds nothing that
    /// they call yet.
    /// </summary>
    public abstract class ValidatableViewModelBase : ViewModelBase
    {
    }
}
