/*
 * Code-behind for a WPF window; of the imported namespaces, this part uses only what it needs to
 * load its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using ColourManager;
using System.Windows.Threading;
using System.Timers;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für RecallPatientSettingsView.xaml
    /// </summary>
    public partial class RecallPatientSettingsView : Window
    {
        public RecallPatientSettingsView()
        {
            InitializeComponent();
        }
    }
}
