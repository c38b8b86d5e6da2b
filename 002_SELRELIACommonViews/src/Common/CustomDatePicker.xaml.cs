/*
 * A DatePicker that, once its template is applied, sets fixed foreground and border colours and
 * font size 14. It also replaces the watermark with the current culture's short date pattern.
 */
using System.Windows.Media;

namespace SELRELIA.CommonViews.Common;

public class CustomDatePicker : System.Windows.Controls.DatePicker
{
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Template parts exist only after base.OnApplyTemplate. The text box's own template must
        // be applied before PART_Watermark can be found inside it.
        System.Windows.Controls.Primitives.DatePickerTextBox textBox = GetTemplateChild("PART_TextBox") as System.Windows.Controls.Primitives.DatePickerTextBox;
        textBox.ApplyTemplate();
        Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#1b717a");
        BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#01b2c6");
        FontSize = 14;

        // Find the watermark content control
        System.Windows.Controls.ContentControl watermarkControl = textBox.Template.FindName(
            "PART_Watermark", textBox) as System.Windows.Controls.ContentControl;

        // Set the watermark text to the current date format
        watermarkControl.Content = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        watermarkControl.Foreground = System.Windows.Media.Brushes.LightGray;
    }
}
