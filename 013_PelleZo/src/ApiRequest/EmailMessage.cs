using System.Collections.Generic;

namespace PelleZo.ApiRequest
{
	/// <summary>
	/// E-mail sent from a clinic to one recipient, as plain or HTML body, with attachments.
	/// </summary>
	public class EmailMessage
	{
		public string IdClinic { get; set; }
		public string To { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public string HTMLBody { get; set; }
		public List<EmailAttachment> Attachments { get; set; }
	}
}
