// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedButtonField: a button field (push button, radio button, check box), set in its PDFsharp AcroField.
namespace Syncfusion.Pdf.Parsing;

using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Annotations;

/// <summary>
/// A button field of a loaded form: in a PDF, push buttons, radio buttons and check boxes are all
/// button fields, whose value is the name of the state they show.
/// </summary>
public class PdfLoadedButtonField : PdfLoadedField
{
    internal PdfLoadedButtonField(PdfAcroField field, string name)
        : base(field, name)
    {
    }

    /// <summary>
    /// Puts the button called name into the state value, e.g. "On" or "Off"; a name other than
    /// this field's changes nothing. A widget that has no appearance for that state is shown off.
    /// </summary>
    public void SetValue(string name, string value)
    {
        if (name != Name && name != AcroField.Elements.GetString(PdfAcroField.Keys.T))
        {
            return;
        }

        string state = value.StartsWith('/') ? value : "/" + value;
        AcroField.Elements.SetName(PdfAcroField.Keys.V, state);
        foreach (var widget in Widgets())
        {
            widget.Elements.SetName(PdfAnnotation.Keys.AS, NormalAppearance(widget)?.Elements.ContainsKey(state) == true ? state : "/Off");
        }
    }

    internal static PdfDictionary NormalAppearance(PdfDictionary widget) =>
        widget.Elements.GetDictionary(PdfAnnotation.Keys.AP)?.Elements.GetDictionary("/N");
}
