/*
 * Code-behind for the UploadDocumentView window, which only loads its XAML layout.
 */
using System.Windows;
using Button = System.Windows.Controls.Button;

namespace SELRELIA.DocumentManagementUI.Views;

public partial class UploadDocumentView : Window
{
    public UploadDocumentView()
    {
        InitializeComponent();
    }
}
