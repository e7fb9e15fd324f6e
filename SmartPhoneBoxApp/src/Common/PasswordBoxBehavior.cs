/*
 * Lets a WPF PasswordBox take part in two-way data binding, since its Password property is not a
 * dependency property and cannot be bound directly. PasswordBoxHelper defines an attached Password
 * property whose change callback writes bound values into the box. PasswordBoxBehavior listens to
 * the box's PasswordChanged event and writes the typed text back into that attached property,
 * which the binding then passes on. Each side compares before writing, so a single change does not
 * bounce back and forth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SmartPhoneBoxApp.Common
{
    /// <summary>  
    /// use for XAML, so the password of a PasswordBox can be bound in MVVM,
    /// such as "&lt;PasswordBox c:PasswordBoxHelper.Password="{Binding Path=Password,Mode=TwoWay}" /&gt;"
    /// together with PasswordBoxBehavior, which syncs the typed password back to the property.
    /// </summary>  
    public static class PasswordBoxHelper
    {
        /// <summary>
        /// The attached property defaults to an empty string. It is registered with
        /// OnPasswordPropertyChanged so each new bound value reaches the box.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            string NewPassword = (string)e.NewValue;
            if (passwordBox != null)
            {
                // Skipping an unchanged value matters because setting Password raises
                // PasswordChanged, and the behavior would answer that by setting the attached
                // property again.
                if (passwordBox.Password != NewPassword)
                {
                    passwordBox.Password = NewPassword;
                }
            }
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }
    }

    public class PasswordBoxBehavior : Behavior<PasswordBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is subscribed once per attachment, and OnDetaching removes the same
            // handler.
            this.AssociatedObject.PasswordChanged += OnPasswordChanged;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            string password = PasswordBoxHelper.GetPassword(passwordBox);
            if (passwordBox != null)
            {
                if (passwordBox.Password != password)
                {
                    // Typing updates the attached property, whose callback then finds the values
                    // equal and leaves the box alone, which ends the round trip.
                    PasswordBoxHelper.SetPassword(passwordBox, passwordBox.Password);
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }
    }
}
