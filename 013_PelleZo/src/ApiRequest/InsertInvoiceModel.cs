/*
 * Gathers what an invoice insert needs: a treatment, invoice texts, a referenced invoice, two line
 * lists and an IsAll flag.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace PelleZo.ApiRequest
{
	public class InsertInvoiceModel
	{
		public Treatment Treatment { get; set; }
		public InvoiceTexts InvoiceTexts { get; set; }
		public Invoice InvoiceRef { get; set; }
		public List<TreatmentLine> Lines { get; set; }
		public List<TreatmentLine> SelectedLines { get; set; }
		public bool IsAll { get; set; }
	}
}
