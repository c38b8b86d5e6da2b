namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Settings of one form for a clinic; Logo is the id of the logo document, settings1 and
    /// settings3 to settings5 the clinic window's settings tab.
    /// </summary>
    public class FormularSettings
    {
        public int IdFormular { get; set; }
        public string IdClinic { get; set; }
        public string Logo { get; set; }
        public string settings1 { get; set; }
        public string settings3 { get; set; }
        public string settings4 { get; set; }
        public string settings5 { get; set; }
    }
}
