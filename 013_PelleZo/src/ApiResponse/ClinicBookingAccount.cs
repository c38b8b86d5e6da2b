/*
 * Links a clinic to one account code, carrying the account text, description, button name, active
 * flag and the full AccountCode object.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicBookingAccount
    {
        public string IdClinic { get; set; }
        public int IdAccountCode { get; set; }
        public string Account { get; set; }
        public bool IsActive { get; set; }
        public string Description { get; set; }
        public string ButtonName { get; set; }
        public AccountCode AccountCode { get; set; }
    }
}
