// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: takes the key it is given; it checks and unlocks nothing.
namespace Syncfusion.Licensing;

/// <summary>
/// Where the program hands over its component licence key at start-up.
/// </summary>
public static class SyncfusionLicenseProvider
{
    /// <summary>
    /// Takes the licence key; the stand-in components need none, so nothing is checked.
    /// </summary>
    public static void RegisterLicense(string licenseKey)
    {
    }
}
