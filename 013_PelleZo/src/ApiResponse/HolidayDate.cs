namespace PelleZo.ApiResponse
{
    /// <summary>
    /// One date on which a holiday falls.
    /// </summary>
    public class HolidayDate
    {
    }
}
