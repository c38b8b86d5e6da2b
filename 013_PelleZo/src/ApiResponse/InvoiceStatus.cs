namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Invoice status given by a numeric id, with its (translated) name.
    /// </summary>
    public class InvoiceStatus
    {
        public int IdInvoiceStatus { get; set; }
        public string Name { get; set; }
    }
}
