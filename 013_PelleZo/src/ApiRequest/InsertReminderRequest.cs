/*
 * Wraps a reminder to insert, together with a nullable booking.
 */
using PelleZo.ApiResponse;

namespace PelleZo.ApiRequest
{
	public class InsertReminderRequest
	{
		public Booking? Booking { get; set; }
		public Reminder Reminder { get; set; }
	}
}
