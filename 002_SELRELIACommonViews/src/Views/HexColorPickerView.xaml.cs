/*
 * Defines a WPF window whose contents come from its XAML markup, which is loaded when the window
 * is created.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for HexColorPickerView.xaml
    /// </summary>
    public partial class HexColorPickerView : Window
    {
        public HexColorPickerView()
        {
            // Loads the XAML layout before the window can be shown.
            InitializeComponent();
        }
    }
}
