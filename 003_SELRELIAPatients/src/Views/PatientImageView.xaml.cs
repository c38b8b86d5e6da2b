using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class PatientImageView : Window
    {
        public PatientImageView()
        {
            InitializeComponent();
        }
    }
}
