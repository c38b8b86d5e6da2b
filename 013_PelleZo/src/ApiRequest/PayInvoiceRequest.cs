/*
 * Payment against one invoice with account code, amount, difference limit and a remark that
 * defaults to empty.
 */
namespace PelleZo.ApiRequest
{
	public class PayInvoiceRequest
	{
		public string IdInvoice { get; set; }
		public int IdAccountCode { get; set; }
		public decimal PaymentAmount { get; set; }
		public string Remark { get; set; } = string.Empty;
		public decimal DifferenceLimit { get; set; }
	}
}
