// Stand-in for Syncfusion.Pdf.Parsing.PdfLoadedFormFieldCollection: every named field of a PDFsharp AcroForm, looked up by full name.
namespace Syncfusion.Pdf.Parsing;

using System.Collections;
using System.Collections.Generic;
using PdfSharp.Pdf.AcroForms;

/// <summary>
/// The fields of a form. A field is found by its full name exactly as written in the PDF (parent
/// names joined with '.'); dots, spaces and slashes inside one field's own name are kept as they
/// are.
/// </summary>
public class PdfLoadedFormFieldCollection : IEnumerable<PdfLoadedField>
{
    private readonly List<PdfLoadedField> _fields = new List<PdfLoadedField>();
    private readonly Dictionary<string, PdfLoadedField> _byName = new Dictionary<string, PdfLoadedField>();

    internal PdfLoadedFormFieldCollection(PdfAcroForm acroForm)
    {
        if (acroForm != null)
        {
            Collect(acroForm.Fields, null);
        }
    }

    /// <summary>
    /// The field of that name, or null when the form has none.
    /// </summary>
    public PdfLoadedField this[string name] =>
        name != null && _byName.TryGetValue(name, out var field) ? field : null;

    public IEnumerator<PdfLoadedField> GetEnumerator() => _fields.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    // Walks the fields by position: PDFsharp's own lookup by name splits names at '.', which
    // some field names contain.
    private void Collect(PdfAcroField.PdfAcroFieldCollection fields, string parentName)
    {
        for (int i = 0; i < fields.Count; i++)
        {
            var acroField = fields[i];
            // A kid without its own name is a widget of its parent, not a field.
            if (!acroField.Elements.ContainsKey(PdfAcroField.Keys.T))
            {
                continue;
            }

            string ownName = acroField.Elements.GetString(PdfAcroField.Keys.T);
            string fullName = parentName == null ? ownName : parentName + "." + ownName;
            var field = PdfLoadedField.Create(acroField, fullName);
            _fields.Add(field);
            _byName.TryAdd(fullName, field);

            if (acroField.HasKids)
            {
                Collect(acroField.Fields, fullName);
            }
        }
    }
}
