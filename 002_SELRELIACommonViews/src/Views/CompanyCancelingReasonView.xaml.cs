/*
 * Window code-behind whose constructor only builds the window from its XAML markup.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{

    /// <summary>
    /// Interaction logic for CompanyCancelingReasonView.xaml
    /// </summary>
    public partial class CompanyCancelingReasonView : Window
    {

        public CompanyCancelingReasonView()
        {

            InitializeComponent();
        }
    }
}
