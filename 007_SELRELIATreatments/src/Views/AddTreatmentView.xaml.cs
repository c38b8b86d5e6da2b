using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für AddTreatmentView.xaml
    /// </summary>
    public partial class AddTreatmentView : UserControl
    {
        public AddTreatmentView()
        {
            // WPF bindings format numbers and dates as en-US unless Language is set, so this makes
            // amounts and dates follow the user's current culture.
            base.Language =
    System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
            // Language is set first so the elements built here inherit it as they are created.
            InitializeComponent();
        }
    }
}
