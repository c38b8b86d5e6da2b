/*
 * Starts Caliburn.Micro for the WPF application: the constructor passes true to the base, tying it
 * to the running Application, and calls Initialize; the startup override does nothing.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Library.Api;
using SELRELIA.Library.Services;

using System.Windows;
using System.Windows.Markup;

namespace SELRELIA.CommonViews
{
    public class Bootstrapper : BootstrapperBase
    {

        private SimpleContainer _container = new SimpleContainer();

        public Bootstrapper() : base(true)
        {
            Initialize();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {

        }

       
    }
}
