/*
 * Holds one treatment's header data: clinic, person, employee, point value, discount, title,
 * remarks, tariff type and a cost-estimate flag; unlike the other models, every int id here, its
 * own included, is nullable.
 */
namespace CalculationsService.CalcModel
{
    public class Treatment
    {
        public string IdTreatment { get; set; }
        public string IdClinic { get; set; }
        public string IdPerson { get; set; }
        public string IdEmployee { get; set; }
        public decimal PointValue { get; set; }
        public decimal Discount { get; set; }
        public string Remarks { get; set; }
        public string TreatmentTitle { get; set; }
        public int? IdTariffType { get; set; }

        public int? IdTreatmentInt { get; set; }
        public int? IdClinicInt { get; set; }
        public int? IdEmployeeInt { get; set; }
        public int? IdPersonInt { get; set; }
        public bool IsCostEstimate { get; set; }
    }
}
