/*
 * Window code-behind whose constructor only builds the window from its XAML markup, with no extra
 * setup before or after.
 */
using System.Windows;
using AForge.Video;
using AForge.Video.DirectShow;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for CaptureImageView.xaml
    /// </summary>
    public partial class CaptureImageView : Window
    {
        public CaptureImageView()
        {
            InitializeComponent();
        }
    }
}
