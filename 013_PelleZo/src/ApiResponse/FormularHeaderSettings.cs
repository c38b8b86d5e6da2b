namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Letter header settings of a clinic: the logo document id and its alignment ("left",
    /// "right", ...), the logo's offsets and width, the sender line and the header lines.
    /// </summary>
    public class FormularHeaderSettings
    {
        public string IdClinic { get; set; }
        public string Logo { get; set; }
        public string LogoAlignment { get; set; }
        public string LogoVerticalOffsetTop { get; set; }
        public string MaxImageWidth { get; set; }
        public string LogoHorisontalOffsetLeft { get; set; }
        public string LogoHorisontalOffsetRight { get; set; }
        public string Sender { get; set; }
        public string LineH1 { get; set; }
        public string LineH2 { get; set; }
        public string LineH3 { get; set; }
        public string LineH4 { get; set; }
        public string LineH5 { get; set; }
        public string LineH6 { get; set; }
        public string LineH7 { get; set; }
        public string LineH8 { get; set; }
    }
}
