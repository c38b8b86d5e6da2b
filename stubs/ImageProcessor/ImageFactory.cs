// Stand-in for ImageProcessor's ImageFactory: loads an image, applies the chained operations with SkiaSharp and saves it.
using System.Drawing;
using System.Drawing.Imaging;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using SkiaSharp;

namespace ImageProcessor
{
    public class ImageFactory : IDisposable
    {
        private SKBitmap _bitmap;
        private SKEncodedOrigin _origin = SKEncodedOrigin.TopLeft;
        private SKEncodedImageFormat _encoding = SKEncodedImageFormat.Png;
        private int _quality = 100;

        // SkiaSharp writes no EXIF block, so the flag is taken for the callers' sake only.
        public ImageFactory(bool preserveExifData = false)
        {
        }

        public ImageFactory Load(Stream stream)
        {
            using (var data = SKData.Create(stream))
            using (var codec = SKCodec.Create(data) ?? throw new ArgumentException("The stream holds no image that can be read."))
            {
                _origin = codec.EncodedOrigin;
                _encoding = codec.EncodedFormat;
                Replace(SKBitmap.Decode(codec));
            }
            return this;
        }

        /// <summary>A width or height of 0 is derived from the other one and the aspect ratio.</summary>
        public ImageFactory Resize(Size size)
        {
            int width = size.Width, height = size.Height;
            if (width == 0 && height == 0)
                return this;
            if (height == 0)
                height = Math.Max(1, (int)Math.Round((double)_bitmap.Height * width / _bitmap.Width));
            if (width == 0)
                width = Math.Max(1, (int)Math.Round((double)_bitmap.Width * height / _bitmap.Height));
            Replace(_bitmap.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKCubicResampler.Mitchell)));
            return this;
        }

        public ImageFactory Format(ISupportedImageFormat format)
        {
            _encoding = format.Encoding;
            _quality = format.Quality;
            return this;
        }

        /// <summary>Turns the pixels upright as the EXIF orientation of the loaded image says.</summary>
        public ImageFactory AutoRotate()
        {
            if (_origin == SKEncodedOrigin.TopLeft)
                return this;
            bool swap = _origin >= SKEncodedOrigin.LeftTop;
            var rotated = new SKBitmap(swap ? _bitmap.Height : _bitmap.Width, swap ? _bitmap.Width : _bitmap.Height);
            using (var canvas = new SKCanvas(rotated))
            {
                canvas.SetMatrix(OriginMatrix(_origin, _bitmap.Width, _bitmap.Height));
                canvas.DrawBitmap(_bitmap, 0, 0);
            }
            _origin = SKEncodedOrigin.TopLeft;
            Replace(rotated);
            return this;
        }

        public ImageFactory Crop(Rectangle rectangle)
        {
            var bounds = SKRectI.Intersect(new SKRectI(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom), new SKRectI(0, 0, _bitmap.Width, _bitmap.Height));
            var cropped = new SKBitmap(bounds.Width, bounds.Height);
            if (!_bitmap.ExtractSubset(cropped, bounds))
                throw new ArgumentException("The crop rectangle lies outside the image.");
            Replace(cropped.Copy());
            cropped.Dispose();
            return this;
        }

        /// <summary>Raises (or lowers, when negative) every colour channel by a percentage of full scale.</summary>
        public ImageFactory Brightness(int percentage)
        {
            float shift = percentage / 100f;
            return Filter(new float[] { 1, 0, 0, 0, shift, 0, 1, 0, 0, shift, 0, 0, 1, 0, shift, 0, 0, 0, 1, 0 });
        }

        /// <summary>Spreads (or narrows, when negative) the colour channels around their middle by a percentage.</summary>
        public ImageFactory Contrast(int percentage)
        {
            float scale = (100f + percentage) / 100f, shift = 0.5f * (1 - scale);
            return Filter(new float[] { scale, 0, 0, 0, shift, 0, scale, 0, 0, shift, 0, 0, scale, 0, shift, 0, 0, 0, 1, 0 });
        }

        /// <summary>Keeps the image only where the layer's image is opaque; outside the layer the image becomes transparent.</summary>
        public ImageFactory Mask(ImageLayer layer)
        {
            using (var stream = new MemoryStream())
            {
                layer.Image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                using (var mask = SKBitmap.Decode(stream))
                {
                    var masked = new SKBitmap(_bitmap.Width, _bitmap.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
                    using (var canvas = new SKCanvas(masked))
                    using (var paint = new SKPaint { BlendMode = SKBlendMode.DstIn })
                    {
                        canvas.Clear(SKColors.Transparent);
                        canvas.DrawBitmap(_bitmap, 0, 0);
                        canvas.DrawBitmap(mask, layer.Position.X, layer.Position.Y, paint);
                    }
                    _encoding = SKEncodedImageFormat.Png;
                    Replace(masked);
                }
            }
            return this;
        }

        public ImageFactory Save(Stream stream)
        {
            using (var image = SKImage.FromBitmap(_bitmap))
            using (var data = image.Encode(_encoding, _quality) ?? image.Encode(SKEncodedImageFormat.Png, 100))
            {
                data.SaveTo(stream);
            }
            return this;
        }

        public void Dispose()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }

        private ImageFactory Filter(float[] matrix)
        {
            var filtered = new SKBitmap(_bitmap.Info);
            using (var canvas = new SKCanvas(filtered))
            using (var paint = new SKPaint { ColorFilter = SKColorFilter.CreateColorMatrix(matrix) })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(_bitmap, 0, 0, paint);
            }
            Replace(filtered);
            return this;
        }

        private void Replace(SKBitmap bitmap)
        {
            if (!ReferenceEquals(bitmap, _bitmap))
                _bitmap?.Dispose();
            _bitmap = bitmap;
        }

        private static SKMatrix OriginMatrix(SKEncodedOrigin origin, int w, int h) => origin switch
        {
            SKEncodedOrigin.TopRight => new SKMatrix(-1, 0, w, 0, 1, 0, 0, 0, 1),
            SKEncodedOrigin.BottomRight => new SKMatrix(-1, 0, w, 0, -1, h, 0, 0, 1),
            SKEncodedOrigin.BottomLeft => new SKMatrix(1, 0, 0, 0, -1, h, 0, 0, 1),
            SKEncodedOrigin.LeftTop => new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1),
            SKEncodedOrigin.RightTop => new SKMatrix(0, -1, h, 1, 0, 0, 0, 0, 1),
            SKEncodedOrigin.RightBottom => new SKMatrix(0, -1, h, -1, 0, w, 0, 0, 1),
            SKEncodedOrigin.LeftBottom => new SKMatrix(0, 1, 0, -1, 0, w, 0, 0, 1),
            _ => SKMatrix.Identity,
        };
    }
}
