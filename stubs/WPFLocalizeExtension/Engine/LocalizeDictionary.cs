// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary: holds the program's language; setting it switches the UI culture the resources are read in.
namespace WPFLocalizeExtension.Engine;

using System.Globalization;
using System.Threading;

/// <summary>
/// The one place that holds the language the program's texts are shown in.
/// </summary>
public class LocalizeDictionary
{
    private static readonly LocalizeDictionary instance = new LocalizeDictionary();

    private LocalizeDictionary()
    {
    }

    public static LocalizeDictionary Instance => instance;

    /// <summary>
    /// The language texts are looked up in. Setting it makes it the UI culture of this thread and
    /// of threads started later, so resource lookups from then on use it.
    /// </summary>
    public CultureInfo Culture
    {
        get => CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture;
        set
        {
            CultureInfo.DefaultThreadCurrentUICulture = value;
            Thread.CurrentThread.CurrentUICulture = value;
        }
    }
}
