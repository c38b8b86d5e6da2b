namespace PelleZo
{
    /// <summary>
    /// User name and password sent to get a token.
    /// </summary>
    public class AuthenticateModel
    {
    }
}
