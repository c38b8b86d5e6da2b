namespace PelleZo
{
    /// <summary>
    /// User name and password sent to get a token.
    /// </summary>
    public class AuthenticateModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
