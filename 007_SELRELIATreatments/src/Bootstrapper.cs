using Caliburn.Micro;
using SELRELIA.Treatments.ViewModels;
using System.Windows;

namespace SELRELIA.Treatments {
    public class Bootstrapper : BootstrapperBase {

        SimpleContainer _container = new SimpleContainer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Bootstrapper"/> class.
        /// </summary>
        public Bootstrapper() : base(true) {
            Initialize();
        }

        /// <summary>
        /// The treatments screen becomes the root window. The returned task is not awaited.
        /// </summary>
        protected override void OnStartup(object sender, StartupEventArgs e) {
            DisplayRootViewForAsync<TreatmentsViewModel>();
        }

    }
}
