/*
 * Code-behind for the DocumentView window. Its constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ImageProcessingService;
using System.Drawing;
using Image = System.Windows.Controls.Image;
using Button = System.Windows.Controls.Button;

namespace SELRELIA.DocumentManagementUI.Views;

public partial class DocumentView : Window
{
    public DocumentView()
    {
        InitializeComponent();
    }
}
