/*
 * Date picker that, once its template is applied, restyles itself with fixed teal colours and font
 * size. It also shows the current culture's short date pattern as light grey watermark text inside
 * its text box.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace SELRELIA.Treatments.Common;

public class CustomDatePicker : DatePicker
{
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        DatePickerTextBox dpTextBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;

        dpTextBox.ApplyTemplate();
        Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom($"#1b717a"); ;
        BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom($"#01b2c6");
        FontSize = 14;

        // The watermark is part of the text box's own template, which is why that template is
        // applied first; otherwise FindName could find nothing.
        ContentControl cc = dpTextBox.Template.FindName("PART_Watermark", dpTextBox) as ContentControl;
        cc.Content = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        cc.Foreground = Brushes.LightGray;
    }
}
