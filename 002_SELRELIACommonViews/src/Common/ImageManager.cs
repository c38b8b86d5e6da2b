using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SELRELIA.CommonViews.Common
{
    /// <summary>
    /// Person and practitioner photos for the views: read from the model or the backend, turned
    /// into WPF images, and kept as files under the user's SELRELIA\Images folder.
    /// </summary>
    public static class ImageManager
    {
        public static EndpointFactory endpointFactory;

        private static string ImagesFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELRELIA", "Images");

        /// <summary>
        /// The person's own photo, else the one the backend holds; null when there is none.
        /// Without a factory, the one set at login is asked.
        /// </summary>
        public static async Task<Image> GetImageForPatientAsync(Person person, EndpointFactory factory = null)
        {
            if (person == null)
                return null;

            byte[] bytes = person.Image;
            if ((bytes == null || bytes.Length == 0) && !string.IsNullOrEmpty(person.IdPerson))
                bytes = await (factory ?? endpointFactory).PersonEndpoint.GetProfileImage(person);

            return ToImage(bytes);
        }

        /// <summary>
        /// The practitioner's photo as already loaded with the employee or with the clinic's
        /// employees, without asking the backend; null when none is loaded.
        /// </summary>
        public static Image GetPractitionerImageFast(Employee employee, IEnumerable<Employee> allEmployees)
        {
            byte[] bytes = employee?.Image;
            if ((bytes == null || bytes.Length == 0) && allEmployees != null)
                bytes = allEmployees.FirstOrDefault(e => e.IdEmployee == employee?.IdEmployee)?.Image;

            return ToImage(bytes);
        }

        public static byte[] ImageToByteArray(System.Drawing.Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static void SaveImageToPath(byte[] image, string folder, string name, string extension)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name + "." + extension), image);
        }

        /// <summary>
        /// The image file read into memory, so the file stays free to be overwritten or deleted.
        /// </summary>
        public static Image GetWpfImageFromPath(string path)
        {
            return ToImage(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The practitioner's photo through its copy in the images folder (named by IdEmployee):
        /// the loaded photo is written there first; null when neither exists.
        /// </summary>
        public static Image GetPractitionerImageFromLocalFolder(Employee employee)
        {
            return GetImageThroughLocalFolder(employee?.Image, employee?.IdEmployee);
        }

        /// <summary>
        /// The person's photo through its copy in the images folder (named by IdPerson), as for
        /// practitioners.
        /// </summary>
        public static Image GetPersonImageFromLocalFolder(Person person)
        {
            return GetImageThroughLocalFolder(person?.Image, person?.IdPerson);
        }

        /// <summary>
        /// The image cut to the largest centred circle; the corners outside it take the background
        /// colour.
        /// </summary>
        public static System.Drawing.Image CropToCircle(System.Drawing.Image image, System.Drawing.Color background)
        {
            int size = Math.Min(image.Width, image.Height);
            var circle = new System.Drawing.Bitmap(size, size);
            using (var graphics = System.Drawing.Graphics.FromImage(circle))
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.Clear(background);
                path.AddEllipse(0, 0, size, size);
                graphics.SetClip(path);
                graphics.DrawImage(image, (size - image.Width) / 2, (size - image.Height) / 2, image.Width, image.Height);
            }
            return circle;
        }

        /// <summary>
        /// A System.Drawing image as a WPF image source.
        /// </summary>
        public static ImageSource GetImageStream(System.Drawing.Image image)
        {
            return ToImage(ImageToByteArray(image))?.Source;
        }

        /// <summary>
        /// Removes the image files earlier runs left in the images folder.
        /// </summary>
        public static void ClearImagesTempFiles()
        {
            if (!Directory.Exists(ImagesFolder))
                return;

            foreach (var file in Directory.GetFiles(ImagesFolder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        private static Image GetImageThroughLocalFolder(byte[] bytes, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            if (bytes != null && bytes.Length > 0)
                SaveImageToPath(bytes, ImagesFolder, name, "png");

            string path = Path.Combine(ImagesFolder, name + ".png");
            return File.Exists(path) ? GetWpfImageFromPath(path) : null;
        }

        private static Image ToImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(bytes))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            bitmap.Freeze();
            return new Image { Source = bitmap };
        }
    }
}
