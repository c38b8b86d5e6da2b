namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Letter header settings of a clinic: the logo document id and its alignment ("left",
    /// "right", ...).
    /// </summary>
    public class FormularHeaderSettings
    {
        public string IdClinic { get; set; }
        public string Logo { get; set; }
        public string LogoAlignment { get; set; }
    }
}
