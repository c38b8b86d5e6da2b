/*
 * Checks Library rules with fixed inputs: IBAN and bank reference shapes, two money roundings, the
 * Monday-to-Sunday week, date parsing, a person's phone slots, how wide the week view gets, and
 * the client settings file. Most tests are pure calls. The settings test writes the real settings
 * file, finds its path by reflection and puts the file back afterwards.
 */
using System.Reflection;
using PelleZo.ApiResponse;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;

namespace SELRELIA.Tests;

public class LibraryRulesTests
{
    // The IBAN pattern checks the shape only (CH, two digits, 17 letters or digits), not the check digits.
    [Theory]
    [InlineData("CH9300762011623852957", true)]
    [InlineData("CH93 00762011623852957", true)]
    [InlineData("CH0000762011623852957", true)]
    [InlineData("CH930076201162385295", false)]
    [InlineData("CH93007620116238529571", false)]
    [InlineData("DE9300762011623852957", false)]
    public void IbanIsCheckedByItsSwissShape(string iban, bool valid)
    {
        // Spaces are accepted. A 20 or 22 character value fails, and so does a DE prefix, even
        // with a valid tail.
        Assert.Equal(valid, IbanValidation.IsValidIban(iban));
    }

    [Theory]
    [InlineData("12345678901", true)]
    [InlineData("1234567890", false)]
    [InlineData("123456789012", false)]
    [InlineData("1234567890A", false)]
    public void BankReferenceNumberIsElevenDigits(string referenceNo, bool valid)
    {
        // Ten or twelve digits fail, and so does a letter in the eleventh place.
        Assert.Equal(valid, BankReferenceNoValidation.IsValidReferenceNo(referenceNo));
    }

    [Theory]
    [InlineData("8.965", "8.97")]
    [InlineData("8.964", "8.96")]
    [InlineData("-8.965", "-8.97")]
    public void TreatmentLineAmountRoundsToCentsAwayFromZero(string amount, string expected)
    {
        // Midpoints go away from zero: 8.965 becomes 8.97, where banker's rounding would give
        // 8.96.
        Assert.Equal(decimal.Parse(expected), FinanceCalcManager.RoundTreatmentLineAmount(decimal.Parse(amount)));
    }

