/*
 * Code-behind for a WPF window whose controls and layout come entirely from its XAML definition.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OAEditPractitionerView.xaml
    /// </summary>
    public partial class OAEditPractitionerView : Window
    {
        public OAEditPractitionerView()
        {
            // Loads the markup into this window instance.
            InitializeComponent();
        }
    }
}
