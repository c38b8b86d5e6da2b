using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for BookkeepingView.xaml
    /// </summary>
    public partial class BookkeepingView : Window {

        public BookkeepingView() {

            // AccountsGrid is bound by its x:Name, so a rename detaches it from its data.
            InitializeComponent();
        }
    }
}
