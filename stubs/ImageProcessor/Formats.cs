// Stand-in for ImageProcessor's output formats: each names the SkiaSharp encoding that ImageFactory.Save uses.
using SkiaSharp;

namespace ImageProcessor.Imaging.Formats
{
    public interface ISupportedImageFormat
    {
        SKEncodedImageFormat Encoding { get; }
        int Quality { get; set; }
    }

    public class PngFormat : ISupportedImageFormat
    {
        public SKEncodedImageFormat Encoding => SKEncodedImageFormat.Png;
        public int Quality { get; set; } = 100;
    }

    public class JpegFormat : ISupportedImageFormat
    {
        public SKEncodedImageFormat Encoding => SKEncodedImageFormat.Jpeg;
        public int Quality { get; set; } = 90;
    }
}
