/*
 * Links a clinic to one article catalog, with its decimal point value, its name, and active,
 * custom and main flags.
 */
namespace PelleZo.ApiResponse
{
    public class Clinic_ArticleCatalog
    {
        public string IdClinic { get; set; }
        public int IdArticleCatalog { get; set; }
        public decimal PointValue { get; set; }
        public bool Active { get; set; }
        public string Name { get; set; }
        public bool IsCustom { get; set; }
        public bool IsMain { get; set; }
    }
}
