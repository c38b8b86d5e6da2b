/*
 * Window code-behind that sets the display culture, then builds the window from XAML.
 */
using System.Windows;
using System.Windows.Markup;

namespace SELRELIA.CommonViews.Views {
    /// <summary>
    /// Interaction logic for CustomArticleView.xaml
    /// </summary>
    public partial class CustomArticleView : Window {

        public CustomArticleView() {

            // Set before InitializeComponent so that XAML elements inherit the current culture
            // rather than en-US; under de-DE, 1.5 shows as "1,5".
            this.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);

            InitializeComponent();
        }
    }
}
