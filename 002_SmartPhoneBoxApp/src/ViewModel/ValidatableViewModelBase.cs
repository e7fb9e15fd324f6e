using GalaSoft.MvvmLight;
using SmartPhoneBoxApp.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SmartPhoneBoxApp.ViewModel
{
    /// <summary>
    /// ViewModelBase with IDataErrorInfo: a binding with ValidatesOnDataErrors asks for its
    /// property, and the first validator of that property whose ValidateProcess returns false gives
    /// the error text.
    /// </summary>
    public abstract class ValidatableViewModelBase : ViewModelBase, IDataErrorInfo
    {
        private readonly List<IValidator> validators = new List<IValidator>();

        /// <summary>
        /// 添加验证规则，返回的对象用WithMessage设置错误提示
        /// </summary>
        protected IValidator AddValidator(string propertyName, Func<bool> validateProcess)
        {
            IValidator validator = new DataValidator() { PropertyName = propertyName, ValidateProcess = validateProcess };
            validators.Add(validator);
            return validator;
        }

        public string this[string columnName]
        {
            get { return validators.FirstOrDefault(t => t.PropertyName == columnName && !t.ValidateProcess())?.ErrorMessage; }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, validators.Where(t => !t.ValidateProcess()).Select(t => t.ErrorMessage)); }
        }
    }
}
