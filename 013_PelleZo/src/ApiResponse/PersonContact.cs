/*
 * Carries one contact entry for a person: an integer contact type, a country id and the contact
 * value as text.
 */
namespace PelleZo.ApiResponse
{
    public class PersonContact
    {
        public string IdPersonContact { get; set; }
        public string IdPerson { get; set; }
        public int IdContactType { get; set; }
        public string IdCountry { get; set; }
        public string Contact { get; set; }
    }
}
