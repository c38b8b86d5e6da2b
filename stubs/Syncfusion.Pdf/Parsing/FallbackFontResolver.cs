// Part of the Syncfusion.Pdf stand-in: a last-resort font for PDFsharp where no system font is found, so flattening can draw text.
namespace Syncfusion.Pdf.Parsing;

using PdfSharp.Fonts;
using PdfSharp.WPFonts;

/// <summary>
/// Hands PDFsharp the Segoe WP font it ships for any family it cannot find elsewhere (on Windows
/// the system fonts are found first).
/// </summary>
internal sealed class FallbackFontResolver : IFontResolver
{
    private const string Regular = "SegoeWP";
    private const string Bold = "SegoeWP-Bold";

    internal static void Install()
    {
        if (GlobalFontSettings.FallbackFontResolver != null)
        {
            return;
        }

        try
        {
            GlobalFontSettings.FallbackFontResolver = new FallbackFontResolver();
        }
        catch (InvalidOperationException)
        {
            // PDFsharp has already resolved fonts and keeps what it has.
        }
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) =>
        new FontResolverInfo(bold ? Bold : Regular);

    public byte[] GetFont(string faceName) =>
        faceName == Bold ? FontDataHelper.SegoeWPBold : FontDataHelper.SegoeWP;
}
