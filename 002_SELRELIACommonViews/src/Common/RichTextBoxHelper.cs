/*
 * Adds a two-way attached string property that keeps a RichTextBox's content in sync with RTF
 * text. When the bound string changes, the callback loads it into a new FlowDocument and hooks
 * that document's changes. Each edit saves the document back to RTF and writes the result to the
 * property.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SELRELIA.CommonViews.Common
{
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// This flag is shared by every RichTextBox that uses the property, not kept per control.
        /// It is true only while one edit's SetDocumentXaml call runs.
        /// </summary>
        private static bool _isUpdatingFromDocument;

        public static readonly DependencyProperty DocumentXamlProperty = DependencyProperty.RegisterAttached("DocumentXaml", typeof(string), typeof(RichTextBoxHelper), new FrameworkPropertyMetadata()
        {
            BindsTwoWayByDefault = true,
            PropertyChangedCallback = (obj, e) =>
            {
                var richTextBox = (RichTextBox)obj;
                // The reload is skipped when the new value came from the user's own edit;
                // otherwise every edit would rebuild the document being typed in.
                if (_isUpdatingFromDocument) return;

                // Parse the RTF text to a document
                var xaml = GetDocumentXaml(richTextBox);
                if (xaml == null) return;

                var doc = new FlowDocument();
                var range = new TextRange(doc.ContentStart, doc.ContentEnd);
                range.Load(new MemoryStream(Encoding.UTF8.GetBytes(xaml)), DataFormats.Rtf);

                // Set the document
                richTextBox.Document = doc;

                // When the document changes update the source
                range.Changed += (obj2, e2) =>
                {
                    // Handlers from earlier documents stay attached to their ranges, so this check
                    // stops a replaced document from writing stale RTF.
                    if (richTextBox.Document == doc)
                    {
                        MemoryStream buffer = new MemoryStream();
                        range.Save(buffer, DataFormats.Rtf);
                        // The flag is reset in finally, so an exception during the binding update
                        // cannot leave reloads switched off for all boxes.
                        _isUpdatingFromDocument = true;
                        try
                        {
                            SetDocumentXaml(richTextBox, Encoding.UTF8.GetString(buffer.ToArray()));
                        }
                        finally
                        {
                            _isUpdatingFromDocument = false;
                        }
                    }
                };
            }
        });

        public static string GetDocumentXaml(DependencyObject obj)
        {
            return (string)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentXaml(DependencyObject obj, string value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }
}
