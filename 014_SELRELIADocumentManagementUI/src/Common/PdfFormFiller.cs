/*
 * Wraps one PDF held in memory: the constructor loads it, the setters change form fields by name,
 * and Save returns the changed bytes and closes the document. Save must therefore be the last call
 * on an instance.
 */
using System.Linq;

namespace SELRELIA.DocumentManagementUI.Common;

using Syncfusion.Pdf.Parsing;
using System.IO;
using System.Linq;

public class PdfFormFiller
{
    private readonly PdfLoadedDocument _document;
    private readonly PdfLoadedForm _form;

    public PdfFormFiller(byte[] pdfBytes)
    {
        _document = new PdfLoadedDocument(new MemoryStream(pdfBytes));
        _form = _document.Form;
    }

    public void SetText(string fieldName, string value)
    {
        // Does nothing when the named field is not a text box.
        if (_form.Fields[fieldName] is PdfLoadedTextBoxField field)
        {
            field.Text = value;
        }
    }

    public void SetCheckBox(string fieldName, bool isChecked)
    {
        if (_form.Fields[fieldName] is PdfLoadedCheckBoxField field)
        {
            field.Checked = isChecked;
        }
    }

    public void SetButtonState(string fieldName, bool selected)
    {
        // Same effect as SetCheckBox; a name that is not a checkbox is skipped.
        if (_form.Fields[fieldName] is PdfLoadedCheckBoxField field)
        {
            // The on-state name is taken from the PDF
            field.Checked = selected;
        }
    }

    /// <summary>
    /// Checks selectedName and unchecks every other listed name, e.g. {FieldNames.MitBefund,
    /// FieldNames.OhneBefund} with OhneBefund selected leaves only "08_ohne Befund" checked; if
    /// selectedName is not listed, all end unchecked. The comparison is ordinal and case-sensitive.
    /// </summary>
    public void SelectOnlyOneInGroup(string[] fieldNames, string selectedName)
    {
        foreach (var name in fieldNames)
        {
            SetButtonState(name, name == selectedName);
        }
    }

    /// <summary>
    /// Saves into a fresh stream, then closes the document; ToArray still works because the stream
    /// stays open inside the using.
    /// </summary>
    public byte[] Save()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            _document.Save(stream);
            _document.Close(true);
            return stream.ToArray();
        }
    }

}
