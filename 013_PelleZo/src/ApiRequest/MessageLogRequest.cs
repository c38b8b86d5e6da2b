/*
 * Filters the message log by an optional category, clinic, practitioner, person, message type and
 * date range; the string ids default to empty rather than null.
 */
using System;

namespace PelleZo.ApiRequest
{
	public class MessageLogRequest
	{
		public int? idMessageCategory { get; set; }
		public string idClinic { get; set; } = string.Empty;

		public string idPractitoner { get; set; } = string.Empty;

		public string idPerson { get; set; } = string.Empty;

		public string idMessageType { get; set; } = string.Empty;

		public DateTime dateFrom { get; set; }
														 
		public DateTime dateTo { get; set; }
	}
}
