/*
 * Opens a PDF from disk with Syncfusion, writes three text fields by name, flattens the form so
 * the values become fixed page content, and saves the result to a new file. A second method opens
 * a PDF and iterates over its form fields.
 */
namespace SELRELIA.DocumentManagementUI.Common;

using Syncfusion.Pdf.Parsing;
using System;
using System.IO;

public static class FillPdfForm
{ 
    /// <summary>
    /// Each named field must exist as a text box; the as-cast yields null for another type, and the
    /// Text assignment then throws.
    /// </summary>
    public static void FillForm(string inputPath, string outputPath)
    {
        using (FileStream fs = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
        {
            PdfLoadedDocument doc = new PdfLoadedDocument(fs);

            PdfLoadedForm form = doc.Form;

            (form.Fields["firstName"] as PdfLoadedTextBoxField).Text = "John";
            (form.Fields["lastName"] as PdfLoadedTextBoxField).Text = "Doe";
            (form.Fields["dateOfBirth"] as PdfLoadedTextBoxField).Text = "1990-01-01";



            // Set before Save so the written file holds the values as page content rather than
            // editable fields.
            doc.Form.Flatten = true;

            // ✅ WRITE THE SAVED FORM
            using (FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
            {
                doc.Save(output);
            }

            // Runs after the output stream is disposed; the input stream is closed by the outer
            // using.
            doc.Close(true);
        }
    }


    /// <summary>
    /// Loads the PDF read-only and visits each form field; any exception is rethrown unchanged with
    /// its stack trace.
    /// </summary>
    public static void FindFieldsInPDF(string inputPath ,string outputPath
        )
    {
        try
        {
            using (FileStream fs = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
            {
                PdfLoadedDocument doc = new PdfLoadedDocument(fs);
                PdfLoadedForm form = doc.Form;

                // 1) LIST ALL FIELDS
                foreach (PdfLoadedField field in form.Fields)
                {

                }
            }
        }
        catch (Exception ex)
        {
            throw;
        }
    }
}
