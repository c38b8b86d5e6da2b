/*
 * Adds an attached Html property to WebBrowser and navigates the browser each time the value
 * changes; the value is used as the URI for Source, not as markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Classes
{
    public class BrowserBehavior
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
            "Html", typeof(string), typeof(BrowserBehavior), new FrameworkPropertyMetadata(OnHtmlChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var browser = dependencyObject as WebBrowser;
            // Nothing happens when the property is attached to anything other than a WebBrowser.
            if (browser == null) return;

            // A non-empty string must be an absolute URI, or the Uri constructor throws. A null or
            // empty value clears Source.
            browser.Source = (e.NewValue as string) is string uri && uri.Length > 0
                ? new System.Uri((string)e.NewValue)
                : null;
        }
    }
}
