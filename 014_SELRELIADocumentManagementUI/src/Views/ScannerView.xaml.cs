/*
 * Code-behind for the PreviewDocumentView window, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;

namespace SELRELIA.DocumentManagementUI.Views;

public partial class PreviewDocumentView : Window
{
    public PreviewDocumentView()
    {
        InitializeComponent();
    }
}
