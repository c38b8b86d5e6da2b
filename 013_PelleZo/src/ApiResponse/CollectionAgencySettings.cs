/*
 * Holds per-clinic, per-employee login and export settings for one collection agency. These
 * include credentials, a member number, an invoice amount with a flag for using it as a limit,
 * EAN, an account code, a web shop id and three spare fields.
 */
namespace PelleZo.ApiResponse
{
    public class CollectionAgencySettings
    {
        public string IdCollectionAgency { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployee { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string MemberNo { get; set; }
        public bool? ExportAll { get; set; }
        public decimal? TotalInvoiceAmountFrom { get; set; }
        public bool? UseInvoiceAmountLimit { get; set; }
        public string EAN { get; set; }
        public int? IdAccountCode { get; set; }
        public string WebShopId { get; set; }
        public string SpareField1 { get; set; }
        public string SpareField2 { get; set; }
        public string SpareField3 { get; set; }
    }
}
