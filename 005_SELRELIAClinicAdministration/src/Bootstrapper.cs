/*
 * Starts the Caliburn.Micro application: the constructor runs the framework's initialization, and
 * on startup the dashboard view model is shown as the root window.
 */
using Caliburn.Micro;
using SELRELIA.ClinicAdministration.ViewModels;
using System.Windows;

namespace SELRELIA.ClinicAdministration
{
    internal class Bootstrapper : BootstrapperBase
    {
        SimpleContainer _container = new SimpleContainer();
        public Bootstrapper()
        {
            base.Initialize();

        }
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            DisplayRootViewForAsync<DashboardViewModel>();
        }


    }
}
