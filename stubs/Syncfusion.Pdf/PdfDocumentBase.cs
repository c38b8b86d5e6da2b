// Stand-in for Syncfusion.Pdf's document base: saving and closing, handed on to PDFsharp.
namespace Syncfusion.Pdf;

using System.IO;

/// <summary>
/// What every document offers: writing it to a stream and letting it go.
/// </summary>
public abstract class PdfDocumentBase
{
    /// <summary>
    /// Writes the document to the stream, which stays open.
    /// </summary>
    public abstract void Save(Stream stream);

    /// <summary>
    /// Releases the document; it can no longer be changed or saved.
    /// </summary>
    public abstract void Close(bool completely);
}
