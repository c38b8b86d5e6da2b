// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedForm: the AcroForm of a loaded PDF, through PDFsharp.
namespace Syncfusion.Pdf.Parsing;

using PdfSharp.Pdf.AcroForms;

/// <summary>
/// The interactive form of a loaded document.
/// </summary>
public class PdfLoadedForm
{
    internal PdfLoadedForm(PdfAcroForm acroForm)
    {
        Fields = new PdfLoadedFormFieldCollection(acroForm);
    }

    /// <summary>
    /// The fields by their full names.
    /// </summary>
    public PdfLoadedFormFieldCollection Fields { get; }

    /// <summary>
    /// When set, saving turns the fields into static page content.
    /// </summary>
    public bool Flatten { get; set; }
}
