namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Public holiday given by a numeric id, named in the language asked for.
    /// </summary>
    public class Holiday
    {
    }
}
