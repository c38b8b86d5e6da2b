using SELRELIA.CommonViews.Classes;

namespace SELRELIA.Tests;

// Part 002's rules that load without WPF. Its dialogs (ExceptionHelper.ShowErrorView -> ErrorView,
// YesNoHelper.AskYesNo -> YesNoView -> Yes/No -> ShowDialog() == true) need WPF and are followed
// through the code instead.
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
}
