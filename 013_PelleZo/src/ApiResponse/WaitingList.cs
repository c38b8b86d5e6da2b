/*
 * A waiting-list entry for a person at a clinic and company, with request text, the request entry
 * date and the related Person record.
 */
using System;

namespace PelleZo.ApiResponse
{
	public class WaitingList
	{
		public string IdWaitingList { get; set; }
		public string IdPerson { get; set; }
		public string IdClinic { get; set; }
		public string IdCompany { get; set; }
		public string Text { get; set; }
		public DateTime EntryDateRequest { get; set; }

		public Person Person { get; set; }
	}
}
