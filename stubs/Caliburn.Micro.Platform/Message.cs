// Stand-in for Caliburn.Micro's WPF half: the Message.Attach attached property.
using System.Text.RegularExpressions;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach runs view model methods on an element's events: "M" or "M(params)" on the
    /// element's convention event, or "[Event E] = [Action M(params)]", several separated by ';'.
    /// Parameters are $source, $eventArgs, $view, $dataContext or literals ('quoted' or bare).
    /// </summary>
    public static class Message
    {
        private static readonly Regex LongForm = new(@"^\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(.+?)\s*\]$");
        private static readonly Regex Call = new(@"^(\w+)\s*(?:\((.*)\))?$");

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (var message in ((string)e.NewValue ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var longForm = LongForm.Match(message);
                var eventName = longForm.Success
                    ? longForm.Groups[1].Value
                    : ConventionManager.GetElementConvention(d.GetType())?.EventName
                        ?? throw new InvalidOperationException($"{d.GetType().Name} has no default event for \"{message}\".");
                var action = longForm.Success ? longForm.Groups[2].Value : message;
                var call = Call.Match(action);
                if (!call.Success)
                    throw new FormatException($"Cannot read the action \"{action}\".");
                var parameters = call.Groups[2].Success
                    ? call.Groups[2].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    : null;
                ActionMessage.Wire(d, eventName, call.Groups[1].Value, parameters);
            }
        }
    }
}
