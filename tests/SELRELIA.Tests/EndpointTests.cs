/*
 * Runs one round trip per data job through the endpoints of the EndpointFactory that
 * ApiServerFixture builds against the in-process ApiServer. Each test inserts a record, takes the
 * id from the server's answer, and reads it back by that id or finds it in a clinic list; the last
 * test checks the exception raised when the server can't answer a request. The class shares one
 * running server, so tests look only for their own ids and never expect a list to hold just their
 * records.
 */
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;

namespace SELRELIA.Tests
{
    /// <summary>
    /// One test per data job, through the Library's endpoints as the program builds them, against
    /// the backend stand-in.
    /// </summary>
    public class EndpointTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Taken from the fixture, so every test here shares one factory and server.
        /// </summary>
        private readonly EndpointFactory _factory;

        public EndpointTests(ApiServerFixture server)
        {
            _factory = server.Factory;
        }

        [Fact]
        public async Task RegisteredPatientIsInTheClinicsListAndFoundById()
        {
            // Sent without an id; the server's answer must carry a new one.
            var saved = await _factory.PersonEndpoint.InsertPerson(new Person { IdClinic = "clinic-1", IdCompany = "company-1", FirstName = "Anna", LastName = "Muster" });

            Assert.False(string.IsNullOrEmpty(saved.IdPerson));
            Assert.Contains(await _factory.PersonEndpoint.GetAll("clinic-1"), person => person.IdPerson == saved.IdPerson);
            Assert.Equal("Muster", (await _factory.PersonEndpoint.GetPersonById(saved.IdPerson)).LastName);
        }

        [Fact]
        public async Task PatientSearchSendsAnAmpersandAsTyped()
        {
            // This plain Gruber is there to be matched wrongly if the ampersand were lost.
            await _factory.PersonEndpoint.InsertPerson(new Person { IdClinic = "clinic-1", IdCompany = "company-1", LastName = "Gruber" });
            var saved = await _factory.PersonEndpoint.InsertPerson(new Person { IdClinic = "clinic-1", IdCompany = "company-1", LastName = "Gruber&Sohn" });

            // An unescaped & would split the query string after Gruber, and the search would then
            // match both people; only the exact name may come back.
            var page = await _factory.PersonEndpoint.GetPagedPeople("company-1", 10, "Gruber&Sohn");
            // Comparing the whole id list fails on any extra hit as well as on a missing one.
            Assert.Equal(new[] { saved.IdPerson }, page.Items.Select(person => person.IdPerson));
        }

        [Fact]
        public async Task BookedAppointmentReadsBack()
        {
            var from = new DateTime(2025, 3, 4, 9, 30, 0);
            var saved = await _factory.AppointmentEndpoint.Insert(new Appointment { IdPerson = "person-1", IdClinic = "clinic-1", TimeFrom = from, TimeTo = from.AddMinutes(45), Remark = "Kontrolle" });

            var read = await _factory.AppointmentEndpoint.GetAppointmentById(saved.IdAppointment);
            // Times are compared exactly, so the round trip must keep both DateTime values and the
            // remark unchanged.
            Assert.Equal((from, from.AddMinutes(45), "Kontrolle"), (read.TimeFrom, read.TimeTo, read.Remark));
        }

        [Fact]
        public async Task SavedTreatmentReadsBack()
        {
            var saved = await _factory.TreatmentEndpoint.InsertTreatment(new Treatment { IdPerson = "person-1", IdClinic = "clinic-1", TreatmentTitle = "Füllung", PointValue = 0.89m, Total = 245.60m });

            var read = await _factory.TreatmentEndpoint.GetTreatmentById(saved.IdTreatment);
            // The decimals 0.89 and 245.60 must come back from the JSON round trip without
            // rounding.
            Assert.Equal(("Füllung", 0.89m, 245.60m), (read.TreatmentTitle, read.PointValue, read.Total));
        }

        [Fact]
        public async Task CreatedInvoiceReadsBack()
        {
            var saved = await _factory.InvoiceEndpoint.InsertInvoice(new Invoice { IdPerson = "person-1", IdClinic = "clinic-1", IdTreatment = "treatment-1", InvoiceAmount = 245.60m });

            var read = await _factory.InvoiceEndpoint.GetInvoiceById(saved.IdInvoice);
            // The invoice must keep the treatment it was created for along with its amount.
            Assert.Equal(("treatment-1", 245.60m), (read.IdTreatment, read.InvoiceAmount));
        }

        [Fact]
        public async Task EnteredPaymentIsStored()
        {
            var saved = await _factory.PaymentEndpoint.InsertPayment(new Payment { IdInvoice = "invoice-1", IdPerson = "person-1", PaymentAmount = 100.50m, PaymentDate = new DateTime(2025, 3, 5) });

            // The stored payment, read back by the id the insert returned, must keep its amount of
            // 100.50.
            Assert.Equal(100.50m, (await _factory.PaymentEndpoint.GetPaymentById(saved.IdPayment)).PaymentAmount);
        }

        [Fact]
        public async Task AddedNoteIsInTheClinicsNotes()
        {
            var saved = await _factory.NoteEndpoint.Insert(new Note { IdClinic = "clinic-1", IdPerson = "person-1", Text = "Rückruf" });

            // A non-zero id shows that the server assigned one.
            Assert.NotEqual(0, saved.IdNote);
            Assert.Contains(await _factory.NoteEndpoint.GetAll("clinic-1"), note => note.IdNote == saved.IdNote && note.Text == "Rückruf");
        }

        [Fact]
        public async Task RouteTheBackendCannotAnswerThrowsWithTheResponseBody()
        {
            // ThrowsAsync demands exactly Exception, not a subclass of it.
            var error = await Assert.ThrowsAsync<Exception>(() => _factory.PersonEndpoint.DeletePersonById("no-such-person"));

            // The message carries the response body, which here names the route that was
            // requested.
            Assert.Contains("/api/persons/no-such-person", error.Message);
        }
    }
}
