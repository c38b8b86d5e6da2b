using System.Windows.Controls;

namespace SELRELIA.Views
{
    /// <summary>
    /// Interaction logic for ToolsAndAnalysisView.xaml
    /// </summary>
    public partial class ToolsAndAnalysisView : UserControl
    {
        public ToolsAndAnalysisView()
        {
            InitializeComponent();
        }
    }
}
