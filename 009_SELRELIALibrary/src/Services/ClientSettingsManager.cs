/*
 * Saves ClientSettings as an XML file under the user's application-data folder and manages a
 * sibling folder for generated reports. LoadSettings must run before anything reads
 * ClientSettings, because the property stays null until then. If the file is missing or cannot be
 * deserialized, it starts from a default object and writes that back at once. The cleanup methods
 * delete report PDFs selected by file-name prefix and skip any file that cannot be removed.
 */
using SELRELIA.Library.Classes;
using System;
using System.IO;
using System.Xml.Serialization;

namespace SELRELIA.Library.Services
{
    public static class ClientSettingsManager
    {
        private static string _appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static string _settingsFileFolder = $"{_appDataPath}//EasyDentWeb//Settings";
        private static string _settingsFilePath = $"{_settingsFileFolder}//ClientSettings.xml";
        private static string _reportsFileFolder = $"{_appDataPath}//EasyDentWeb//Reports";
        private static XmlSerializer _serializer = new XmlSerializer(typeof(ClientSettings));
        public static ClientSettings ClientSettings { get; set; }
        public static bool AreAppCardSettingsEmpty()
        {
            // Any missing piece counts as empty: no printer settings, no printer name, or a width
            // or height of zero.
            return ClientSettings.PrinterSettings == null || string.IsNullOrEmpty(ClientSettings.PrinterSettings.AppCardPrinter) || ClientSettings.PrinterSettings.AppCardWidthINmm == 0 || ClientSettings.PrinterSettings.AppCardHeightINmm == 0;
        }

        public static string ReturnReportRoute()
        {
            // Creates the folder on demand so that callers can write straight into the returned
            // path.
            if (!Directory.Exists(_reportsFileFolder))
            {
                Directory.CreateDirectory(_reportsFileFolder);
            }
            return _reportsFileFolder;
        }
        public static void SaveSettings()
        {
            if(!Directory.Exists(_settingsFileFolder))
            {
                Directory.CreateDirectory(_settingsFileFolder);
            }
            using FileStream fs = File.Create(_settingsFilePath);
            // File.Create truncates an existing file, so each save fully replaces the previous
            // XML.
            _serializer.Serialize(fs, ClientSettings);
            fs.Close();
        }

        public static void LoadSettings()
        {            
            try
            {
                using FileStream fs = File.OpenRead(_settingsFilePath);
                // Any exception lands in the catch below, whether the file is missing, locked or
                // holds malformed XML.
                ClientSettings = (ClientSettings)_serializer.Deserialize(fs)!;
            }
            catch
            {
                ClientSettings = new ClientSettings();
                // Overwrites an unreadable file with defaults; an exception thrown while saving
                // propagates out of LoadSettings.
                SaveSettings();
            }
        }

        public static void CleanOIJFiles()
        {
            if (Directory.Exists(_reportsFileFolder))
            {
                // The pattern matches only PDFs whose names start with "OIJ_"; other reports in
                // the folder are kept.
                foreach (var file in Directory.GetFiles(_reportsFileFolder, "OIJ_*.pdf"))
                {
                    try
                    {
                        // A file that is in use or denied is silently left behind, and the loop
                        // moves on to the next file.
                        File.Delete(file);
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }

        public static void CleanInvoiceFiles()
        {
            if (Directory.Exists(_reportsFileFolder))
            {
                // Same rule as CleanOIJFiles, but for PDFs whose names start with "Invoice_".
                foreach (var file in Directory.GetFiles(_reportsFileFolder, "Invoice_*.pdf"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }
    }
}
