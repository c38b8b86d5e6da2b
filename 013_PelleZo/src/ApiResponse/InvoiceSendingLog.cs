using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Record of an invoice sent from a clinic.
    /// </summary>
    public class InvoiceSendingLog
    {
        public string IdClinic { get; set; }
        public string IdInvoice { get; set; }
    }
}
