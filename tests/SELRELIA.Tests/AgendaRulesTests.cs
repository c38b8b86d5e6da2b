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
