// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedCheckBoxField: a check box, handed on to PDFsharp's PdfCheckBoxField.
namespace Syncfusion.Pdf.Parsing;

using PdfSharp.Pdf.AcroForms;

/// <summary>
/// A check box of a loaded form.
/// </summary>
public class PdfLoadedCheckBoxField : PdfLoadedButtonField
{
    internal PdfLoadedCheckBoxField(PdfAcroField field, string name)
        : base(field, name)
    {
    }

    /// <summary>
    /// Whether the box is ticked.
    /// </summary>
    public bool Checked
    {
        get => ((PdfCheckBoxField)AcroField).Checked;
        set => ((PdfCheckBoxField)AcroField).Checked = value;
    }
}
