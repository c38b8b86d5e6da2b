using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Логика взаимодействия для SelectTreatment.xaml
/// </summary>
public partial class SelectTreatmentView : Window
{
    /// <summary>
    /// This grid is also named Pract; it exists only after InitializeComponent runs.
    /// </summary>
    public SelectTreatmentView()
    {
        InitializeComponent();
    }
}
