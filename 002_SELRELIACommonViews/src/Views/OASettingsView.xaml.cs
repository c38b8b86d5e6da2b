/*
 * Code-behind for a WPF window; the Color and Brush aliases make those names refer to the WPF
 * media types rather than the drawing ones.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OASettingsView.xaml
    /// </summary>
    public partial class OASettingsView : Window
    {
        public OASettingsView()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}
