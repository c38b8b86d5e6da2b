using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class RemindersNewView : Window
    {
        public RemindersNewView()
        {
            InitializeComponent();
        }
    }
}
