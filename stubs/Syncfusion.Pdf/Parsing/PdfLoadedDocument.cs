// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedDocument: opens an existing PDF with PDFsharp for changing.
namespace Syncfusion.Pdf.Parsing;

using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

/// <summary>
/// An existing PDF read from a stream, whose form fields can be filled and which can be saved
/// again.
/// </summary>
public class PdfLoadedDocument
{
    private PdfDocument _document;
    private PdfLoadedForm _form;

    static PdfLoadedDocument()
    {
        FallbackFontResolver.Install();
    }

    public PdfLoadedDocument(Stream file)
    {
        _document = PdfReader.Open(file, PdfDocumentOpenMode.Modify);
    }

    /// <summary>
    /// The interactive form of the document; a document without one has a form with no fields.
    /// </summary>
    public PdfLoadedForm Form => _form ??= new PdfLoadedForm(Document.AcroForm);

    private PdfDocument Document => _document ?? throw new ObjectDisposedException(nameof(PdfLoadedDocument));

    public void Save(Stream stream)
    {
        var document = Document;
        if (_form != null && _form.Flatten)
        {
            // PDFsharp makes every field read-only; the filled values stay drawn.
            document.Flatten();
        }
        document.Save(stream, false);
    }

    public void Close(bool completely)
    {
        _document?.Dispose();
        _document = null;
    }
}
