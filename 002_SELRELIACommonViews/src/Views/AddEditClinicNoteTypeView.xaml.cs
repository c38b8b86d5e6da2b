/*
 * Window code-behind whose constructor just loads the layout described in its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditClinicNoteTypeView.xaml
    /// </summary>
    public partial class AddEditClinicNoteTypeView : Window
    {
        public AddEditClinicNoteTypeView()
        {
            // Must run first, because the XAML supplies every control this window shows.
            InitializeComponent();
        }
    }
}
