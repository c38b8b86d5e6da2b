using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SELRELIA
{
    /// <summary>
    /// PasswordBox.Password is not a dependency property, so it cannot be bound. The attached
    /// BoundPassword property mirrors it both ways: setting BoundPassword sets the password, and
    /// typing in a PasswordBox whose BoundPassword is bound updates BoundPassword.
    /// </summary>
    public static class PasswordBoxManager
    {
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
            "BoundPassword", typeof(string), typeof(PasswordBoxManager),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundPasswordChanged));

        static PasswordBoxManager()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordChanged));
        }

        public static string GetBoundPassword(DependencyObject d) => (string)d.GetValue(BoundPasswordProperty);

        public static void SetBoundPassword(DependencyObject d, string value) => d.SetValue(BoundPasswordProperty, value);

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var password = e.NewValue as string ?? string.Empty;
            if (d is PasswordBox box && box.Password != password)
                box.Password = password;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (BindingOperations.IsDataBound(box, BoundPasswordProperty))
                box.SetCurrentValue(BoundPasswordProperty, box.Password);
        }
    }
}
