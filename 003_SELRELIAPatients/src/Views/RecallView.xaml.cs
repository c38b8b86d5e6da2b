using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class RecallView : Window
    {
        public RecallView()
        {
            InitializeComponent();
        }
    }
}
