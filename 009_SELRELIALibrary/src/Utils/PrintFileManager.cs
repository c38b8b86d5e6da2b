/*
 * Prints PDF files without a dialog through PdfiumViewer. It loads the file, creates a
 * PrintDocument, sets the printer name when one is given, applies portrait page settings with zero
 * margins, and calls Print. App cards get a paper size from settings in millimetres, converted to
 * hundredths of an inch. PrintPdfWithoutDialog1 uses a fixed card size and also sets copies,
 * duplex and the page range.
 */
using SELRELIA.Library.Classes;
using PdfiumViewer;
using System.Drawing.Printing;

namespace SELRELIA.Library.Utils
{
    public static class PrintFileManager
    {
        public static void PrintAppCard(string filePath, UserPrinterSettings settings)
        {
            // settings must not be null, because its printer name and card sizes are read
            // directly.
            var printDocument = GetPrintDocument(filePath, settings.AppCardPrinter);

            // An 85 by 54 mm card becomes 334 by 212 hundredths of an inch.
            var (widthIn100, heightIn100) = GetSizeInHunderdsInches(settings.AppCardWidthINmm, settings.AppCardHeightINmm);
            
            // PaperSize takes hundredths of an inch. If either converted size is zero or negative,
            // the fallback of 230 by 400 is 2.3 by 4 inches.
            var pageSettings = new PageSettings
            {
                PaperSize = widthIn100 > 0 && heightIn100 > 0 ? new PaperSize("AppCard", widthIn100, heightIn100) : new PaperSize("AppCard", 230, 400),
                Landscape = false,
                Margins = new Margins(0, 0, 0, 0)
            };

            printDocument.DefaultPageSettings = pageSettings;

            printDocument.Print();
        }

        public static void PrintSimpleDocument(string filePath, UserPrinterSettings settings)
        {
            var printDocument = GetPrintDocument(filePath, settings.DefaultPrinter);

            // Only orientation and margins are set here; no paper size is given.
            var pageSettings = new PageSettings
            {
                Landscape = false,
                Margins = new Margins(0, 0, 0, 0)
            };

            printDocument.DefaultPageSettings = pageSettings;

            printDocument.Print();
        }

        private static (int width, int height) GetSizeInHunderdsInches(int widthINmm, int heightINmm)
        {
            // Convert millimeters to inches
            double widthINInches = widthINmm / 25.4;
            double heightINInches = heightINmm / 25.4;

            // Convert size to hundreds of inches
            int widthIn100 = (int)(widthINInches * 100);
            int heightIn100 = (int)(heightINInches * 100);
            return (widthIn100, heightIn100);
        }

        private static PrintDocument GetPrintDocument(string filePath, string printerName)
        {
            var pdfDocument = PdfDocument.Load(filePath);
            PrintDocument printDocument = pdfDocument.CreatePrintDocument();

            // A null or empty name leaves the PrintDocument's default printer in place.
            if (!string.IsNullOrEmpty(printerName))
            {
                printDocument.PrinterSettings.PrinterName = printerName;
            }

            return printDocument;
        }

        public static void PrintPdfWithoutDialog1(string filePath, string? printerName = null, bool duplex = false, int startPage = 0, int? endPage = null)
        {
            // Both objects are disposed once Print returns.
            using var pdfDocument = PdfDocument.Load(filePath);
            using var printDocument = pdfDocument.CreatePrintDocument();

            if (!string.IsNullOrEmpty(printerName))
            {
                printDocument.PrinterSettings.PrinterName = printerName;
            }

            printDocument.PrinterSettings.Copies = 1; // Anzahl der Kopien
            printDocument.PrinterSettings.Collate = true;
            // Vertical duplex is used when duplex is requested, otherwise single-sided.
            printDocument.PrinterSettings.Duplex = duplex ? Duplex.Vertical : Duplex.Simplex;
            printDocument.PrinterSettings.FromPage = startPage;

            // Size in inches
            double widthINInches = 3.346456692913386; // 85 mm
            double heightINInches = 2.125984251968504; // 54 mm

            // Convert size to hundreds of inches
            int widthIn100 = (int)(widthINInches * 100);
            int heightIn100 = (int)(heightINInches * 100);

            // Definieren Sie die gewünschte Papiergröße
            var pageSettings = new PageSettings
            {
                PaperSize = new PaperSize("AppCard", widthIn100, heightIn100),
                Landscape = false,
                Margins = new Margins(0, 0, 0, 0)
            };

            printDocument.DefaultPageSettings = pageSettings;

            // ToPage is set only when endPage is given; startPage always goes into FromPage.
            if (endPage.HasValue)
            {
                printDocument.PrinterSettings.ToPage = endPage.Value;
            }

            printDocument.Print();
        }
    }
}
