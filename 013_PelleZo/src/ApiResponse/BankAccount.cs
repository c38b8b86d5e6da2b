namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Bank account of a clinic booking account (IdAccountCode), with its address, IBAN, QR-IBAN
    /// and reference number.
    /// </summary>
    public class BankAccount
    {
        public string IdClinic { get; set; }
        public int IdAccountCode { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string IdCountry { get; set; }
        public int? IdRegion { get; set; }
        public string Iban { get; set; }
        public string QRIban { get; set; }
        public string ReferenceNo { get; set; }
    }
}
