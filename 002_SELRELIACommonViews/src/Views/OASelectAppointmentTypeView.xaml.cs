/*
 * Window backed by XAML markup; construction loads that markup and adds no logic of its own.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OASelectAppointmentTypeView.xaml
    /// </summary>
    public partial class OASelectAppointmentTypeView : Window
    {
        public OASelectAppointmentTypeView()
        {
            // Builds the element tree from the paired XAML.
            InitializeComponent();
        }
    }
}
