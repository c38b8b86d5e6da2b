// Stand-in for AForge.Video.DirectShow.FilterInfo: a capture device found, by name and moniker.
namespace AForge.Video.DirectShow;

public class FilterInfo
{
    public FilterInfo(string name, string monikerString)
    {
        Name = name;
        MonikerString = monikerString;
    }

    /// <summary>
    /// The device's name as shown to the user.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The string that opens the device.
    /// </summary>
    public string MonikerString { get; }
}
