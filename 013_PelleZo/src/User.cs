namespace PelleZo
{
    /// <summary>
    /// The signed-in user: id, name, company and clinic from the token's claims, and the access
    /// token itself.
    /// </summary>
    public class User
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string IdCompany { get; set; }
        public string IdClinic { get; set; }
        /// <summary>
        /// Sensitive value; keep it out of logs.
        /// </summary>
        public string Token { get; set; }
    }
}
