namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Appointment card settings of a clinic: the logo document id and its alignment.
    /// </summary>
    public class FormularAppCardSettings
    {
        public string IdClinic { get; set; }
        public string Logo { get; set; }
        public string LogoAlignment { get; set; }
    }
}
