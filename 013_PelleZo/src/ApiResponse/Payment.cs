using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// A payment booked against an invoice for a person and clinic.
    /// </summary>
    public class Payment
    {
        public string IdPayment { get; set; }
        public string IdInvoice { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime PaymentDate { get; set; }
        public DateTime EntryDate { get; set; }
        public string Text { get; set; }
        public int IdAccountCode { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public bool IsPaymentInAdvance { get; set; }
        /// <summary>
        /// Concurrency token; send it back unchanged on update.
        /// </summary>
        public byte[] RowVersion { get; set; }

        //Für einen Datagrid von Invoice.Payments
        public int InvoiceNumber { get; set; }//nur in Verwendung mit InvoiceWithPaymentEntity.cs
        public string PaymentMethod { get; set; }//wird nicht in der DB gespeichert => nicht verwenden
        /// <summary>
        /// The employee user who recorded the payment.
        /// </summary>
        public string IdEmployeeUser { get; set; }
    }

}
