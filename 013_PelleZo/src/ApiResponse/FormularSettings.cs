namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Settings of one form for a clinic; Logo is the id of the logo document.
    /// </summary>
    public class FormularSettings
    {
        public int IdFormular { get; set; }
        public string IdClinic { get; set; }
        public string Logo { get; set; }
    }
}
