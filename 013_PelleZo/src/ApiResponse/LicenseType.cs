namespace PelleZo.ApiResponse
{
    /// <summary>
    /// The two tariff options an invoice or treatment is billed under, stored as IdTariffType.
    /// </summary>
    public enum LicenseType
    {
        VT = 1,
        HT = 2
    }
}
