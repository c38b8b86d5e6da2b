using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Логика взаимодействия для SelectPractitioner.xaml
/// </summary>
public partial class SelectPractitionerView : Window
{
    /// <summary>
    /// The grid is named Pract; Pract and both buttons exist only after InitializeComponent.
    /// </summary>
    public SelectPractitionerView()
    {
        InitializeComponent();
    }
}
