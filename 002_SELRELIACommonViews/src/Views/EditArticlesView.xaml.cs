using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for EditArticlesView.xaml
    /// </summary>
    public partial class EditArticlesView : Window {

        public EditArticlesView() {

            // The filter box and the four group selectors are matched by name.
            InitializeComponent();
        }
    }
}
