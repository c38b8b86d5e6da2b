using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for LaboratoryView.xaml
    /// </summary>
    public partial class LaboratoryView : Window
    {
        /// <summary>
        /// Keep this constructor free of work beyond loading the markup; the window holds no fields
        /// or handlers in this file.
        /// </summary>
        public LaboratoryView()
        {
            InitializeComponent();
        }
    }
}
