/*
 * Carries a recipient type as an integer id and a display name.
 */
namespace PelleZo.ApiResponse
{
    public class RecipientType
    {
        public int IdRecipientType { get; set; }
        public string Name { get; set; }
    }
}
