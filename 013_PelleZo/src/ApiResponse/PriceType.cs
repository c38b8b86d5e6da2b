/*
 * Carries a price type as an integer id and a display name.
 */
namespace PelleZo.ApiResponse
{
    public class PriceType
    {
        public int IdPriceType { get; set; }
        public string Name { get; set; }//ext Tabelle
    }
}
