// Stand-in for MaterialDesignThemes.Wpf.PackIconKind: the icons this program names.
namespace MaterialDesignThemes.Wpf;

public enum PackIconKind
{
    CalendarOutline,
    CalendarPlus,
    Doctor,
    Hospital,
}
