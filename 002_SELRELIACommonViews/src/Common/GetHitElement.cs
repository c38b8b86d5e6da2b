/*
 * Finds the DataGridRow under a mouse click and ignores clicks on scroll bars.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SELRELIA.CommonViews.Common;

public class GetHitElement
{
    public static FrameworkElement GetTargetElement(MouseButtonEventArgs e)
    {
        FrameworkElement clickedRow = null;
        var dependencyObject = e.OriginalSource as DependencyObject;
        if (dependencyObject != null)
        {
            // Only the click source and its direct visual parent are checked for being a
            // ScrollBar. A match marks the event handled and returns null, so the caller does not
            // treat it as a row click.
            var clickedScrollbar = dependencyObject as ScrollBar;

            if (clickedScrollbar == null)
            {
                var visualParent = VisualTreeHelper.GetParent(dependencyObject);
                if (visualParent is ScrollBar)
                {
                    clickedScrollbar = visualParent as ScrollBar;
                }
            }

            if (clickedScrollbar != null)
            {
                e.Handled = true;
                return clickedRow;
            }
        }
        clickedRow = e.OriginalSource as FrameworkElement;

        // iterate the visual tree
        while (clickedRow != null && !(clickedRow is DataGridRow))
        {
            clickedRow = VisualTreeHelper.GetParent(clickedRow) as FrameworkElement;
        }

        return clickedRow;
    }
}
