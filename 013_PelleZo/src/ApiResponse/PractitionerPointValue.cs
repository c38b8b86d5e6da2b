/*
 * Holds the point value an employee uses in one clinic for one article catalog, along with that
 * catalog's name.
 */
namespace PelleZo.ApiResponse
{
    public class PractitionerPointValue
    {
        public string IdEmployee { get; set; }
        public string IdClinic { get; set; }
        public int IdArticleCatalog { get; set; }
        public decimal PointValue { get; set; }
        public string CatalogName { get; set; }
    }
}
