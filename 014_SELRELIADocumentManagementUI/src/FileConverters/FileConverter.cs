/*
 * Converts files to HTML strings. An HTML file's text is returned as it is. An image is embedded
 * as a base64 data URI centered in a flex body; over 1,100,000 bytes, it is first passed through
 * ImageManager.ResizeToWidth with width 900.
 */
using ImageProcessingService;

namespace SELRELIA.DocumentManagementUI.FileConverters;


public class FileConverter
{
    public string GetHtml(string path)
    {
        return File.ReadAllText(path);
    }

    public string ImageToHtml(string imagePath)
    {
        return
            "<html><body style='display:flex; align-items: center; justify-content: center'>" +
            "<img src='data:image/png;base64," + GetBase64Image(imagePath) + "'/></body></html>";
    }

    string GetBase64Image(string path)
    {
        byte[] imageBytes = File.ReadAllBytes(path);
        if (imageBytes.Length > 1100000)
        {
            imageBytes = new ImageManager().ResizeToWidth(imageBytes, 900).Item1;
        }

        return Convert.ToBase64String(imageBytes);
    }
}
