using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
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
        /// </summary>
        public static async Task<Image> GetImageForPatientAsync(Person person, EndpointFactory factory)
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
