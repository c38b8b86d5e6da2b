/*
 * Filter set for invoice queries by clinic, treatment, employee, person, optional date bounds,
 * invoice and cost-estimate status ids, and optional HasPP and IsCostEstimate flags.
 */
using System;

namespace PelleZo.ApiRequest
{
	public class InvoicesRequest
	{
		public string IdClinic {  get; set; } 
		public string IdTreatment {  get; set; }
		public string IdEmployee {  get; set; }
		public DateTime? DateFrom { get; set; }
		public DateTime? DateTo { get; set; }
		public int IdInvoiceStatus { get; set; }
		public string IdPerson {  get; set; }
		public bool? HasPP {  get; set; }
		public bool IsCostEstimate { get; set; }
		public int IdCostEstimateStatus { get; set; }

	}
}
