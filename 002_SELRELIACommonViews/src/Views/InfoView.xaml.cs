using System.Windows;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for InfoView.xaml
    /// </summary>
    public partial class InfoView : Window
    {
        /// <summary>
        /// This window only loads its markup and holds no state or logic of its own.
        /// </summary>
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
