using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for ActionConfirmationView.xaml
    /// </summary>
    public partial class ActionConfirmationView : Window
    {
        public ActionConfirmationView()
        {
            InitializeComponent();
        }
    }
}
