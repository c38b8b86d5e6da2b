using System.Windows.Controls;

namespace SELRELIA.Views
{
    /// <summary>
    /// Interaction logic for ToolsAndBaseTablesView.xaml
    /// </summary>
    public partial class ToolsAndBaseTablesView : UserControl
    {
        public ToolsAndBaseTablesView()
        {
            InitializeComponent();
        }
    }
}
