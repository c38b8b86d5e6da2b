/*
 * Carries one line of a treatment. It holds the article, quantity, points, price, point value and
 * total, the tooth number and order number, and the employee, clinic, laboratory and invoice
 * links. It also holds a lock flag and a cost-estimate flag. Clone returns a shallow copy.
 */
using PelleZo.ApiResponse;
using System;

namespace PelleZo.ApiResponse
{
    public class TreatmentLine
    {
        public string IdTreatmentLine { get; set; }
        public string IdTreatment { get; set; }
        public string IdArticle { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public decimal Points { get; set; }
        public string IdEmployee { get; set; }
        public DateTime? Date { get; set; }
        public string ToothNo { get; set; }
        public int? OrderNo { get; set; }
        public int? CatalogCode { get; set; }
        public string IdClinic { get; set; }
        public string No { get; set; }
        public int IdPriceType { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public string InvoiceNumber { get; set; }
        public string IdLaboratory { get; set; }
        public decimal PointValue { get; set; }
        public string IdInvoice { get; set; }
        public bool IsLocked { get; set; }
        public bool IsCostEstimate { get; set; }//jede neue TL ist eine normale, welche unter Kostenvoranschlag unter widget Behandlung gelistet ist
        public int IdTariffMode { get; set; }
        public byte[] RowVersion { get; set; }


        //store Employee Initials for History Entrys
        public string Initials { get; set; }

        //Only for Documets -> no safe to DB
        public string Notes { get; set; }
        /// <summary>
        /// MemberwiseClone shares the RowVersion array with the original. All other members are
        /// strings or value types, so changing the copy's properties leaves the original unchanged.
        /// </summary>
        public TreatmentLine Clone()
        {
            return (TreatmentLine)this.MemberwiseClone();
        }
    }
}
