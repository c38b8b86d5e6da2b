/*
 * Partial window class whose constructor only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditGroupView.xaml
    /// </summary>
    public partial class AddEditGroupView : Window
    {
        public AddEditGroupView()
        {
            // Creates and connects the XAML elements before the window can be shown.
            InitializeComponent();
        }
    }
}
