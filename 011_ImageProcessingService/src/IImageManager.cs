/*
 * Declares the image operations the service exposes: mask cropping and width-based resizing, on
 * byte arrays or on files, with some variants returning a result-or-error pair.
 */
namespace ImageProcessingService
{
    public interface IImageManager
    {
        byte[] CropMask(byte[] photoBytes, System.Drawing.Image image);
        System.Tuple<byte[], string> CropMask_v2(byte[] photoBytes, byte[] maskBytes);
        void CropMask(string file, string newFile);
        void Resize(string file, string newFile);
        System.Tuple<byte[], string> ResizeToWidth(byte[] photoBytes, int width);
        System.Tuple<byte[], string> ResizeToWidth_v2(byte[] photoBytes, int width);
    }
}
