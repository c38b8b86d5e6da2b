/*
 * Partial WPF window class; its controls come entirely from the accompanying XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddNewStandardMessageView.xaml
    /// </summary>
    public partial class AddNewStandardMessageView : Window
    {
        public AddNewStandardMessageView()
        {
            // Loads the layout and sets named-element fields before the window is displayed.
            InitializeComponent();
        }
    }
}
