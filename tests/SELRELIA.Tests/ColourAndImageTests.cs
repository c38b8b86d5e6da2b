/*
 * Checks the colour helpers that convert between System.Drawing colours, stored BGR integers and
 * hex strings, and the ImageManager's resize and mask crop on PNGs made in memory with SkiaSharp.
 */
using System.Drawing;
using ColourManager;
using ImageProcessingService;
using SkiaSharp;

namespace SELRELIA.Tests;

public class ColourAndImageTests
{
    [Fact]
    public void StoredBgrColourShowsAsRgbHexAndBack()
    {
        // The clinic stores colours as BGR ints; the dialogs show "#" + IntToHexString.
        int stored = Color.FromArgb(255, 0x11, 0x22, 0x33).RGBColorToBGRInt();
        // The stored BGR int still prints in RGB order with alpha first: FF, then 11, 22, 33.
        Assert.Equal("FF112233", stored.IntToHexString());
        // A stored colour without alpha, such as the note types' green, keeps all six digits.
        Assert.Equal("00FF00", 0x00FF00.IntToHexString());

        (bool ok, Color parsed) = "FF112233".HexStringToColor();
        Assert.True(ok);
        // Parsing the hex string and storing the colour again gives the same int, so display and
        // storage round-trip.
        Assert.Equal(stored, parsed.RGBColorToBGRInt());
        Assert.False("#zz".HexStringToColor().Item1);
    }

    /// <summary>
    /// Encodes a bitmap filled with one colour, with an optional drawing on top, as PNG bytes.
    /// </summary>
    private static byte[] Png(int width, int height, SKColor colour, Action<SKCanvas> draw = null)
    {
        using var bitmap = new SKBitmap(width, height);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(colour);
            draw?.Invoke(canvas);
        }
        using var image = SKImage.FromBitmap(bitmap);
        return image.Encode(SKEncodedImageFormat.Png, 100).ToArray();
    }

    [Fact]
    public void ResizeToWidthKeepsTheAspectRatio()
    {
        var manager = new ImageManager();
        byte[] photo = Png(120, 80, SKColors.Red);

        foreach (var (bytes, error) in new[] { manager.ResizeToWidth(photo, 30).ToValueTuple(), manager.ResizeToWidth_v2(photo, 30).ToValueTuple() })
        {
            Assert.Null(error);
            using var resized = SKBitmap.Decode(bytes);
            // 120 × 80 scaled to width 30 gives height 80 × 30 / 120 = 20, for both resize
            // methods.
            Assert.Equal((30, 20), (resized.Width, resized.Height));
        }

        // Bytes that aren't an image come back as an error in the second item rather than as an
        // exception.
        Assert.NotNull(manager.ResizeToWidth(new byte[] { 1, 2, 3 }, 30).Item2);
    }

    [Fact]
    public void CropMaskKeepsThePhotoWhereTheMaskIsOpaque()
    {
        byte[] photo = Png(40, 40, SKColors.Blue);
        // The mask is half the photo's size and opaque black over its left half only.
        byte[] mask = Png(20, 20, SKColors.Transparent, c => c.DrawRect(0, 0, 10, 20, new SKPaint { Color = SKColors.Black }));

        var (bytes, error) = new ImageManager().CropMask_v2(photo, mask).ToValueTuple();

        Assert.Null(error);
        using var result = SKBitmap.Decode(bytes);
        // Points are taken relative to the result's size, so the check holds whatever size comes
        // out: a quarter across lies under the opaque half of the mask, three quarters across
        // under the transparent half.
        Assert.Equal(SKColors.Blue, result.GetPixel(result.Width / 4, result.Height / 2));
        Assert.Equal(0, result.GetPixel(result.Width * 3 / 4, result.Height / 2).Alpha);
    }
}
