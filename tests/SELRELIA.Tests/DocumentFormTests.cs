/*
 * Tests PDF form filling on AcroForm files built in memory with PDFsharp: PdfFormFiller on bytes,
 * DvtFormFiller on a document loaded with Syncfusion, and FillPdfForm on file paths, each result
 * read back with PDFsharp to check the stored field values. It also checks that FileConverter
 * inlines images in HTML as base64 data, resizing large ones. File-based tests work on temporary
 * files from Path.GetTempFileName.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using SELRELIA.DocumentManagementUI.Common;
using SELRELIA.DocumentManagementUI.FileConverters;
using SkiaSharp;
using Syncfusion.Pdf.Parsing;

namespace SELRELIA.Tests;

public class DocumentFormTests
{
    // A one-page AcroForm PDF made with PDFsharp: text fields and check boxes (with "Yes"/"Off"
    // appearances) under the given names.
    private static byte[] Form(string[] textFields, string[] checkBoxes)
    {
        using var document = new PdfDocument();
        var page = document.AddPage();
        var fields = new PdfArray(document);
        var annotations = new PdfArray(document);
        // Fields are stacked down from y = 700 by 40 points each, so their rectangles don't
        // overlap.
        double y = 700;
        // Text fields come first, then check boxes, each paired with the flag that picks its kind.
        foreach (var (name, isCheckBox) in textFields.Select(n => (n, false)).Concat(checkBoxes.Select(n => (n, true))))
        {
            // One dictionary serves as both form field and widget annotation, so the same
            // reference goes into the form's field list and the page's annotations.
            var field = new PdfDictionary(document);
            field.Elements.SetName("/Type", "/Annot");
            field.Elements.SetName("/Subtype", "/Widget");
            // /Btn makes a button field, used here as a check box; /Tx makes a text field.
            field.Elements.SetName("/FT", isCheckBox ? "/Btn" : "/Tx");
            field.Elements.SetString("/T", name);
            field.Elements["/Rect"] = new PdfRectangle(new XRect(50, y, 200, 20));
            field.Elements["/P"] = page;
            if (isCheckBox)
            {
                var states = new PdfDictionary(document);
                // The /Yes state paints a filled 20 × 20 square and /Off paints nothing, the two
                // looks a check box can take.
                foreach (var state in new[] { "/Yes", "/Off" })
                {
                    var stream = new PdfDictionary(document);
                    stream.Elements.SetName("/Subtype", "/Form");
                    stream.Elements["/BBox"] = new PdfRectangle(new XRect(0, 0, 20, 20));
                    stream.CreateStream(System.Text.Encoding.ASCII.GetBytes(state == "/Yes" ? "0 0 20 20 re f" : ""));
                    // The appearance streams are added as indirect objects so the /N dictionary
                    // can refer to them.
                    document.Internals.AddObject(stream);
                    states.Elements[state] = stream.Reference;
                }
                var appearance = new PdfDictionary(document);
                appearance.Elements["/N"] = states;
                field.Elements["/AP"] = appearance;
                // Value and appearance state both start at /Off, so every box begins unticked.
                field.Elements.SetName("/V", "/Off");
                field.Elements.SetName("/AS", "/Off");
            }
            else
            {
                // The default appearance names font, size and colour, which a reader needs to draw
                // the text field's value.
                field.Elements.SetString("/DA", "/Helv 10 Tf 0 g");
            }
            // The field is registered as an indirect object before its Reference is added to the
            // two arrays.
            document.Internals.AddObject(field);
            fields.Elements.Add(field.Reference);
            annotations.Elements.Add(field.Reference);
            y -= 40;
        }
        page.Elements["/Annots"] = annotations;
        var acroForm = new PdfDictionary(document);
        acroForm.Elements["/Fields"] = fields;
        document.Internals.AddObject(acroForm);
        // The catalogue's /AcroForm entry is what makes the fields part of the document's form.
        document.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
        using var output = new MemoryStream();
        // false leaves the MemoryStream open, so ToArray reads it afterwards.
        document.Save(output, false);
        return output.ToArray();
    }

    private static PdfDocument Read(byte[] pdf) => PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);

    /// <summary>
    /// The cast throws if the named field isn't a text field, so a field of the wrong kind fails
    /// the test.
    /// </summary>
    private static string Text(PdfDocument document, string name) => ((PdfTextField)document.AcroForm.Fields[name]).Text;

    private static bool Ticked(PdfDocument document, string name) => ((PdfCheckBoxField)document.AcroForm.Fields[name]).Checked;

    [Fact]
    public void PdfFormFillerSetsTextAndCheckBoxesAndSavesTheForm()
    {
        var filler = new PdfFormFiller(Form(new[] { "01_Nachname" }, new[] { "01_Frau", "01_Herr" }));
        filler.SetText("01_Nachname", "Muster");
        filler.SetCheckBox("01_Frau", true);

        using var saved = Read(filler.Save());
        Assert.Equal("Muster", Text(saved, "01_Nachname"));
        Assert.True(Ticked(saved, "01_Frau"));
        // The box that was never set keeps its /Off start.
        Assert.False(Ticked(saved, "01_Herr"));
    }

    [Fact]
    public void PdfFormFillerSelectsOneButtonOfAGroup()
    {
        var filler = new PdfFormFiller(Form(new string[0], new[] { "01_Frau", "01_Herr" }));
        filler.SetCheckBox("01_Herr", true);
        // Selecting 01_Frau in the group must also clear 01_Herr, which was ticked just before.
        filler.SelectOnlyOneInGroup(new[] { "01_Frau", "01_Herr" }, "01_Frau");

        using var saved = Read(filler.Save());
        Assert.True(Ticked(saved, "01_Frau"));
        Assert.False(Ticked(saved, "01_Herr"));
    }

    [Theory]
    [InlineData("missing")]  // no such field
    [InlineData("01_Frau")]  // a check box, not a text box
    public void PdfFormFillerSkipsFieldsItCannotSet(string name)
    {
        var filler = new PdfFormFiller(Form(new[] { "01_Nachname" }, new[] { "01_Frau" }));
        // Setting text on a missing name or on a check box must be ignored without throwing, as
        // must ticking the text field on the next line.
        filler.SetText(name, "Muster");
        filler.SetCheckBox("01_Nachname", true);

        using var saved = Read(filler.Save());
        // The text field keeps its empty value and the check box stays unticked.
        Assert.Equal("", Text(saved, "01_Nachname"));
        Assert.False(Ticked(saved, "01_Frau"));
    }

    [Fact]
    public void DvtFormFillerFillsTheReferralFormAsThePreviewScreenDoes()
    {
        string input = Path.GetTempFileName(), output = Path.GetTempFileName();
        // The form carries only some of DvtFormFiller's fields, under the names its FieldNames
        // constants give.
        File.WriteAllBytes(input, Form(new[] { DvtFormFiller.FieldNames.Nachname, DvtFormFiller.FieldNames.Fragestellung },
            new[] { DvtFormFiller.FieldNames.Frau, DvtFormFiller.FieldNames.WeitereSchaedelaufnahmen }));

        using (var inputStream = new FileStream(input, FileMode.Open, FileAccess.Read))
        {
            var loadedDocument = new PdfLoadedDocument(inputStream);
            var dvtForm = new DvtFormFiller();
            // LoadFields binds the filler's properties to the loaded form's fields; one the form
            // lacks stays null, as Vorname shows.
            dvtForm.LoadFields(loadedDocument.Form);
            dvtForm.Nachname.Text = "Muster";
            dvtForm.Fragestellung.Text = "Abklärung Weisheitszähne";
            dvtForm.WeitereSchaedelaufnahmen.Checked = true;
            Assert.Null(dvtForm.Vorname);
            using (var outputStream = new FileStream(output, FileMode.Create, FileAccess.Write))
            {
                loadedDocument.Save(outputStream);
                // Closing completely releases the loaded document once it has been written to the
                // output stream.
                loadedDocument.Close(true);
            }
        }

        using var saved = Read(File.ReadAllBytes(output));
        Assert.Equal("Muster", Text(saved, "01_Nachname"));
        // Reading back by literal names shows which names the FieldNames constants hold.
        Assert.Equal("Abklärung Weisheitszähne", Text(saved, "09_Fragestellung/ Klinische Angaben"));
        Assert.True(Ticked(saved, "04_weitere Schädelaufnahmen"));
        Assert.False(Ticked(saved, "01_Frau"));
    }

    [Fact]
    public void FillPdfFormWritesTheSampleValuesAndFlattensTheForm()
    {
        string input = Path.GetTempFileName(), output = Path.GetTempFileName();
        File.WriteAllBytes(input, Form(new[] { "firstName", "lastName", "dateOfBirth" }, new string[0]));

        // FillForm reads the form at the input path and writes the filled one to the output path.
        FillPdfForm.FillForm(input, output);

        using var saved = Read(File.ReadAllBytes(output));
        Assert.Equal("John", Text(saved, "firstName"));
        Assert.Equal("1990-01-01", Text(saved, "dateOfBirth"));
        // The flattening shows here as the field being read-only after saving.
        Assert.True(saved.AcroForm.Fields["lastName"].ReadOnly);
    }

    /// <summary>
    /// Writes a PNG of the given size to a temporary file, either one flat colour or noise, and
    /// returns its path.
    /// </summary>
    private static string ImageFile(int width, int height, bool noise)
    {
        using var bitmap = new SKBitmap(width, height);
        // A fixed seed keeps the noise, and so the file size, the same on every run.
        var random = new Random(1);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                bitmap.SetPixel(x, y, noise ? new SKColor((uint)random.Next() | 0xFF000000) : SKColors.Teal);
        using var image = SKImage.FromBitmap(bitmap);
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, image.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        return path;
    }

    [Theory]
    [InlineData(40, 30, false, 40)]      // small: inlined as it is
    [InlineData(1200, 400, true, 900)]   // over 1,100,000 bytes: resized to width 900
    public void FileConverterInlinesImagesAsHtml(int width, int height, bool noise, int shownWidth)
    {
        string path = ImageFile(width, height, noise);

        string html = new FileConverter().ImageToHtml(path);

        const string prefix = "<img src='data:image/png;base64,";
        int start = html.IndexOf(prefix) + prefix.Length;
        // The base64 payload runs from the end of the prefix to the next single quote.
        byte[] shown = Convert.FromBase64String(html.Substring(start, html.IndexOf('\'', start) - start));
        using var bitmap = SKBitmap.Decode(shown);
        Assert.Equal(shownWidth, bitmap.Width);
        // The inlined bytes equal the file exactly only when the image was not resized.
        Assert.Equal(width == shownWidth, shown.SequenceEqual(File.ReadAllBytes(path)));
    }
}
