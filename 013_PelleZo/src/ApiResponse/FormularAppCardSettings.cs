namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Appointment card settings of a clinic: the logo document id and its alignment, the logo's
    /// offsets and width, and the card's lines.
    /// </summary>
    public class FormularAppCardSettings
    {
        public string IdClinic { get; set; }
        public string Logo { get; set; }
        public string LogoAlignment { get; set; }
        public string LogoVerticalOffsetTop { get; set; }
        public string LogoHorisontalOffsetLeft { get; set; }
        public string LogoHorisontalOffsetRight { get; set; }
        public string MaxImageWidth { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Line4 { get; set; }
        public string Line5 { get; set; }
        public string Line6 { get; set; }
    }
}
