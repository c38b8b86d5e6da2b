/*
 * Keeps every ScrollViewer that shares a group name scrolled to the same offsets. Setting the
 * attached ScrollGroup value registers the viewer in a static map and subscribes to its
 * ScrollChanged. An offset change is then copied to the other viewers of that group and recorded
 * as the group's last position. That stored position is applied to viewers that join or load
 * later. Unloading drops a viewer from the map, and its Loaded handler adds it back with its
 * current group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AgendaWpf.Common
{
    public class ScrollSynchronizer : DependencyObject
    {

        /// <summary>
        /// Attached string property: setting it on a ScrollViewer joins that viewer to the named
        /// group, and setting it to null or empty leaves the group. On any other element the value
        /// is only stored.
        /// </summary>
        public static readonly DependencyProperty ScrollGroupProperty =
        DependencyProperty.RegisterAttached(
          "ScrollGroup",
          typeof(string),
          typeof(ScrollSynchronizer),
          new PropertyMetadata(OnScrollGroupChanged));

        public static void SetScrollGroup(DependencyObject obj, string scrollGroup)
        {
            obj.SetValue(ScrollGroupProperty, scrollGroup);
        }

        public static string GetScrollGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(ScrollGroupProperty);
        }

        /// <summary>
        /// Maps each registered viewer to its group. A viewer is held here until its group is
        /// cleared or changed or it is unloaded, which keeps it from being collected meanwhile.
        /// </summary>
        static Dictionary<ScrollViewer, string> scrollViewers = new Dictionary<ScrollViewer, string>();
        /// <summary>
        /// Last offsets seen per group. They stay after all of the group's viewers leave, so a
        /// viewer that later joins the same group starts at that position.
        /// </summary>
        static Dictionary<string, double> horizontalScrollOffsets = new Dictionary<string, double>();
        static Dictionary<string, double> verticalScrollOffsets = new Dictionary<string, double>();

        private static void OnScrollGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer scrollViewer = d as ScrollViewer;
            if (scrollViewer != null)
            {
                // Leaving the old group unhooks the handlers. ScrollChanged is unhooked only while
                // the viewer is still in the map, because Unloaded has already removed it
                // otherwise.
                if (!string.IsNullOrEmpty((string)e.OldValue))
                {
                    scrollViewer.Loaded -= ScrollViewer_Loaded;
                    scrollViewer.Unloaded -= ScrollViewer_Unloaded;
                    if (scrollViewers.ContainsKey(scrollViewer))
                    {
                        scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                        scrollViewers.Remove(scrollViewer);
                    }
                }

                if (!string.IsNullOrEmpty((string)e.NewValue))
                {
                    // A viewer joining a group that already has a stored position scrolls to it.
                    // The first viewer of a new group instead records its own offsets as the
                    // group's starting point.
                    if (horizontalScrollOffsets.Keys.Contains((string)e.NewValue))
                    {

                        scrollViewer.ScrollToHorizontalOffset(horizontalScrollOffsets[(string)e.NewValue]);
                    }
                    else
                    {
                        horizontalScrollOffsets.Add((string)e.NewValue, scrollViewer.HorizontalOffset);
                    }

                    if (verticalScrollOffsets.Keys.Contains((string)e.NewValue))
                    {

                        scrollViewer.ScrollToVerticalOffset(verticalScrollOffsets[(string)e.NewValue]);
                    }
                    else
                    {
                        verticalScrollOffsets.Add((string)e.NewValue, scrollViewer.VerticalOffset);
                    }

                    scrollViewers.Add(scrollViewer, (string)e.NewValue);
                    scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                    // Loaded and Unloaded stay hooked while the group is set, so a viewer that is
                    // unloaded and then loaded again rejoins its group.
                    scrollViewer.Loaded += ScrollViewer_Loaded;
                    scrollViewer.Unloaded += ScrollViewer_Unloaded;
                }
            }
        }

        private static void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Remove returns false when the viewer is not in the map, so ScrollChanged is unhooked
            // only once.
            if (scrollViewers.Remove(scrollViewer))
            {
                scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        private static void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            string group = GetScrollGroup(scrollViewer);
            // The map check keeps the first Loaded after registration from adding the viewer a
            // second time.
            if (!string.IsNullOrEmpty(group) && !scrollViewers.ContainsKey(scrollViewer))
            {
                if (horizontalScrollOffsets.ContainsKey(group))
                {
                    scrollViewer.ScrollToHorizontalOffset(horizontalScrollOffsets[group]);
                }
                if (verticalScrollOffsets.ContainsKey(group))
                {
                    scrollViewer.ScrollToVerticalOffset(verticalScrollOffsets[group]);
                }
                scrollViewers.Add(scrollViewer, group);
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires when only the extent or viewport size changes; those events
            // are ignored here.
            if (e.VerticalChange != 0 || e.HorizontalChange != 0)
            {
                Scroll(sender as ScrollViewer);
            }
        }

        private static void Scroll(ScrollViewer changedScrollViewer)
        {
            // A viewer raising this event is in the map, since ScrollChanged is hooked only on
            // registration and unhooked on removal.
            string group = scrollViewers[changedScrollViewer];

            verticalScrollOffsets[group] = changedScrollViewer.VerticalOffset;
            horizontalScrollOffsets[group] = changedScrollViewer.HorizontalOffset;

            foreach (KeyValuePair<ScrollViewer, string> entry in scrollViewers.Where(s => s.Value == group && s.Key != changedScrollViewer))
            {

                // Example: A and B share a group and A scrolls vertically to 120, so B, at 0, is
                // moved to 120. B's own ScrollChanged then calls Scroll for B, which finds A
                // already at 120 and moves nothing, and that ends the loop. Vertical moves from a
                // viewer named "daysScroll" are not passed on.
                if (entry.Key.VerticalOffset != changedScrollViewer.VerticalOffset && changedScrollViewer.Name != "daysScroll")
                {
                    entry.Key.ScrollToVerticalOffset(changedScrollViewer.VerticalOffset);
                }
                // Horizontal moves from viewers named "IntervalsScroll" or "IntervalsScroll2" are
                // not passed on, though the group's stored offset is still updated above.
                if (entry.Key.HorizontalOffset != changedScrollViewer.HorizontalOffset && changedScrollViewer.Name != "IntervalsScroll" && changedScrollViewer.Name != "IntervalsScroll2")
                {
                    entry.Key.ScrollToHorizontalOffset(changedScrollViewer.HorizontalOffset);
                }

            }
        }
    }
} 
