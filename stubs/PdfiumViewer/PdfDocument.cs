// Stand-in for PdfiumViewer's PdfDocument: a plain renderer that counts a PDF's pages and prints them blank.
using System;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private PdfDocument(int pageCount)
        {
            PageCount = pageCount;
        }

        public int PageCount { get; }

        public static PdfDocument Load(string path)
        {
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            if (!text.StartsWith("%PDF"))
            {
                throw new InvalidDataException("Not a PDF file: " + path);
            }

            // Pages inside compressed object streams go uncounted here, unlike PdfiumViewer, which
            // reads the page tree.
            var pages = Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count;
            return new PdfDocument(Math.Max(1, pages));
        }

        public PrintDocument CreatePrintDocument()
        {
            return new PdfPrintDocument(PageCount);
        }

        public void Dispose()
        {
        }

        private class PdfPrintDocument : PrintDocument
        {
            private readonly int _pageCount;
            private int _page;

            public PdfPrintDocument(int pageCount)
            {
                _pageCount = pageCount;
            }

            protected override void OnBeginPrint(PrintEventArgs e)
            {
                base.OnBeginPrint(e);
                _page = PrinterSettings.PrintRange == PrintRange.SomePages ? Math.Max(0, PrinterSettings.FromPage - 1) : 0;
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                base.OnPrintPage(e);
                _page++;
                var last = PrinterSettings.PrintRange == PrintRange.SomePages && PrinterSettings.ToPage > 0
                    ? Math.Min(PrinterSettings.ToPage, _pageCount)
                    : _pageCount;
                e.HasMorePages = _page < last;
            }
        }
    }
}
