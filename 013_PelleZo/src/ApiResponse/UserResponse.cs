namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Identity of the signed-in user as the clinics API reports it.
    /// </summary>
    public class UserResponse
    {
    }
}
