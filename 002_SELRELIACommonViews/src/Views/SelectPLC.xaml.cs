using System.Windows;
using System.Windows.Controls;


namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Логика взаимодействия для SelectPLC.xaml
/// </summary>
public partial class SelectPLCView : Window
{
    /// <summary>
    /// PLCses and txtSearchBox exist only after InitializeComponent loads the XAML.
    /// </summary>
    public SelectPLCView()
    {
        InitializeComponent();
    }
}
