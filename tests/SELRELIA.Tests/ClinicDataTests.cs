/*
 * Replays the data load after sign-in against the in-process ApiServer: the first user of the
 * StartData.json beside the test assembly becomes the current user, its clinic is fetched by id
 * and selected, and the static SharedData lists are filled by loads running in parallel. The
 * assertions then check that the clinic, practitioners and the main lookup lists the rest of the
 * program reads are in place. As SharedData is static, the test sits in a collection with
 * parallelization turned off.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;

namespace SELRELIA.Tests
{
    // SharedData is static, and other tests set some of its lists: this job runs alone.
    [CollectionDefinition(nameof(ClinicDataTests), DisableParallelization = true)]
    public class ClinicDataCollection
    {
    }

    /// <summary>
    /// Loading the clinic's data after sign-in, as LoginViewModel.LoginUser and LoadStaticData do
    /// it, for the login user of the backend stand-in's start data.
    /// </summary>
    [Collection(nameof(ClinicDataTests))]
    public class ClinicDataTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Taken from the fixture, which built it with a token valid for an hour.
        /// </summary>
        private readonly EndpointFactory _ef;

        public ClinicDataTests(ApiServerFixture server)
        {
            _ef = server.Factory;
        }

        [Fact]
        public async Task SignedInUsersClinicIsFoundAndItsDataLoaded()
        {
            // Read from AppContext.BaseDirectory, so StartData.json must be copied to the test
            // output folder.
            var startData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StartData.json")));
            // The first user in the start data is the one signed in.
            var user = startData["User"][0].Deserialize<PelleZo.User>();

            // The current user and the selected clinic are set before any list is loaded, in the
            // order the sign-in flow uses.
            SharedData.CurrentUser = user;
            var clinic = await _ef.ClinicEndpoint.GetClinicById(user.IdClinic);
            SharedData.SetSelectedClinic(clinic);
            // A clinic without a language falls back to language 2.
            SharedData.SetLanguage(SharedData.SelectedClinic.IdLanugage ?? 2);
            SharedData.SetCompany(SharedData.CurrentUser.IdCompany);
            // Each call fills its own SharedData list; Task.WhenAll waits for all of them and the
            // await throws if any one failed.
            await Task.WhenAll(
                SharedData.LoadUserClinic(_ef, user.IdCompany), SharedData.LoadPeople(_ef), SharedData.LoadCountries(_ef),
                SharedData.LoadSalutations(_ef), SharedData.LoadLanguages(_ef), SharedData.LoadPractitioners(_ef, user.IdClinic),
                SharedData.LoadCompanyPractitioners(_ef), SharedData.LoadActivePractitioners(_ef, user.IdClinic), SharedData.LoadTextPlaceHolders(_ef),
                SharedData.LoadArtMainGroups(_ef), SharedData.LoadArtGroups(_ef), SharedData.LoadCustomArtMainGroups(_ef),
                SharedData.LoadCustomArtGroups(_ef), SharedData.LoadTreatmentSetGroups(_ef), SharedData.LoadTreatmentSetSubGroups(_ef),
                SharedData.LoadMessageCategories(_ef), SharedData.LoadArticles(_ef, (int)clinic.IdLanugage, user.IdClinic), SharedData.LoadPrices(_ef),
                SharedData.LoadArtCatalogs(_ef), SharedData.LoadDataOwnerCollection(_ef), SharedData.LoadTarifTypes(_ef),
                SharedData.LoadTarifModes(_ef), SharedData.LoadTreatmentTitles(_ef), SharedData.LoadTreatmentStatusList(_ef),
                SharedData.LoadInvoiceStatusList(_ef), SharedData.LoadPatientStatusList(_ef), SharedData.LoadCompanyTypes(_ef),
                SharedData.LoadMhGroups(_ef), SharedData.LoadMhSubgroups(_ef), SharedData.LoadClinicAcceptorCompanies(_ef),
                SharedData.LoadAcceptorCompanyTypes(_ef), SharedData.LoadRepeatingTimes(_ef), SharedData.LoadLaboratories(_ef),
                SharedData.LoadMhCategories(_ef), SharedData.LoadAgendaRemarkTypes(_ef), SharedData.LoadAccountCodes(_ef),
                SharedData.LoadBookingAccounts(_ef), SharedData.LoadMessageTypes(_ef), SharedData.LoadBookingAccountsAdditional(_ef),
                SharedData.LoadBookingCases(_ef));
            // Awaited on its own, only after every parallel load has finished.
            await SharedData.LoadStandardMessages(_ef);

            Assert.Equal(user.IdClinic, clinic.IdClinic);
            Assert.Contains(SharedData.UserClinics, userClinic => userClinic.IdClinic == clinic.IdClinic);
            // The start data must give exactly one active practitioner for the clinic, and that
            // practitioner must also be among all employees.
            var practitioner = Assert.Single(SharedData.ActivePractitioners);
            Assert.Contains(SharedData.AllEmployees, employee => employee.IdEmployee == practitioner.IdEmployee);
            // Using IList lets lists of different element types be checked in a single Assert.All.
            Assert.All(new System.Collections.IList[] { SharedData.Countries, SharedData.Languages, SharedData.TreatmentStatuses, SharedData.InvoiceStatuses, SharedData.AccountCodes }, list => Assert.NotEmpty(list));
        }
    }
}
