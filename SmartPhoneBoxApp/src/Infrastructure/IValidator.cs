/*
 * Describes a validation rule as a property name, a bool-returning check and an error message that
 * WithMessage sets.
 */
using System;

namespace SmartPhoneBoxApp.Infrastructure
{
    public interface IValidator 
    {
           string PropertyName { get; set; }
           Func<bool> ValidateProcess { get; set; }
           string ErrorMessage { get; set; }

           void WithMessage(string msg);

    }
}
