/*
 * Code-behind for the file-name dialog window, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.DocumentManagementUI.Views;

public partial class EnterFileNameView : Window
{
    public EnterFileNameView()
    {
        InitializeComponent();
    }
}
