// Stand-in for Caliburn.Micro's WPF half: binds a view to its view model.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        /// <summary>
        /// Set by convention on a content control named as a property: shows a view model as its
        /// located and bound view (the one it already has, while that view is not shown elsewhere),
        /// any other value as it is.
        /// </summary>
        internal static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(ViewModelBinder), new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// Makes the view model the view's DataContext, applies the x:Name conventions to the named
        /// elements of the view (not inside nested views) and attaches the view to the view model,
        /// so that GetView returns it and OnViewLoaded runs once it is loaded.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement root)
                root.DataContext = viewModel;
            foreach (var element in NamedElements(view))
                ConventionManager.Apply(element, viewModel.GetType());
            if (viewModel is IViewAware viewAware)
                viewAware.AttachView(view, context);
        }

        private static List<FrameworkElement> NamedElements(DependencyObject view)
        {
            var named = new List<FrameworkElement>();
            var pending = new Queue<object>(LogicalTreeHelper.GetChildren(view).Cast<object>());
            while (pending.Count > 0)
            {
                if (pending.Dequeue() is not DependencyObject node)
                    continue;
                if (node is FrameworkElement { Name.Length: > 0 } element)
                    named.Add(element);
                if (node is UserControl or Window)
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren(node))
                    pending.Enqueue(child);
            }
            return named;
        }

        private static void OnModelChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue;
            if (model == null || model is UIElement || model is string || model.GetType().IsValueType)
            {
                ((ContentControl)host).Content = model;
                return;
            }
            var view = (model as IViewAware)?.GetView() as UIElement;
            if (view == null || view is Window || VisualTreeHelper.GetParent(view) != null || LogicalTreeHelper.GetParent(view) != null)
            {
                view = ViewLocator.LocateForModelType(model.GetType(), host, null);
                Bind(model, view, null);
            }
            ((ContentControl)host).Content = view;
        }
    }
}
