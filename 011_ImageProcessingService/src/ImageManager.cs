/*
 * Resizes, crops and masks images using two libraries: ImageProcessor's fluent ImageFactory for
 * the original methods and SkiaSharp for the "_v2" methods. Methods that return a Tuple put the
 * encoded PNG bytes in Item1 and a null Item2 on success, or a null Item1 and an exception message
 * on failure; they never throw for a processing error. The file-based methods read the source from
 * disk, run the same factory pipeline as their byte-array counterparts, and write the result to a
 * second path. IsImage and GetFileExtension check a file name's extension against the
 * ImageExtension enum.
 */
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using SkiaSharp;
using System;
using System.Drawing;
using System.IO;

using Image = System.Drawing.Image;


namespace ImageProcessingService
{
    public class ImageManager : IImageManager
    {
        /// <summary>
        /// Decodes with SkiaSharp and keeps the aspect ratio: for an 800x600 photo and width 400,
        /// the aspect ratio is 1.333 and the height is 300, with the int cast truncating any
        /// fraction.
        /// </summary>
        public Tuple<byte[], string> ResizeToWidth_v2(byte[] photoBytes, int width)
        {
            try
            {
                using (var inputStream = new SKMemoryStream(photoBytes))
                using (var originalBitmap = SKBitmap.Decode(inputStream))
                {
                    float aspectRatio = (float)originalBitmap.Width / originalBitmap.Height;
                    int height = (int)(width / aspectRatio);

                    using (var resizedImage = originalBitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.High))
                    {
                        // Resize can return null instead of throwing, so this turns it into an
                        // exception that the catch below reports as a message.
                        if (resizedImage == null)
                        {
                            throw new Exception("Failed to resize image.");
                        }

                        using (var image = SKImage.FromBitmap(resizedImage))
                        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                        {
                            return new Tuple<byte[], string>(data.ToArray(), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an undecodable input, becomes a message string rather
                // than a thrown exception; only the inner exception's message is appended, not
                // deeper ones.
                string exceptionMessage = "Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    exceptionMessage += ", Inner Exception: " + ex.InnerException.Message;
                }
                return new Tuple<byte[], string>(null, exceptionMessage);
            }
        }

        public Tuple<byte[], string> ResizeToWidth(byte[] photoBytes, int width)
        {
            try
            {
                ISupportedImageFormat format = new PngFormat();
                // A height of 0 leaves ImageFactory to derive the height from the width so the
                // aspect ratio is kept.
                Size size = new Size(width, 0);
                using (MemoryStream inStream = new MemoryStream(photoBytes))
                using (MemoryStream outStream = new MemoryStream())
                {
                    using (ImageFactory imageFactory = new ImageFactory(preserveExifData: false))
                    {
                        // Exif data is dropped, and AutoRotate runs after the resize in this
                        // chain; the output is always PNG.
                        imageFactory.Load(inStream)
                               .Resize(size)
                               .Format(format)
                               .AutoRotate()
                              .Save(outStream);

                    }

                    return new Tuple<byte[], string>(outStream.ToArray(), null);
                }

            }
            catch (Exception ex)
            {
                string exceptionMessage = "Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    exceptionMessage += ", Inner Exception: " + ex.InnerException.Message;
                }


                return new Tuple<byte[], string>(null, exceptionMessage);
            }
        }

        /// <summary>
        /// Not part of IImageManager and has no try/catch, so decoding or crop errors reach the
        /// caller. The rectangle is cropped first, then brightness and contrast are each raised by
        /// 25 before PNG encoding.
        /// </summary>
        public byte[] CropToWidth(byte[] photoBytes, int x, int y, int width, int hight)
        {
            ISupportedImageFormat format = new PngFormat();
            Rectangle cropRectangle = new Rectangle(x, y, width, hight);
            using (MemoryStream inStream = new MemoryStream(photoBytes))
            using (MemoryStream outStream = new MemoryStream())
            {
                using (ImageFactory imageFactory = new ImageFactory(preserveExifData: false))
                {
                    imageFactory.Load(inStream)
                           .Crop(cropRectangle)
                           .Format(format)
                           .Brightness(25)
                           .Contrast(25)
                          .AutoRotate()
                          .Save(outStream);

                }


                return outStream.ToArray();
            }
        }
        public Tuple<byte[], string> CropMask_v2(byte[] photoBytes, byte[] maskBytes)
        {
            try
            {
                using (var photoStream = new SKMemoryStream(photoBytes))
                using (var maskStream = new SKMemoryStream(maskBytes))
                using (var photoBitmap = SKBitmap.Decode(photoStream))
                using (var maskBitmap = SKBitmap.Decode(maskStream))
                {
                    // Determine the smaller dimensions
                    int newWidth = Math.Min(photoBitmap.Width, maskBitmap.Width);
                    // The output takes the smaller of each dimension: a 1000x800 photo with a
                    // 500x500 mask gives 500x500.
                    int newHeight = Math.Min(photoBitmap.Height, maskBitmap.Height);

                    // Resize the mask to match the calculated dimensions
                    using (var resizedMaskBitmap = maskBitmap.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.High))
                    {
                        if (resizedMaskBitmap == null)
                        {
                            throw new Exception("Failed to resize mask image.");
                        }

                        // Create a new surface with the resized dimensions
                        using (var surface = SKSurface.Create(new SKImageInfo(newWidth, newHeight)))
                        {
                            var canvas = surface.Canvas;
                            // Starting transparent means any area the draws do not cover stays
                            // fully transparent in the PNG.
                            canvas.Clear(SKColors.Transparent);

                            // Draw the resized photo onto the canvas
                            canvas.DrawBitmap(photoBitmap, new SKRect(0, 0, newWidth, newHeight));

                            // Draw the resized mask bitmap with blend mode set to DstIn
                            var paint = new SKPaint
                            {
                                BlendMode = SKBlendMode.DstIn
                            };
                            // With DstIn, the photo already on the canvas is kept only where the
                            // mask has alpha: its alpha is multiplied by the mask's alpha, and the
                            // mask's colour is discarded.
                            canvas.DrawBitmap(resizedMaskBitmap, new SKRect(0, 0, newWidth, newHeight), paint);


                            // Encode the result to a byte array
                            using (var snapshot = surface.Snapshot())
                            using (var data = snapshot.Encode(SKEncodedImageFormat.Png, 100))
                            {
                                return new Tuple<byte[], string>(data.ToArray(), null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    exceptionMessage += ", Inner Exception: " + ex.InnerException.Message;
                }
                return new Tuple<byte[], string>(null, exceptionMessage);
            }
        }

        /// <summary>
        /// Overlays the supplied image as an ImageProcessor mask at the top-left corner. Exif is
        /// kept, and because no Format step is called, the output format is left to what the
        /// factory loaded.
        /// </summary>
        public byte[] CropMask(byte[] photoBytes, Image i)
        {

            ImageLayer imageLayer = new ImageLayer();
            imageLayer.Image = i;
            imageLayer.Position = new Point(0, 0);


            using (MemoryStream inStream = new MemoryStream(photoBytes))
            using (MemoryStream outStream = new MemoryStream())
            {
                using (ImageFactory imageFactory = new ImageFactory(preserveExifData: true))
                {
                    imageFactory.Load(inStream)
                          .Mask(imageLayer)
                          .Save(outStream);

                }


                return outStream.ToArray();
            }
        }

        public void CropMask(string file, string newFile)
        {
            // The mask comes from the path field, not from the file argument; only the photo is
            // read from file.
            Image i = Image.FromFile(path);
            byte[] photoBytes = File.ReadAllBytes(file);

            ImageLayer imageLayer = new ImageLayer();
            imageLayer.Image = i;
            imageLayer.Position = new Point(0, 0);


            using (MemoryStream inStream = new MemoryStream(photoBytes))
            using (MemoryStream outStream = new MemoryStream())
            {
                using (ImageFactory imageFactory = new ImageFactory(preserveExifData: true))
                {
                    imageFactory.Load(inStream)
                          .Mask(imageLayer)
                          .Save(outStream);

                }

                var updatedPhotoBytes = outStream.ToArray();

                // The result replaces any existing file at newFile.
                File.WriteAllBytes(newFile, updatedPhotoBytes);
            }
        }

        public void Resize(string file, string newFile)
        {

            byte[] photoBytes = File.ReadAllBytes(file);

            ISupportedImageFormat format = new JpegFormat { Quality = 70 };
            // Always produces an 80-pixel-wide JPEG at quality 70, with the height derived from
            // the width and the Exif data kept.
            Size size = new Size(80, 0);
            using (MemoryStream inStream = new MemoryStream(photoBytes))
            using (MemoryStream outStream = new MemoryStream())
            {
                using (ImageFactory imageFactory = new ImageFactory(preserveExifData: true))
                {
                    imageFactory.Load(inStream)
                           .Resize(size)
                           .Format(format)
                           .Save(outStream);

                }

                var updatedPhotoBytes = outStream.ToArray();
                File.WriteAllBytes(newFile, updatedPhotoBytes);
            }
        }
        private string path = @"H:/Repo/SELRELIAWebApi/ImageProcessingService/Mask/circle245.png";

        public static bool IsImage(string fileName)
        {
            ImageExtension ext;
            // GetFileExtension throws ArgumentException for names without a usable extension, so
            // this does not return false in those cases. TryParse ignores case, and IsDefined also
            // rejects numeric extensions that are not a declared value, such as "a.99".
            return Enum.TryParse<ImageExtension>(GetFileExtension(fileName), true, out ext) && Enum.IsDefined(typeof(ImageExtension), ext);
        }
        private static string GetFileExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("File name cannot be null or empty.", nameof(fileName));

            // Only the text after the last dot counts: "photo.tar.png" gives "png", while "photo."
            // and "photo" are rejected.
            int lastDotIndex = fileName.LastIndexOf('.');
            if (lastDotIndex == -1 || lastDotIndex == fileName.Length - 1)
                throw new ArgumentException("Invalid file name format.", nameof(fileName));

            return fileName.Substring(lastDotIndex + 1);
        }
    }
}

/// <summary>
/// Extensions that IsImage accepts; because IsImage parses them ignoring case, JPG and jpg both
/// match any casing of "jpg".
/// </summary>
public enum ImageExtension
{
    JPG,
    jpg,
    jpeg,
    png,
    gif,
    bmp,
    tiff,
    webp,
    svg
}
