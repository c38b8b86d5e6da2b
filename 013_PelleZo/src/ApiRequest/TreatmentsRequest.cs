using System;

namespace PelleZo.ApiRequest
{
	/// <summary>
	/// Treatments of a clinic in a status between From and To.
	/// </summary>
	public class TreatmentsRequest
	{
		public string IdClinic { get; set; }
		public DateTime From { get; set; }
		public DateTime To { get; set; }
		public int? IdTreatmentStatus { get; set; }
		public decimal Number { get; set; }
	}
}
