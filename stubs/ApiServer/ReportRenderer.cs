// Stand-in for the report renderer behind SELRELIA's backend (appointment cards, prescriptions,
// invoices, reminders, journals): not the real renderer. It makes a plain PDF with PDFsharp that
// lists the request's fields and what the stored objects the request names hold.
using System.Text.Json.Nodes;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.WPFonts;

namespace ApiServer
{
    /// <summary>
    /// Answers the document routes (POST /api/Document/Create…) with a PDF and its file name in
    /// Content-Disposition (the route's last segment, e.g. CreateInvoice.pdf).
    /// </summary>
    public static class ReportRenderer
    {
        static ReportRenderer()
        {
            try
            {
                GlobalFontSettings.FallbackFontResolver ??= new ShippedFont();
            }
            catch (InvalidOperationException)
            {
                // PDFsharp has already resolved fonts and keeps what it has.
            }
        }

        public static IResult Render(Call call)
        {
            var request = call.Body as JsonObject ?? new JsonObject();
            var lines = new List<string> { call.Route.Name, "" };
            lines.AddRange(request.Select(pair => $"{pair.Key}: {Show(pair.Value)}"));
            foreach (var (model, item) in Named(call.Store, request))
            {
                lines.Add("");
                lines.Add(model);
                lines.AddRange(item.Where(pair => pair.Value is JsonValue).Select(pair => $"    {pair.Key}: {Show(pair.Value)}"));
            }
            return Results.File(Pdf(lines), "application/pdf", call.Request.Path.Value.Split('/').Last() + ".pdf");
        }

        /// <summary>The stored objects whose key the request holds: IdInvoice names an invoice, Ids any object keyed by one of them.</summary>
        private static IEnumerable<(string Model, JsonObject Item)> Named(JsonStore store, JsonObject request)
        {
            var ids = request.Where(pair => pair.Key.StartsWith("Id")).ToList();
            foreach (var model in store.ModelNames().Select(Model.Of).Where(model => model.Key.Length == 1))
            {
                var key = model.Key[0];
                var named = ids.Where(pair => pair.Key == key || pair.Key == "Ids").SelectMany(pair => pair.Value is JsonArray list ? list : new JsonArray(pair.Value?.DeepClone()))
                    .Select(Model.Text).Where(text => !string.IsNullOrEmpty(text)).ToHashSet();
                foreach (var item in store.Find(model.Name, item => named.Contains(Model.Text(item[key]) ?? "")))
                {
                    yield return (model.Name, item);
                }
            }
        }

        private static string Show(JsonNode value)
        {
            var text = value is JsonValue ? Model.Text(value) : value?.ToJsonString();
            return text?.Length > 90 ? text[..90] + "…" : text;
        }

        private static byte[] Pdf(List<string> lines)
        {
            var document = new PdfDocument();
            var font = new XFont("Arial", 10);
            XGraphics page = null;
            var y = 0.0;
            foreach (var line in lines)
            {
                if (page == null || y > page.PageSize.Height - 40)
                {
                    page?.Dispose();
                    page = XGraphics.FromPdfPage(document.AddPage());
                    y = 40;
                }
                page.DrawString(line, font, XBrushes.Black, 40, y);
                y += 14;
            }
            page?.Dispose();
            using var stream = new MemoryStream();
            document.Save(stream);
            return stream.ToArray();
        }

        /// <summary>Where no system font is found: the font PDFsharp ships.</summary>
        private sealed class ShippedFont : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new("SegoeWP");

            public byte[] GetFont(string faceName) => FontDataHelper.SegoeWP;
        }
    }
}
