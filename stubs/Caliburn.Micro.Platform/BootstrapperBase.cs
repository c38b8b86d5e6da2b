// Stand-in for Caliburn.Micro's WPF half: configures the program at start and shows its root view.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Base of the program's bootstrappers. Initialize registers the WPF platform provider, adds the
    /// bootstrapper's own assembly to <see cref="AssemblySource"/>, runs Configure and, when the
    /// application is used, runs OnStartup on the application's Startup.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        public void Initialize()
        {
            PlatformProvider.Current = new XamlPlatformProvider();
            AssemblySource.Instance.Add(GetType().Assembly);
            Configure();
            if (_useApplication && Application.Current != null)
                Application.Current.Startup += OnStartup;
        }

        protected virtual void Configure()
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        /// <summary>
        /// Creates the view model, locates and binds its view, activates the view model and shows
        /// the view as the main window (a view that is not a window is put in one). Closing the
        /// window deactivates the view model.
        /// </summary>
        protected async Task DisplayRootViewForAsync<TViewModel>()
        {
            var viewModel = Activator.CreateInstance<TViewModel>();
            var view = ViewLocator.LocateForModelType(typeof(TViewModel), null, null);
            ViewModelBinder.Bind(viewModel, view, null);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.Closed += async (sender, e) => await ScreenExtensions.TryDeactivateAsync(viewModel, true);
            Application.Current.MainWindow = window;
            await ScreenExtensions.TryActivateAsync(viewModel);
            window.Show();
        }
    }
}
