/*
 * WPF window code-behind whose layout and behaviour are declared in its XAML counterpart.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddNewMHToolboxItemView.xaml
    /// </summary>
    public partial class AddNewMHToolboxItemView : Window
    {
        public AddNewMHToolboxItemView()
        {
            // Must precede any use of named controls, because they are created here from markup.
            InitializeComponent();
        }
    }
}
