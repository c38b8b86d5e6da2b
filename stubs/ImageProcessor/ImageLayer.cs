// Stand-in for ImageProcessor's image layer: an image and where its top-left corner goes.
using System.Drawing;

namespace ImageProcessor.Imaging
{
    public class ImageLayer
    {
        public Image Image { get; set; }
        public Point Position { get; set; }
    }
}
