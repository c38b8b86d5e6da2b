/*
 * Pairs a numeric contact type id with its name.
 */
namespace PelleZo.ApiResponse
{
    public class ContactType
    {
        public int IdContactType { get; set; }
        public string Name { get; set; }
    }
}
