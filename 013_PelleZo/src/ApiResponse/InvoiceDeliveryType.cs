namespace PelleZo.ApiResponse
{
    /// <summary>
    /// How an invoice is delivered (printed, e-mail, agency export, Medidata), given by a numeric id.
    /// </summary>
    public class InvoiceDeliveryType
    {
    }
}
