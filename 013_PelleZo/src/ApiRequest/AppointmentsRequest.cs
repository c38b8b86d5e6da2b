/*
 * Carries a clinic id, an optional employee id and a From–To range to select appointments; the
 * Required attributes supply the messages used by model validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiRequest
{
	public class AppointmentsRequest
	{
		[Required(ErrorMessage = "IdClinic is required")]
		public string IdClinic { get; set; }
		public string? IdEmployee { get; set; }
		[Required(ErrorMessage = "From is required")]
		public DateTime From { get; set; }
		[Required(ErrorMessage = "To is required")]
		public DateTime To { get; set; }
	}
}
