using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.Library.Utils;

namespace SELRELIA.Tests;

/// <summary>
/// The week the agenda shows for a picked date: Monday from DateManager.GetLastWeekday and Sunday
/// from DateManager.GetNextWeekday, as AgendaViewModel.SetSelectedInterval takes them.
/// </summary>
public class AgendaRulesTests
{
    // 2024-05-13 is a Monday, 2024-05-19 the Sunday of that week.
    [Theory]
    [InlineData(13)]
    [InlineData(16)]
    [InlineData(18)]
    [InlineData(19)]
    public void AgendaWeekRunsFromMondayToTheSundayOfThatWeek(int day)
    {
        var selected = new DateTime(2024, 5, day, 10, 30, 0);

        DateTime monday = DateManager.GetLastWeekday(selected, DayOfWeek.Monday);
        DateTime sunday = DateManager.GetNextWeekday(selected, DayOfWeek.Sunday);

        Assert.Equal(new DateTime(2024, 5, 13), monday.Date);
        Assert.Equal(new DateTime(2024, 5, 19), sunday.Date);
    }
}

/// <summary>
/// The agenda's data jobs through the Library's endpoints as its screens call them, against the
/// backend stand-in.
/// </summary>
public class AgendaEndpointTests : IClassFixture<ApiServerFixture>
{
    private readonly EndpointFactory _factory;

    public AgendaEndpointTests(ApiServerFixture server)
    {
        _factory = server.Factory;
    }

    // AppointmentViewModel.DeleteItem: a cancelled appointment is kept, saved inactive.
    [Fact]
    public async Task CancelledAppointmentReadsBackInactive()
    {
        var from = new DateTime(2025, 3, 4, 9, 30, 0);
        var saved = await _factory.AppointmentEndpoint.Insert(new Appointment { IdPerson = "person-1", IdClinic = "clinic-1", TimeFrom = from, TimeTo = from.AddMinutes(30), IsActive = true });

        saved.IsActive = false;
        await _factory.AppointmentEndpoint.Update(saved);

        Assert.False((await _factory.AppointmentEndpoint.GetAppointmentById(saved.IdAppointment)).IsActive);
    }

    // AddRemarkViewModel saves a blocked time; AppointmentViewModel.DeleteItem deletes it by its body.
    [Fact]
    public async Task BlockedTimeIsSavedAndDeleted()
    {
        var from = new DateTime(2025, 3, 4, 12, 0, 0);
        var saved = await _factory.AgendaRemarkEndpoint.InsertAgendaRemark(new AgendaRemark { IdClinic = "clinic-1", Date = from.Date, TimeFrom = from, TimeTo = from.AddHours(1), Text = "Mittag", BlockAppointments = true });

        var read = await _factory.AgendaRemarkEndpoint.GetAgendaRemarkById(saved.IdAgendaRemark);
        Assert.Equal((from, "Mittag", true), (read.TimeFrom, read.Text, read.BlockAppointments));

        await _factory.AgendaRemarkEndpoint.DeleteAgendaRemark(read);
    }

    // WorkingTimeViewModel moves or resizes a working time and saves it with Update.
    [Fact]
    public async Task ResizedWorkingTimeReadsBack()
    {
        var from = new DateTime(2025, 3, 5, 8, 0, 0);
        var saved = await _factory.PractitionerWorkingTimeEndpoint.Insert(new PractitionerWorkingTime { IdEmployee = "employee-1", IdClinic = "clinic-1", Date = from.Date, TimeFrom = from, TimeTo = from.AddHours(4) });

        saved.TimeTo = from.AddHours(5);
        await _factory.PractitionerWorkingTimeEndpoint.Update(saved);

        Assert.Equal(from.AddHours(5), (await _factory.PractitionerWorkingTimeEndpoint.GetById(saved.IdPractitionerWorkingTime)).TimeTo);
    }

    // WaitingListViewModel adds the entry its dialog fills in, lists the company's and deletes one.
    [Fact]
    public async Task WaitingListEntryIsListedForTheCompanyUntilDeleted()
    {
        var saved = await _factory.WaitingListEndpoint.InsertWaitingList(new WaitingList { IdPerson = "person-1", IdClinic = "clinic-1", IdCompany = "company-1", Text = "Früher Termin" });
        Assert.Contains(await _factory.WaitingListEndpoint.GetWaitingListForCompany("company-1"), entry => entry.IdWaitingList == saved.IdWaitingList);

        await _factory.WaitingListEndpoint.DeleteWaitingList(saved);

        Assert.DoesNotContain(await _factory.WaitingListEndpoint.GetWaitingListForCompany("company-1"), entry => entry.IdWaitingList == saved.IdWaitingList);
    }
}
