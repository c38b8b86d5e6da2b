/*
 * WPF window class whose visual content is declared in XAML and loaded during construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OASelectPractitionerView.xaml
    /// </summary>
    public partial class OASelectPractitionerView : Window
    {
        public OASelectPractitionerView()
        {
            // Creates the controls defined in markup for this window.
            InitializeComponent();
        }
    }
}
