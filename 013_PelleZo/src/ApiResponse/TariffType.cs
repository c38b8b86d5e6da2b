/*
 * Carries a tariff type as an integer id and a display name.
 */
using PelleZo.ApiResponse;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiResponse
{
    public class TariffType
    {
        public int IdTariffType { get; set; }
        public string Name { get; set; }
    }
}
