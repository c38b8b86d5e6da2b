/*
 * Date picker whose empty text box shows the current culture's short date pattern as a light gray
 * watermark.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SELRELIA.Patients.Common
{
    public class CustomDatePicker : DatePicker
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var tb = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
            // Applies the text box's template first so that its PART_Watermark element exists when
            // FindName looks it up.
            tb.ApplyTemplate();
            var wm = tb.Template.FindName("PART_Watermark", tb) as ContentControl;
            wm.Content = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            wm.Foreground = Brushes.LightGray;
        }
    }

}
