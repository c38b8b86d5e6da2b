/*
 * Holds one clinic's settings for the reminder given by No: a days limit, a price, and the title,
 * body, final and after-table texts.
 */
namespace PelleZo.ApiResponse
{
    public class ReminderSettings
    {        
        public string IdClinic { get; set; }
        public int No { get; set; }
        public int DaysLimit { get; set; }
        public decimal Price { get; set; }
        public string TitleText { get; set; }
        public string Text { get; set; }
        public string FinalText { get; set; }
        public string TextAfterTable { get; set; }
    }
}
