using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// One date on which a holiday falls.
    /// </summary>
    public class HolidayDate
    {
        public int IdHoliday { get; set; }
        public DateTime Date { get; set; }
    }
}
