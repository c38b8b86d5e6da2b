/*
 * An invoice to print, together with an optional, nullable account code.
 */
using PelleZo.ApiResponse;

namespace PelleZo.ApiRequest
{
	public class PrintInvoiceRequest
	{
		public Invoice Invoice { get; set; }

		public int? IdAccountCode { get; set; }
	}
}
