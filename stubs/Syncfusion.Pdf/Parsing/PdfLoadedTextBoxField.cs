// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedTextBoxField: a text field, handed on to PDFsharp's PdfTextField.
namespace Syncfusion.Pdf.Parsing;

using PdfSharp.Pdf.AcroForms;

/// <summary>
/// A text box of a loaded form.
/// </summary>
public class PdfLoadedTextBoxField : PdfLoadedField
{
    internal PdfLoadedTextBoxField(PdfAcroField field, string name)
        : base(field, name)
    {
    }

    /// <summary>
    /// The text the field holds; setting it also draws the field anew.
    /// </summary>
    public string Text
    {
        get => ((PdfTextField)AcroField).Text;
        set => ((PdfTextField)AcroField).Text = value ?? string.Empty;
    }
}
