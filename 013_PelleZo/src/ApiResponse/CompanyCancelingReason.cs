/*
 * Describes a canceling reason defined per company, with its name and an active flag.
 */
namespace PelleZo.ApiResponse
{
    public class CompanyCancelingReason
    {
        public string IdCompany { get; set; }

        public string IdCompanyCancelingReason { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; }
    }
}
