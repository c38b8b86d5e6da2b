/*
 * Carries a tariff mode with its name, an active flag and the integer id of its price type.
 */
namespace PelleZo.ApiResponse
{
    public class TariffMode
    {
        public int IdTariffMode { get; set; }
        public string Name { get; set; }
        public int IdPriceType { get; set; }
        public bool Active { get; set; }
    }
}
