using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SELRELIA.CommonViews.Common
{
    /// <summary>
    /// Plain WPF printing of a flow document (the weekly plan, the recall letters): through the
    /// print dialog, or shown in a window with a document viewer.
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// Prints the document one column to the page, or previews it when print is false. False
        /// when the print dialog was cancelled.
        /// </summary>
        public static bool PrintOrPreview(FlowDocument document, string title, bool print)
        {
            if (!print)
            {
                new Window { Title = title, Content = new FlowDocumentReader { Document = document } }.ShowDialog();
                return true;
            }
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return false;
            document.PageWidth = document.ColumnWidth = dialog.PrintableAreaWidth;
            document.PageHeight = dialog.PrintableAreaHeight;
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, title);
            return true;
        }
    }
}
