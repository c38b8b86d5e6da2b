/*
 * Wraps the note routes of the web API. Each method builds a route, in two cases from a clinic id,
 * and passes it, with the note where one is given, to the shared IApiCallManager. It returns
 * whatever that call yields.
 */
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Api
{
    public class NoteEndpoint
    {
        private IApiCallManager _apiCallManager;
        public NoteEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }
        public async Task<List<Note>> GetAll(string idClinic)
        {
            return await _apiCallManager.GetItemAsync<List<Note>>("/api/notes/" + idClinic);
        }
        public async Task<List<Note>> GetNew(string idClinic)
        {
            // Uses the same clinic route as GetAll with /new appended. For example, clinic id c7
            // requests /api/notes/c7/new.
            return await _apiCallManager.GetItemAsync<List<Note>>("/api/notes/" + idClinic + "/new");
        }
        public async Task<Note> Insert(Note note)
        {
            return await _apiCallManager.PostItemAsync("/api/notes", note);
        }
        public async Task<Note> Update(Note note)
        {
            return await _apiCallManager.PutItemAsync("/api/notes", note);
        }
        public async Task Delete(Note note)
        {
            await _apiCallManager.DeleteAsync("api/notes", note);

        }
    }
}
