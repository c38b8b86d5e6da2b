using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for SelectCompany.xaml
/// </summary>
public partial class SelectCompanyView : Window
{
    /// <summary>
    /// Controls named in XAML, such as Companies and btnSelect, exist only after
    /// InitializeComponent.
    /// </summary>
    public SelectCompanyView()
    {
        InitializeComponent();
    }
}
