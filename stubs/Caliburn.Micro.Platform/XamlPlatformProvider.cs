// Stand-in for Caliburn.Micro's WPF half: lets Core's screens reach WPF (UI thread, view loading, window closing).
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    internal class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) =>
            _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }

        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is not FrameworkElement element)
                return;
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is not FrameworkElement element)
                return;
            EventHandler updated = null;
            updated = (sender, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// A screen held by a conductor is closed by its conductor. Otherwise each window that is a
        /// view of the screen, or holds one as its content, is closed: a window shown as a dialog
        /// through its DialogResult when a result is given, any other by Close.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) => cancellationToken =>
        {
            if (viewModel is IChild { Parent: IConductor conductor })
                return conductor.DeactivateItemAsync(viewModel, true, cancellationToken);
            foreach (var view in views)
            {
                var window = view as Window ?? (view as FrameworkElement)?.Parent as Window;
                if (window == null)
                    continue;
                try
                {
                    if (dialogResult != null)
                    {
                        window.DialogResult = dialogResult;
                        continue;
                    }
                }
                catch (InvalidOperationException)
                {
                    // DialogResult can only be set on a window shown as a dialog.
                }
                window.Close();
            }
            return Task.CompletedTask;
        };
    }
}
