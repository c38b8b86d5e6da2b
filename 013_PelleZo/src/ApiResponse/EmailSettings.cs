/*
 * Holds one clinic's mail account settings: server, port, account name and password, sender, an
 * SSL flag and an integer security setting.
 */
namespace PelleZo.ApiResponse
{
    public class EmailSettings
    {
        public string IdClinic { get; set; }
        public string ServerUrl { get; set; }
        public int Port { get; set; }
        public string AccountPassword { get; set; }
        public bool UseSSL { get; set; }
        public string AccountName { get; set; }
        public string From { get; set; }
        public int Security { get; set; }
    }
}
