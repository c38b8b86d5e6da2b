namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Record of an invoice sent from a clinic.
    /// </summary>
    public class InvoiceSendingLog
    {
    }
}
