using System;
using System.Globalization;
using System.Drawing;

namespace ColourManager;

/// <summary>
/// Represents a color module that contains methods for converting colors between RGB and BGR formats, as well as converting between color representations such as hexadecimal strings and colors
/// </summary>
public static class RGBManager
{
    private static CultureInfo provider = CultureInfo.InvariantCulture;
    /// <summary>
    /// Converts an RGB color to its equivalent BGR color
    /// </summary>
    /// <param name="rgbColor"></param>
    /// <returns>
    /// <see cref="Color"/> in BGR format where the red and blue values are swapped compared to the original RGB color
    /// </returns>
    public static Color RGBColorToBGRColor(this Color rgbColor) => 
        Color.FromArgb(rgbColor.A, rgbColor.B, rgbColor.G, rgbColor.R);

    /// <summary>
    /// Converts a BGR color to its equivalent RGB color
    /// </summary>
    /// <param name="bgrColor"></param>
    /// <returns>
    /// <see cref="Color"/> in RGB format where the red and blue values are swapped compared to the original BGR color
    /// </returns>
    public static Color BGRColorToRGBColor(this Color bgrColor) => 
        bgrColor.RGBColorToBGRColor();

    /// <summary>
    /// Converts an RGB int to its equivalent BGR color
    /// </summary>
    /// <param name="rgbColor"><see cref="int"/></param>
    /// <returns>
    /// <see cref="Color"/> in BGR format where the red and blue values are swapped compared to the original RGB color
    /// </returns>
    public static Color RGBIntToBGRColor(this int rgbColor)
    {
        // BitConverter.GetBytes follows the machine's byte order. On a little-endian host index 0
        // holds the low byte (blue in ARGB) and index 3 holds alpha, so 0xFF112233 yields bytes
        // 33, 22, 11, FF.
        byte[] colors = BitConverter.GetBytes(rgbColor);
        // Feeding the low byte in as red swaps red and blue and keeps green and alpha. For
        // example, 0xFF112233 becomes a colour with R=0x33, G=0x22 and B=0x11.
        return Color.FromArgb(colors[3], colors[0], colors[1], colors[2]);
    }

    /// <summary>
    /// Converts a BGR int to its equivalent RGB color
    /// </summary>
    /// <param name="bgrColor"></param>
    /// <returns>
    /// <see cref="Color"/> in RGB format where the red and blue values are swapped compared to the original BGR color
    /// </returns>
    public static Color BGRIntToRGBColor(this int bgrColor) => 
        bgrColor.RGBIntToBGRColor();

    /// <summary>
    /// Converts an RGB color to its equivalent BGR int
    /// </summary>
    /// <param name="rgbColor"></param>
    /// <returns>
    /// <see cref="int"/> in BGR format where the red and blue values are swapped compared to the original RGB color
    /// </returns>
    public static int RGBColorToBGRInt(this Color rgbColor) => 
        rgbColor.ToArgb().RGBIntToBGRColor().ToArgb();

    /// <summary>
    /// Converts a BGR color to its equivalent RGB int
    /// </summary>
    /// <param name="bgrColor"></param>
    /// <returns>
    /// <see cref="int"/> in RGB format where the red and blue values are swapped compared to the original BGR color
    /// </returns>
    public static int BGRColorToRGBInt(this Color bgrColor) => 
        bgrColor.ToArgb().BGRIntToRGBColor().ToArgb();

    /// <summary>
    /// Converts a BGR int to its equivalent RGB hex string
    /// </summary>
    /// <param name="bgrColor"></param>
    /// <returns>
    /// <see cref="string"/> in RGB hex string format where the red and blue values are swapped compared to the original BGR color
    /// </returns>
    public static string IntToHexString(this int bgrColor) => 
        RGBIntToBGRColor(bgrColor).ColorToHexString();

    /// <summary>
    /// Converts a <see cref="Color"/> to its equivalent hex string
    /// </summary>
    /// <param name="color"></param>
    /// <returns>
    /// <see cref="string"/> in hex string format representing the color
    /// </returns>
    public static string ColorToHexString(this Color color) => 
        color.ToArgb().ToString("X6");

    /// <summary>
    /// Converts an hex string to its equivalent Color
    /// </summary>
    /// <param name="colorstring"></param>
    /// <returns>
    /// <see cref="ValueTuple{T1, T2}"/> where the bool indicates whether the conversion was successful and the Color is the resulting color
    /// </returns>
    public static (bool, Color) HexStringToColor(this string colorstring)
    {
        // HexNumber accepts up to eight hex digits with no "#" or "0x" prefix. Eight digits with a
        // high top bit, such as "FF112233", parse to a negative int that keeps the ARGB bits.
        // Null, empty or malformed text takes the failure branch.
        if (Int32.TryParse(colorstring,
            NumberStyles.HexNumber,
            provider,
            out Int32 color))
        {
            // The top byte becomes alpha. Six-digit text such as "112233" therefore gives alpha 0,
            // a fully transparent colour.
            return (true, Color.FromArgb(color));
        }
        else
        {
            // Color.Empty marks failure alongside the false flag.
            return (false, Color.Empty);
        }
    }

    /// <summary>
    /// Picks a dark teal or white text colour that stays readable on the given background.
    /// </summary>
    public static Color ContrastColor(this Color color)
    {
        // These weights follow green, red and blue sensitivity, giving a value from 0 to 255.
        // Alpha is ignored.
        double perceivedLuminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
        // Normalised brightness above 0.6 gets the dark colour. White gives 1.0 and gets teal,
        // while mid grey 128 gives about 0.50 and gets white. Both results are opaque.
        return (perceivedLuminance / 255) > 0.6 ? Color.FromArgb(17, 98, 130) : Color.FromArgb(255, 255, 255);
    }
}
