/*
 * Holds a clinic's SMS originator together with the username and password of the SMS account.
 */
namespace PelleZo.ApiResponse
{
    public class SMSSettings
    {
        public string IdClinic { get; set; }
        public string Originator { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
