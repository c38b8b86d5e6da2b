using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class ParametersView : Window
    {
        public ParametersView()
        {
            InitializeComponent();
        }
    }
}
