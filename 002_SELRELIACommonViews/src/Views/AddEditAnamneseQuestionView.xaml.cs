/*
 * Code-behind of a WPF window; its constructor only builds the controls declared in its XAML
 * markup.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditAnamneseQuestionView.xaml
    /// </summary>
    public partial class AddEditAnamneseQuestionView : Window
    {
        public AddEditAnamneseQuestionView()
        {
            InitializeComponent();
        }
    }
}
