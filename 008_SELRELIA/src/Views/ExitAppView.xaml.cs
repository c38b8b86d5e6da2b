using System.Windows;

namespace SELRELIA.Views
{
    /// <summary>
    /// Interaction logic for ExitAppView.xaml
    /// </summary>
    public partial class ExitAppView : Window
    {
        public ExitAppView()
        {
            InitializeComponent();
        }
    }
}
