using PelleZo.ApiResponse;
using SELRELIA.CommonViews.Classes;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Message;
using SELRELIA.Library.Classes;

namespace SELRELIA.Tests;

// Part 002's rules that load without WPF. Its dialogs (ExceptionHelper.ShowErrorView -> ErrorView,
// YesNoHelper.AskYesNo -> YesNoView -> Yes/No -> ShowDialog() == true) need WPF and are followed
// through the code instead.
[Collection(nameof(SharedData))]
public class CommonViewsTests
{
    // The teeth chart reads jaw, kind and root count from the tooth number.
    [Theory]
    [InlineData(11, Jaw.Uper, ToothKind.Aterior, 1)]
    [InlineData(14, Jaw.Uper, ToothKind.Premolar, 2)]
    [InlineData(34, Jaw.Lower, ToothKind.Premolar, 1)]
    [InlineData(16, Jaw.Uper, ToothKind.Molar, 3)]
    [InlineData(36, Jaw.Lower, ToothKind.Molar, 2)]
    [InlineData(48, Jaw.Lower, ToothKind.Molar, 2)]
    public void ToothNumberGivesJawKindAndRoots(int toothNo, Jaw jaw, ToothKind kind, int roots)
    {
        var tooth = new Tooth(toothNo, false, true);

        Assert.Equal((jaw, kind, roots), (tooth.Jaw, tooth.Kind, tooth.RoothNo));
    }

    // An SMS goes only to a number valid in the region of its prefix; the region applies only to
    // numbers without a leading +.
    [Theory]
    [InlineData("0791234567", "CH", true)]
    [InlineData("+41791234567", "RS", true)]
    [InlineData("0791234567", "RS", false)]
    [InlineData("079123", "CH", false)]
    [InlineData("not a number", "CH", false)]
    public void SmsNumberIsCheckedInItsPrefixRegion(string phone, string region, bool valid)
    {
        Assert.Equal(valid, PhoneNumberUtils.CheckIfValidMobileNumberWithCountryCode(phone, region));
    }

    // Recall lists show the number in international form, and nothing for an invalid one.
    [Theory]
    [InlineData("033 123 45 67", "+41 33 123 45 67")]
    [InlineData("12", "")]
    [InlineData("", "")]
    [InlineData(null, "")]
    public void RecallPhoneIsShownInternational(string phone, string shown)
    {
        Assert.Equal(shown, PhoneNumberUtils.PhoneNumberConverterInternational(phone));
    }

    // Recall, reminder and appointment SMS texts: each $Name# placeholder is filled from the object
    // its owner names (Placeholders: Person 1, Appointment 4, Salutation 7).
    [Fact]
    public void SmsTextPlaceholdersAreFilledFromPersonSalutationAndAppointment()
    {
        SharedData.TextPlaceHolders = new List<TextPlaceHolder>
        {
            new TextPlaceHolder { PlaceHolder = "$Anrede#", ColumnName = "SalutationOnLetter", IdDataOwner = (int)Placeholders.Salutation },
            new TextPlaceHolder { PlaceHolder = "$LastName#", ColumnName = "LastName", IdDataOwner = (int)Placeholders.Person },
            new TextPlaceHolder { PlaceHolder = "$Time#", ColumnName = "TimeFrom", IdDataOwner = (int)Placeholders.Appointment },
        };
        SharedData.Salutations = new List<Salutation> { new Salutation { IdSalutation = 2, SalutationOnLetter = "Dear Mrs" } };
        var person = new Person { LastName = "Muster", IdSalutation = 2 };
        var appointment = new Appointment { TimeFrom = new DateTime(2024, 5, 6, 14, 30, 0) };

        string text = PlaceHolderHelper.ReplacePlaceHolders("$Anrede# $LastName#, see you at $Time#. $Unknown# stays.",
            new List<object> { person, appointment });

        Assert.Equal("Dear Mrs Muster, see you at 14:30. $Unknown# stays.", text);
        // A person with no salutation and no last name gets empty places, not an aborted message.
        Assert.Equal(", see you at 14:30.", PlaceHolderHelper.ReplacePlaceHolders("$Anrede#$LastName#, see you at $Time#.",
            new List<object> { new Person(), appointment }));
    }

    // Saving a record someone else changed answers 428; the treatment and invoice screens reload on it.
    [Theory]
    [InlineData("{\"StatusCode\":428,\"ErrorClasses\":[]}", true)]
    [InlineData("\"{\\\"StatusCode\\\":428}\"", true)]
    [InlineData("{\"StatusCode\":500}", false)]
    [InlineData("The stand-in has no route", false)]
    public void ConcurrencyConflictIsStatus428(string message, bool conflict)
    {
        Assert.Equal(conflict, ExceptionHelper.IsConcurrencyException(new Exception(message)));
    }

    // Reminder SMS numbers: the prefix picks the country, one leading zero goes, and the number
    // comes out as dialled from Switzerland.
    [Theory]
    [InlineData("+41", "0791234567", "0791234567")]
    [InlineData("+387", "061123456", "+38761123456")]
    public void ReminderNumberIsJoinedFromPrefixAndPhone(string prefix, string phone, string full)
    {
        SharedData.Countries = new List<Country>
        {
            new Country { PhonePrefix = "+41", Code2Letters = "CH" },
            new Country { PhonePrefix = "+387", Code2Letters = "BA" },
        };

        Assert.Equal(full, Phone.CreateFullPhoneNumber(prefix, phone));
    }
}
