// Stand-in for MaterialDesignThemes.Wpf.ClockDisplayMode: which hand of the clock a click sets.
namespace MaterialDesignThemes.Wpf;

public enum ClockDisplayMode
{
    Hours,
    Minutes,
}
