using PelleZo.ApiResponse;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Business Logic für Titel von Personen
    /// </summary>
    public class Title
    {
        public string IdTitle { get; set; }
        public string Name { get; set; }
        public bool IsCustom { get; set; }
    }

    /// <summary>
    /// Top Business Logic für Titel von Personen
    /// </summary>
    public class TitleTranslation
    {
        public string IdTitle { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }

}
