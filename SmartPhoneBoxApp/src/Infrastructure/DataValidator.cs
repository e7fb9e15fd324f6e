using System;
using System.Windows;

namespace SmartPhoneBoxApp.Infrastructure
{
    public class DataValidator : IValidator
    {
        public string ErrorMessage { get; set; }

        public string PropertyName { get; set; }

        public Func<bool> ValidateProcess { get; set; }

        /// <summary>
        /// Replaces any earlier message; returns void, so calls cannot be chained.
        /// </summary>
        public void WithMessage(string msg)
        {
            this.ErrorMessage = msg;

        }
    }
}
