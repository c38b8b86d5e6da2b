namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Invoice form settings of a clinic.
    /// </summary>
    public class FormularInvoiceSettings
    {
        public string IdClinic { get; set; }
        public string LineST { get; set; }
    }
}
