/*
 * Selects a clinic's reminders within a reminder-number range, with an optional partly-payment
 * filter.
 */
namespace PelleZo.ApiRequest
{
	public class ReminderRequest
	{

		public string IdClinic { get; set; }

		public int FromReminderNo { get; set; }

		public int ToReminderNo { get; set; }

		public bool? HasPartlyPayment { get; set; }
	}
}
