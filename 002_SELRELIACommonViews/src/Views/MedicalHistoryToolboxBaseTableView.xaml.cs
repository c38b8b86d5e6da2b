/*
 * WPF window whose content and interaction are declared in XAML; this partial class only
 * constructs that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for MedicalHistoryToolboxBaseTableView.xaml
    /// </summary>
    public partial class MedicalHistoryToolboxBaseTableView : Window
    {
        public MedicalHistoryToolboxBaseTableView()
        {
            // Creates the XAML-defined element tree for this window.
            InitializeComponent();
        }
    }
}
