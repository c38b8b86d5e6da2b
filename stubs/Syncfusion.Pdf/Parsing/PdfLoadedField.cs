// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedField: a form field of a loaded PDF, handed on to PDFsharp's AcroField.
namespace Syncfusion.Pdf.Parsing;

using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Annotations;

/// <summary>
/// A field of a loaded form.
/// </summary>
public class PdfLoadedField
{
    internal PdfLoadedField(PdfAcroField field, string name)
    {
        AcroField = field;
        Name = name;
    }

    /// <summary>
    /// The full name of the field.
    /// </summary>
    public string Name { get; }

    internal PdfAcroField AcroField { get; }

    internal static PdfLoadedField Create(PdfAcroField field, string name)
    {
        switch (field)
        {
            case PdfTextField:
                return new PdfLoadedTextBoxField(field, name);
            case PdfCheckBoxField:
                return new PdfLoadedCheckBoxField(field, name);
            case PdfButtonField:
                return new PdfLoadedButtonField(field, name);
            default:
                return new PdfLoadedField(field, name);
        }
    }

    /// <summary>
    /// The widgets that show the field: the field itself when it is a widget, else its unnamed
    /// kids.
    /// </summary>
    internal IEnumerable<PdfDictionary> Widgets()
    {
        if (AcroField.Elements.ContainsKey(PdfAnnotation.Keys.Subtype) || AcroField.Elements.ContainsKey(PdfAnnotation.Keys.AP))
        {
            yield return AcroField;
            yield break;
        }

        var kids = AcroField.Elements.GetArray(PdfAcroField.Keys.Kids);
        for (int i = 0; kids != null && i < kids.Elements.Count; i++)
        {
            if (kids.Elements.GetDictionary(i) is PdfDictionary kid && !kid.Elements.ContainsKey(PdfAcroField.Keys.T))
            {
                yield return kid;
            }
        }
    }
}
