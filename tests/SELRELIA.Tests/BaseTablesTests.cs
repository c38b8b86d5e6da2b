/*
 * Exercises the save, update and delete calls of the base-table and catalogue endpoints against
 * the in-process ApiServer that ApiServerFixture starts once for this class. Each test takes one
 * endpoint from the shared EndpointFactory, inserts a record, reads or lists it back, then deletes
 * it and checks the listing again. All tests in the class talk to the same running server, so
 * records inserted by one test stay visible to the others, and each test looks only for its own
 * record by the id the insert returned.
 */
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.Library.Utils;

namespace SELRELIA.Tests
{
    /// <summary>
    /// The base-table and catalogue dialogs' save, edit and delete, through the Library's endpoints
    /// they call, against the backend stand-in.
    /// </summary>
    public class BaseTablesTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Taken from the fixture, so every test here shares one factory, one token and one server.
        /// </summary>
        private readonly EndpointFactory _factory;

        public BaseTablesTests(ApiServerFixture server)
        {
            _factory = server.Factory;
        }

        [Fact]
        public async Task NoteTypeIsSavedEditedAndDeleted()
        {
            var endpoint = _factory.ClinicNoteTypeEndpoint;
            // The record returned by the insert, not the one sent, carries the id that the later
            // update, read and delete use.
            var saved = await endpoint.InsertClinicNoteType(new ClinicNoteType { IdClinic = "clinic-1", Name = "Recall", Colour = 0x00FF00, Priority = 2 });
            saved.Name = "Recall by phone";
            await endpoint.UpdateClinicNoteType(saved);

            var read = await endpoint.GetClinicNoteTypeById(saved.IdClinicNoteType);
            // The tuple checks in one assertion both the edited name and the colour that the
            // update left untouched.
            Assert.Equal(("Recall by phone", 0x00FF00), (read.Name, read.Colour));
            await endpoint.DeleteClinicNoteType(saved);
            // Other tests may leave note types under clinic-1, so only the absence of this id is
            // checked, not an empty list.
            Assert.DoesNotContain(await endpoint.GetAllByIdClinic("clinic-1"), type => type.IdClinicNoteType == saved.IdClinicNoteType);
        }

        [Fact]
        public async Task LaboratoryKeepsItsPostalCodeAndCityAndIsDeleted()
        {
            var endpoint = _factory.LaboratoryEndpoint;
            // The update replaces both postal code and city, and reading them back shows that both
            // fields were sent.
            var saved = await endpoint.InsertLaboratory(new Laboratory { IdLaboratory = "", IdCompany = "company-1", PLC = "8001", City = "Zürich" });
            saved.PLC = "3011";
            saved.City = "Bern";
            await endpoint.UpdateLaboratory(saved);

            var read = await endpoint.GetLaboratoryById(saved.IdLaboratory);
            Assert.Equal(("3011", "Bern"), (read.PLC, read.City));
            // Deletes using the copy read back from the server rather than the inserted one.
            await endpoint.DeleteLaboratory(read);
            Assert.DoesNotContain(await endpoint.GetByIdCompany("company-1"), lab => lab.IdLaboratory == saved.IdLaboratory);
        }

        [Fact]
        public async Task TreatmentSetOfASubgroupIsSavedAndDeleted()
        {
            var endpoint = _factory.TreatmentSetEndpoint;
            var saved = await endpoint.InsertTreatmentSet(new TreatmentSet { IdArticle = "article-1", Quantity = 2, OrderNo = 1, IdTreatmentSetSubgroup = "subgroup-1" });

            // The subgroup listing must hold the new set with the quantity it was saved with.
            Assert.Contains(await endpoint.GetAllSetByIdTreatmentSetSubgroup("subgroup-1"), set => set.IdTreatmentSet == saved.IdTreatmentSet && set.Quantity == 2);
            await endpoint.DeleteTreatmentSet(saved);
            Assert.DoesNotContain(await endpoint.GetAllSetByIdTreatmentSetSubgroup("subgroup-1"), set => set.IdTreatmentSet == saved.IdTreatmentSet);
        }

        [Fact]
        public async Task CatalogueArticleIsDeletedAsTheCustomArticleItMapsTo()
        {
            var endpoint = _factory.ArticleEndPoint;
            var saved = await endpoint.InsertCustomArticle(new CustomArticle { IdClinic = "clinic-1", No = "A-9001", ShortDescription = "Bleaching", IdArticleCatalog = 6, IdArticleSource = 2 });
            // Single fails if the listing holds the new article no times or more than once.
            var listed = (await endpoint.GetArticles(2, "clinic-1")).Single(article => article.IdArticle == saved.IdArticle);

            // The delete takes a CustomArticle, so the listed article is turned back with
            // MapToCustomArticle; the test relies on that mapping keeping the article's id.
            await endpoint.DeleteCustomArticle(listed.MapToCustomArticle());
            Assert.DoesNotContain(await endpoint.GetArticles(2, "clinic-1"), article => article.IdArticle == saved.IdArticle);
        }
        [Fact]
        public async Task BankAccountIsDeletedAndTheClinicsBookingAccountStays()
        {
            var endpoint = _factory.ClinicBookingAccountEndpoint;
            // A clinic id no other test uses lets the bank-account list be checked as empty after
            // the delete.
            var booking = await endpoint.InsertClinicBookingAccount(new ClinicBookingAccount { IdClinic = "clinic-bank", IdAccountCode = 10, Description = "Bank" });
            var bank = await endpoint.InsertBankAccount(new BankAccount { IdClinic = "clinic-bank", IdAccountCode = 10, Name = "PostFinance", IdCountry = "CH" });

            await endpoint.DeleteBankAccount(bank);
            Assert.Empty(await endpoint.GetBankAccountsByIdClinic("clinic-bank"));
            // The booking account with the same account code must still be there after its bank
            // account is deleted.
            Assert.NotNull(await endpoint.GetClinicBookingAccountById("clinic-bank", booking.IdAccountCode));
        }

        [Fact]
        public async Task ClinicArticleCatalogIsDeleted()
        {
            var endpoint = _factory.ClinicEndpoint;
            // Its own clinic id again, so the whole catalogue list for that clinic must be empty
            // after the delete.
            var saved = await endpoint.InsertClinicArticleCatalog(new Clinic_ArticleCatalog { IdClinic = "clinic-catalog", IdArticleCatalog = 7, PointValue = 1, Active = true });

            await endpoint.DeleteClinicArticleCatalog(saved);
            Assert.Empty(await endpoint.GetClinicArticleCatalogByClinicId("clinic-catalog"));
        }
    }
}
