/*
 * One SMS message: a clinic id, the message text and the recipient.
 */
namespace PelleZo.ApiRequest
{
	public class SmsMessage
	{
		public string IdClinic { get; set; }
		public string Text { get; set; }
		public string To { get; set; }
	}
}