    [Theory]
    [InlineData("347.935", "347.95")]
    [InlineData("17.884999999999998", "17.90")]
    [InlineData("1.024", "1.00")]
    [InlineData("1.025", "1.05")]
    [InlineData("5", "5.00")]
    public void TotalRoundsToFiveCentsAndShowsTwoDecimals(string amount, string expected)
    {
        // Rounds to the nearest 0.05, with midpoints going up: 1.024 gives 1.00 and 1.025 gives
        // 1.05. The string compare also checks the decimal's scale, so 5 must come back as 5.00.
        Assert.Equal(expected, FinanceCalcManager.RoundTotal(decimal.Parse(amount)).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    [Theory]
    [InlineData(13)]
    [InlineData(15)]
    [InlineData(19)]
    public void WeekRunsFromMondayToSunday(int day)
    {
        // Monday the 13th, Wednesday the 15th and Sunday the 19th all give the same week, so a
        // Sunday closes its week.
        Week week = DateManager.GetWeek(new DateTime(2024, 5, day));

        Assert.Equal(new DateTime(2024, 5, 13), week.Monday);
        Assert.Equal(new DateTime(2024, 5, 19), week.Sunday);
    }

    [Theory]
    [InlineData("15.05.24")]
    [InlineData("15.05.2024")]
    public void ParseDateTakesTwoAndFourDigitYears(string text)
    {
        // A two-digit year 24 lands in 2024.
        Assert.Equal(new DateTime(2024, 5, 15), DateManager.ParseDate(text));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("  ")]
    public void ParseDateGivesNullForNoText(string text)
    {
        // Null or whitespace gives null instead of throwing.
        Assert.Null(DateManager.ParseDate(text));
    }

    [Theory]
    [InlineData("1.2.2020")]
    [InlineData("15.05.202")]
    [InlineData("2024-05-15")]
    public void ParseDateRejectsOtherForms(string text)
    {
        // A single-digit day or month, a three-digit year and ISO order all throw.
        Assert.Throws<FormatException>(() => DateManager.ParseDate(text));
    }

    [Fact]
    public void PhoneNumbersKeepTheirOrderAndSkipEmptySlots()
    {
        // Slot 2 is unset, so the list holds slots 1 and 3 in order, and each number takes its
        // Type from its slot's remark.
        var person = new Person { Phone1 = "079 111 22 33", RemarksPhone1 = "Mobile", PrefixPhone1 = "+41", Phone3 = "044 555 66 77", RemarksPhone3 = "Work", PrefixPhone3 = "+41" };

        List<PhoneNumber> numbers = person.GetPhoneNumbers();

        Assert.Equal(new[] { "079 111 22 33", "044 555 66 77" }, numbers.Select(n => n.Phone));
        Assert.Equal(new[] { "Mobile", "Work" }, numbers.Select(n => n.Type));
        Assert.Equal("+41", numbers[1].Prefix);
        Assert.True(person.HasMultiplePhoneNumbers());
        // An empty string counts as an empty slot.
        person.Phone1 = "";
        Assert.False(person.HasMultiplePhoneNumbers());
    }

    // 2024-05-13 is a Monday.
    [Theory]
    [InlineData(-1, -1, -1, 5)]
    [InlineData(3, -1, -1, 5)]
    [InlineData(-1, 5, -1, 6)]
    [InlineData(5, -1, 6, 7)]
    public void WeekViewWidensForWeekendData(int workingTimeDay, int appointmentDay, int remarkDay, int expected)
    {
        // Offsets count from that Monday, so 5 is Saturday and 6 is Sunday. A negative offset
        // leaves that list empty.
        DateTime Day(int offset) => new DateTime(2024, 5, 13).AddDays(offset);
        var workingTimes = workingTimeDay < 0 ? new List<PractitionerWorkingTime>() : new List<PractitionerWorkingTime> { new() { Date = Day(workingTimeDay) } };
        var appointments = appointmentDay < 0 ? new List<Appointment>() : new List<Appointment> { new() { Date = Day(appointmentDay) } };
        var remarks = remarkDay < 0 ? new List<AgendaRemark>() : new List<AgendaRemark> { new() { Date = Day(remarkDay) } };

        // The result is 5 when all entries fall on weekdays or there are none. It is 6 for a
        // Saturday entry and 7 for a Sunday one, taking the latest day across all three lists.
        Assert.Equal(expected, WorkingTimeExtensions.MaxDayOfWeekWithWorkingTime(workingTimes, appointments, remarks));
    }

    [Fact]
    public void ClientSettingsRoundTripAndFallBackToDefaults()
    {
        // Reads the private path so the file already there can be saved and restored.
        string path = (string)typeof(ClientSettingsManager).GetField("_settingsFilePath", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        string saved = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            ClientSettingsManager.ClientSettings = new ClientSettings { LastUser = "anna", Language = 3, PrinterSettings = new UserPrinterSettings { AppCardPrinter = "Cards", AppCardWidthINmm = 90 } };
            ClientSettingsManager.SaveSettings();
            // Clearing the settings first shows that LoadSettings fills them from the file.
            ClientSettingsManager.ClientSettings = null;
            ClientSettingsManager.LoadSettings();

            Assert.Equal("anna", ClientSettingsManager.ClientSettings.LastUser);
            Assert.Equal(3, ClientSettingsManager.ClientSettings.Language);
            Assert.Equal(90, ClientSettingsManager.ClientSettings.PrinterSettings.AppCardWidthINmm);
            Assert.False(ClientSettingsManager.AreAppCardSettingsEmpty());

            // An unreadable file makes LoadSettings fall back to defaults and write a new
            // ClientSettings XML over it.
            File.WriteAllText(path, "not xml");
            ClientSettingsManager.LoadSettings();

            Assert.Null(ClientSettingsManager.ClientSettings.LastUser);
            Assert.True(ClientSettingsManager.AreAppCardSettingsEmpty());
            Assert.Contains("<ClientSettings", File.ReadAllText(path));
        }
        finally
        {
            // Restores the earlier file, or deletes the one the test created.
            if (saved == null) File.Delete(path); else File.WriteAllText(path, saved);
        }
    }
}
