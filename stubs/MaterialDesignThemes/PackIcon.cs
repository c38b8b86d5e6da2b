// Stand-in for MaterialDesignThemes.Wpf.PackIcon: a control that draws the icon its Kind names, in its foreground colour.
namespace MaterialDesignThemes.Wpf;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// A small picture chosen by <see cref="Kind"/>, drawn on a 24 by 24 grid stretched to the
/// control's size.
/// </summary>
public class PackIcon : Control
{
    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
        new FrameworkPropertyMetadata(default(PackIconKind), FrameworkPropertyMetadataOptions.AffectsRender));

    // Plain drawings of each kind, in path markup on a 24 by 24 grid.
    private static readonly Dictionary<PackIconKind, Geometry> Drawings = new Dictionary<PackIconKind, Geometry>
    {
        [PackIconKind.CalendarOutline] = Geometry.Parse(
            "M3,4 H21 V21 H3 Z M5,9 V19 H19 V9 Z M7,2 H9 V5 H7 Z M15,2 H17 V5 H15 Z"),
        [PackIconKind.CalendarPlus] = Geometry.Parse(
            "M3,4 H21 V21 H3 Z M5,9 V19 H19 V9 Z M7,2 H9 V5 H7 Z M15,2 H17 V5 H15 Z M11,10 H13 V13 H16 V15 H13 V18 H11 V15 H8 V13 H11 Z"),
        [PackIconKind.Doctor] = Geometry.Parse(
            "M12,2 A4,4 0 1 1 11.99,2 Z M4,22 V19 C4,15.5 7.5,13 12,13 C16.5,13 20,15.5 20,19 V22 Z M15,16 V17.5 H13.5 V19 H15 V20.5 H16.5 V19 H18 V17.5 H16.5 V16 Z"),
        [PackIconKind.Hospital] = Geometry.Parse(
            "M3,22 V6 H8 V2 H16 V6 H21 V22 H14 V17 H10 V22 Z M11,4 V6 H9 V8 H11 V10 H13 V8 H15 V6 H13 V4 Z"),
    };

    static PackIcon()
    {
        WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        ForegroundProperty.OverrideMetadata(typeof(PackIcon),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
    }

    /// <summary>
    /// Which icon is shown.
    /// </summary>
    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        if (!Drawings.TryGetValue(Kind, out var geometry) || ActualWidth <= 0 || ActualHeight <= 0)
        {
            return;
        }

        double scale = System.Math.Min(ActualWidth, ActualHeight) / 24.0;
        drawingContext.PushTransform(new TranslateTransform((ActualWidth - 24 * scale) / 2, (ActualHeight - 24 * scale) / 2));
        drawingContext.PushTransform(new ScaleTransform(scale, scale));
        drawingContext.DrawGeometry(Foreground, null, geometry);
        drawingContext.Pop();
        drawingContext.Pop();
    }
}
