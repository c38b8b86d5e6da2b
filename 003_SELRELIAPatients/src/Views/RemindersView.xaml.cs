/*
 * Window code-behind whose content and layout come from its paired XAML.
 */
using System.Windows;



namespace SELRELIA.Patients.Views
{
    public partial class RemindersView : Window
    {
        public RemindersView()
        {
            InitializeComponent();
        }
    }
}
