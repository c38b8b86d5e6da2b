/*
 * Holds one treatment line: quantity, points, price type, price, total and point value, with the
 * treatment, clinic and optional invoice it belongs to, in string and int id form.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class Line
    {
        public string IdTreatmentLine { get; set; }
        public string IdTreatment { get; set; }

        public int Quantity { get; set; }
        public decimal Points { get; set; }

        public int? CatalogCode { get; set; }
        public string IdClinic { get; set; }

        public int IdPriceType { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal PointValue { get; set; }

        public string IdInvoice { get; set; }

        public int IdTreatmentInt { get; set; }
        public int IdTreatmentLineInt { get; set; }
        public int IdClinicInt { get; set; }
        public int? IdInvoiceInt { get; set; }

        /// <summary>
        /// Nullable, so a line may carry no date.
        /// </summary>
        public DateTime? Date { get; set; }
    }
}
