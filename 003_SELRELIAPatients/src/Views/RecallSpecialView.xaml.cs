using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class RecallSpecialView : Window
    {
        public RecallSpecialView()
        {
            InitializeComponent();
        }
    }
}
