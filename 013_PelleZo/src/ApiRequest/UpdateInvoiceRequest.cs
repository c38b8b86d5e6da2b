/*
 * Invoice update payload: the invoice, its texts, treatment lines to save and treatment lines to
 * delete.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace PelleZo.ApiRequest
{
	public class UpdateInvoiceRequest
	{
		public Invoice invoice { get; set; }
		public InvoiceTexts invText { get; set; }
		public List<TreatmentLine> treatmentLines { get; set; }

		public List<TreatmentLine> treatmentLinesToDelete { get; set; }
	}
}
