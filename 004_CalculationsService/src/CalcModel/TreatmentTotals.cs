/*
 * Holds computed totals for a treatment: services, other items, points, discount amount, total,
 * difference and the total before discount, plus the covered date range.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class TreatmentTotals
    {
        public decimal TotalServices { get; set; }
        public decimal TotalOther { get; set; }
        public decimal TotalPoints { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal Total { get; set; }
        public decimal Difference { get; set; }
        public decimal TotalNoDiscount { get; set; }

        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}
