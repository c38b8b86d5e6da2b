using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : Window
    {
        /// <summary>
        /// This window has no code-behind logic, so everything the user sees and does comes from
        /// the markup and its bindings.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
