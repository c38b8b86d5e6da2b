/*
 * Recall query for one clinic on a date, with a minimum resend value, a recall type id and flags
 * for including repeating and special recalls.
 */
using System;

namespace PelleZo.ApiRequest
{
	public class RecallRequest
	{
		public string IdClinic { get; set; } 
		public DateTime DateOn { get; set; }

		public int MinResendRecall { get; set; }

		public string IdClinicRecallType { get; set; }

		public bool IsIncludeRepeating { get; set; }

		public bool IsIncludeSpecial { get; set; }
	}
}
