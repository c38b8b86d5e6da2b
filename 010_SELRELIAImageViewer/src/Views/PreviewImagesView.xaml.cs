/*
 * Code-behind for the preview view; it only builds the XAML-defined content.
 */
using System.Windows;

namespace SELRELIA.ImageViewer.Views
{
    public partial class PreviewImagesView
    {
        public PreviewImagesView()
        {
            InitializeComponent();
        }
    }
}
