using PelleZo.ApiResponse;
using SELRELIA.CommonViews.Message;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;

namespace SELRELIA.Tests;

/// <summary>
/// The steps without WPF of jobs that end in a result: the weekly plan's week, the recall letter's
/// text and the custom group delete checks, through the program's code against the backend
/// stand-in. In the collection of CommonViewsTests, as both set SharedData's placeholders.
/// </summary>
[Collection(nameof(SharedData))]
public class JobResultsTests : IClassFixture<ApiServerFixture>
{
    private readonly EndpointFactory _factory;

    public JobResultsTests(ApiServerFixture server)
    {
        _factory = server.Factory;
    }

    // PrintWeeklyPlanViewModel.GetAppointments asks for Monday to Sunday of the picked date; a
    // Sunday belongs to the week that ends on it. 2024-05-19 is a Sunday.
    [Fact]
    public void WeeklyPlanOfASundayRunsFromTheMondayBefore()
    {
        Week week = DateManager.GetWeek(new DateTime(2024, 5, 19, 15, 0, 0));

        Assert.Equal((new DateTime(2024, 5, 13), new DateTime(2024, 5, 19)), (week.Monday.Date, week.Sunday.Date));
    }

    // RecallViewModel.GetLetter: the recall type's letter text, read by its IdMessageLetter, filled
    // for the recall's person, with the clinic beside it.
    [Fact]
    public async Task RecallLetterIsTheTypesLetterTextFilledForThePerson()
    {
        SharedData.TextPlaceHolders = new List<TextPlaceHolder>
        {
            new TextPlaceHolder { PlaceHolder = "$Anrede#", ColumnName = "SalutationOnLetter", IdDataOwner = (int)Placeholders.Salutation },
            new TextPlaceHolder { PlaceHolder = "$LastName#", ColumnName = "LastName", IdDataOwner = (int)Placeholders.Person },
        };
        SharedData.Salutations = new List<Salutation> { new Salutation { IdSalutation = 2, SalutationOnLetter = "Dear Mrs" } };
        var text = await _factory.MessagesEndPoint.InsertClinicMessageStandardText(new ClinicMessageStandardText { IdClinic = "clinic-1", Text = "$Anrede# $LastName#, your check-up is due." });
        var person = await _factory.PersonEndpoint.InsertPerson(new Person { IdClinic = "clinic-1", LastName = "Muster", IdSalutation = 2 });

        var msg = await _factory.MessagesEndPoint.GetClinicMessageStandardTextById(text.IdClinicMessageStandardText);
        string letter = PlaceHolderHelper.ReplacePlaceHolders(msg.Text, new List<object> { new Clinic(), await _factory.PersonEndpoint.GetPersonById(person.IdPerson) });

        Assert.Equal("Dear Mrs Muster, your check-up is due.", letter);
    }

    // ConfigureCustomMainGroupsViewModel / ConfigureCustomGroupsViewModel Delete: a main group with
    // a group under it, and a group with a custom article under it, are found by the reads the
    // checks ask, so neither may be deleted.
    [Fact]
    public async Task GroupsAndArticlesUnderAGroupAreFoundByTheDeleteChecks()
    {
        var group = await _factory.ArticleGroupEndPoint.InsertCustomArticleGroup(new CustomArticleGroup { IdClinic = "clinic-1", IdCustomArticleMainGroup = "main-1", Name = "Prophylaxe" });
        var article = await _factory.ArticleEndPoint.InsertCustomArticle(new CustomArticle { IdClinic = "clinic-1", IdCustomArticleGroup = group.IdCustomArticleGroup, ShortDescription = "Fluorid" });

        Assert.Contains(await _factory.ArticleGroupEndPoint.GetCustomArticleGroupByIdCustomArticleMainGroup("main-1"), g => g.IdCustomArticleGroup == group.IdCustomArticleGroup);
        Assert.Contains(await _factory.ArticleEndPoint.GetCustomArticlesByIdCustomArticleGroup(group.IdCustomArticleGroup), a => a.IdArticle == article.IdArticle);
    }
}
