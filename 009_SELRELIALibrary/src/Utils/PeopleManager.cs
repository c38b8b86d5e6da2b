/*
 * Keeps a static bindable list, PersonCash, of the first page of people for the selected clinic's
 * company, sorted by first and then last name. Patient searches are served either from that list
 * or from a fresh server query.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System.Linq;
using System.Threading.Tasks;

namespace SELRELIA.Library.Utils
{
    public static class PeopleManager
    {
        public static BindableCollection<Person> PersonCash = new BindableCollection<Person>();

        public static async Task FillCash(EndpointFactory EP, int pageSize)
        {
            // A new collection replaces PersonCash rather than refilling the old one, so a
            // reference taken earlier keeps the old items.
            PersonCash = new BindableCollection<Person>((await EP.PersonEndpoint.GetPagedPeople(SharedData.SelectedClinic.IdCompany, pageSize, string.Empty, 1)).Items.OrderBy(p => p.FirstName).ThenBy(p => p.LastName));
        }

        public static async Task<BindableCollection<Person>> ResetPatientSearch(string word, EndpointFactory EP, int pageSize)
        {
            if (string.IsNullOrEmpty(word) && PersonCash.Any())
            {
                FillCash(EP, pageSize);
                return PersonCash;
            }
            else
            {
                // A non-empty word, or an empty word with an empty cache, queries page 1 from the
                // server with that word and sorts the result the same way.
                return new BindableCollection<Person>((await EP.PersonEndpoint.GetPagedPeople(SharedData.SelectedClinic.IdCompany, pageSize, word, 1)).Items.OrderBy(p => p.FirstName).ThenBy(p => p.LastName));
            }
        }
    }
}
