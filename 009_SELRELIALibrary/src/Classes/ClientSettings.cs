/*
 * Holds the client's local preferences (folders, last user, language and printer settings), which
 * ClientSettingsManager stores as an XML file.
 */
namespace SELRELIA.Library.Classes
{
    public class ClientSettings
    {
        public string ScanFolderPath { get; set; }
        public string LastUser { get; set; }
        public string UploadFolderPath { get; set; }
        public int Language { get; set; }
        public UserPrinterSettings PrinterSettings { get; set; }
    }
}
