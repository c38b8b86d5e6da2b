/*
 * Bundles a treatment and an invoice into one request body.
 */
using PelleZo.ApiResponse;

namespace PelleZo.ApiRequest
{
	public class DeleteInvoiceModel
	{
		public Treatment Treatment { get; set; }
		public Invoice Invoice { get; set; }
	}
}
