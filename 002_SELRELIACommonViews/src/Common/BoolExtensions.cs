/*
 * Maps true to Visible and false to Collapsed, which also frees the element's layout space.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Common;

public static class BoolExtensions
{
    public static Visibility ToVisibility(this bool isVisible)
    {
        return isVisible ? Visibility.Visible : Visibility.Collapsed;
    }
}
