/*
 * Links an ASP.NET user id to a clinic, with entry date, default and active flags and the clinic
 * name.
 */
using System;

namespace PelleZo.ApiResponse
{
	public class User_Clinic
	{
		public string IdAspNetUser { get; set; }
		public string IdClinic { get; set; }
		public DateTime? EntryDate { get; set; }
		public bool IsDefault { get; set; }
		public string ClinicName { get; set; }
		public bool Active { get; set; }

	}
}
