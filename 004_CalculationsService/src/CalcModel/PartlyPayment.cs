/*
 * Links an instalment plan to its clinic, person, invoice and employee user, with the Interes
 * value, each link in string and int form; the employee link is the only optional int id.
 */
namespace CalculationsService.CalcModel
{
    public class PartlyPayment
    {
        public string IdPartlyPayment { get; set; }
        public string IdClinic { get; set; }
        public string IdPerson { get; set; }
        public string IdInvoice { get; set; }
        public decimal Interes { get; set; }
        public string IdEmployeeUser { get; set; }

        public int IdClinicInt { get; set; }
        public int IdPersonInt { get; set; }
        public int IdInvoiceInt { get; set; }
        public int? IdEmployeeUserInt { get; set; }

        public int IdPartlyPaymentInt { get; set; }
    }
}
