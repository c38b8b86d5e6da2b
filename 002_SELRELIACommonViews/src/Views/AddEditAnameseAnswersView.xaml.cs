using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditAnameseAnswersView.xaml
    /// </summary>
    public partial class AddEditAnameseAnswersView : Window
    {
        public AddEditAnameseAnswersView()
        {
            InitializeComponent();
        }
    }
}
