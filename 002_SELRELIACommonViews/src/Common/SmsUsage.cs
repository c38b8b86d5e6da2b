
/*
 * Three flags named Appointment, Recall and Reminder, each starting as true.
 */
namespace SELRELIA.CommonViews.Common
{
    public class SmsUsage
    {
        public bool Appointment { get; set; } = true;
        public bool Recall { get; set; } = true;
        public bool Reminder { get; set; } = true;
    }
}
