/*
 * Starts the Caliburn.Micro application. The constructor runs Initialize, which calls Configure to
 * register extra assemblies for view and view-model lookup and to wrap the default view locator.
 * The constructor then adds a PasswordBox binding convention. On startup it registers the
 * Syncfusion license and shows LoginViewModel as the root view. The wrapped locator asks the
 * default locator first and only when that returns a TextBlock searches every exported type of the
 * registered assemblies for a view by name.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Windows.Controls;
using SELRELIA.ViewModels;
using Syncfusion.Licensing;
using System.Reflection;
using System.Linq;

namespace SELRELIA
{
    /// <summary>
    /// Bootstrapper for the application.
    /// </summary>
    /// <seealso cref="Caliburn.Micro.BootstrapperBase" />
    public class Bootstrapper : BootstrapperBase
    {
        private SimpleContainer _container = new();

        /// <summary>
        /// Holds the default locator captured in Configure. It must be set before any lookup, which
        /// holds because Initialize runs Configure first.
        /// </summary>
        private static Func<Type, DependencyObject, Object, UIElement> _func;
        private static Func<Type, DependencyObject, Object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            var viewAware = _func(modelType, displayLocation, context);
            if (viewAware is not TextBlock) return viewAware;
            // Removes every "Model" from the type name, so LoginViewModel becomes LoginView. The
            // first exported type with exactly that name wins.
            var viewTypeName = modelType.Name.Replace("Model", string.Empty);
            var allAssemblies = AssemblySource.Instance.ToList();
            var allTypes = allAssemblies.SelectMany(assmebly => assmebly.GetExportedTypes(), (assmebly, type) => new { assmebly, type });
            var correctViewModel = allTypes.Where(c => c.type.Name == viewTypeName);
            var correctViewModelType = correctViewModel.Select(c => c.type).FirstOrDefault();
            if (correctViewModelType != null)
            {
                // The type needs a public parameterless constructor, and the as cast yields null
                // if the created object is not a UIElement.
                var viewObject = Activator.CreateInstance(correctViewModelType) as UIElement;
                return viewObject ;
            }
            else
            {
                // Not found - create a new textblock with a warning message
                return new TextBlock() { Text = $"{viewTypeName} not found." };
            }
        };
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Bootstrapper"/> class.
        /// </summary>
        public Bootstrapper() : base(true)
        {
            Initialize();

            // Makes Password the default bound property for PasswordBox, with PasswordChanged as
            // the event that pushes updates.
            ConventionManager.AddElementConvention<PasswordBox>(
                PasswordBoxManager.BoundPasswordProperty, "Password", "PasswordChanged");
        }
        /// <summary>
        /// Handles the <see cref="E:Startup" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="StartupEventArgs"/> instance containing the event data.</param>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            //Loads a license key
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            DisplayRootViewForAsync<LoginViewModel>();
        }

        protected override void Configure()
        {
            Assembly assembly = Assembly.Load("AgendaWpf");
            AssemblySource.Instance.Add(assembly);
            Assembly assembly1 = Assembly.Load("SELRELIA.ClinicAdministration");
            AssemblySource.Instance.Add(assembly1);
            Assembly assembly2 = Assembly.Load("SELRELIA.Treatments");
            AssemblySource.Instance.Add(assembly2);
            Assembly assembly3 = Assembly.Load("SELRELIA.Patients");
            AssemblySource.Instance.Add(assembly3);
            Assembly assembly4 = Assembly.Load("SELRELIA.CommonViews");
            AssemblySource.Instance.Add(assembly4);

            // Keeps the old locator before replacing it, since the new locator calls through to
            // it.
            _func = ViewLocator.LocateForModelType;
            ViewLocator.LocateForModelType = LocateForModelType;
        }

    }
}
