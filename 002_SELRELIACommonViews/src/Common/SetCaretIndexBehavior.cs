/*
 * A behavior that keeps a TextBox's caret at or after a fixed index, which protects the leading
 * characters. It places the caret once on load and blocks Backspace, Left and Home while the caret
 * is at or before the index. It also pushes the caret back whenever a selection change moves it
 * earlier.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace SELRELIA.CommonViews.Common
{    
    public class SetCaretIndexBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty CaretIndexProperty = DependencyProperty.Register("CaretIndex", typeof(int), typeof(SetCaretIndexBehavior), new PropertyMetadata(0));
        public int CaretIndex { get => (int)GetValue(CaretIndexProperty); set => SetValue(CaretIndexProperty, value); }
        protected override void OnAttached()
        {
            base.OnAttached();
            // These handlers are removed again in OnDetaching, so the TextBox stops calling into
            // this behavior after it is detached.
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Nothing is set when the text is shorter than the index, because that position would
            // be out of range. With CaretIndex 5 and the text "ab", the caret is left alone.
            if (AssociatedObject.Text.Length >= CaretIndex) AssociatedObject.CaretIndex = CaretIndex;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
                    
            // The test uses <=, so the keys are also blocked at exactly the index. With CaretIndex
            // 4 and the caret at 4, Backspace would otherwise delete the fourth character.
            if (this.AssociatedObject.CaretIndex <= CaretIndex && e.Key == Key.Back)
            {
                e.Handled = true;
            }
            else
            if (this.AssociatedObject.CaretIndex <= CaretIndex && (e.Key == Key.Left || e.Key == Key.Home))
            {
                e.Handled = true;
            }
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // This catches moves that the key handler misses, such as mouse clicks. Setting
            // CaretIndex raises SelectionChanged again, but the caret is then no longer below the
            // index, so the handler stops.
            if (this.AssociatedObject.CaretIndex < CaretIndex) this.AssociatedObject.CaretIndex = CaretIndex;
        }
    }
}
