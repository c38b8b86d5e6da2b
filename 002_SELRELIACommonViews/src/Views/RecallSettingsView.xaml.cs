/*
 * WPF window defined by XAML markup; the constructor loads that markup and contains no further
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for RecallSettingsView.xaml
    /// </summary>
    public partial class RecallSettingsView : Window
    {
        public RecallSettingsView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
