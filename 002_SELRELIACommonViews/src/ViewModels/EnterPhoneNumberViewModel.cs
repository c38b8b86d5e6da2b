/*
 * Asks for a phone number or an email address and sends a prepared SMS or email to it. The
 * constructor receives the message objects. SendMessage picks the channel by which of them is
 * non-null, validates EnteredContact with ValidateNumber or ValidateEmail, writes it into the
 * message's To, and sends it through MessagesEndPoint. The validators set PhoneErrorVisibility or
 * EmailErrorVisibility, which the view binds to show the error.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels;

public class EnterPhoneNumberViewModel : Screen
{
    private string _enteredContact;

    private EndpointFactory _endpointFactory;

    private SmsMessage smsMessage;

    private EmailMessage emailMessage;
    private Visibility _phoneErrorVisibility = Visibility.Hidden;

    private Visibility _emailErrorVisibility = Visibility.Hidden;


    public EnterPhoneNumberViewModel(EndpointFactory ef, SmsMessage sms, EmailMessage email)
    {
        _endpointFactory = ef;
        smsMessage = sms;
        emailMessage = email;
    }

    public Visibility PhoneErrorVisibility
    {
        get => _phoneErrorVisibility;
        set
        {
            _phoneErrorVisibility = value;
            NotifyOfPropertyChange(() => PhoneErrorVisibility);
        }
    }

    public Visibility EmailErrorVisibility
    {
        get => _emailErrorVisibility;
        set
        {
            _emailErrorVisibility = value;
            NotifyOfPropertyChange(() => EmailErrorVisibility);
        }
    }

    public string EnteredContact
    {
        get => _enteredContact;
        set
        {
            _enteredContact = value;
            NotifyOfPropertyChange(() => EnteredContact);
        }
    }

    /// <summary>
    /// Gives keyboard focus to the text box as soon as it is loaded, so the user can start typing
    /// at once.
    /// </summary>
    public void TextBoxLoaded(TextBox tb, EventArgs args)
    {
        tb.Focus();
    }

    public async Task SendMessage()
    {
        // The SMS path runs only when an SMS was given and no email; every other combination goes
        // to the email path.
        if (smsMessage != null && emailMessage == null)
        {
            if (ValidateNumber(EnteredContact))
            {
                smsMessage.To = EnteredContact;
                if (await _endpointFactory.MessagesEndPoint.SendSms(smsMessage))
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.messageSuccessfullySent, true, InfoType.Success);
                }
                // The dialog closes with true whether or not SendSms reported success; only the
                // success message depends on that result.
                TryCloseAsync(true);
            }
        }
        else
        {
            if (ValidateEmail(EnteredContact))
            {
                emailMessage.To = EnteredContact;
                await _endpointFactory.MessagesEndPoint.SendEmail(emailMessage);
                TryCloseAsync(true);
            }
        }
    }

    public void Close()
    {
        TryCloseAsync(false);
    }


    public bool ValidateNumber(string num)
    {
        // The pattern comes from SharedData.RegexPhoneValidator, and unless that pattern is
        // anchored, IsMatch accepts a match anywhere in the input.
        Regex re = new Regex(SharedData.RegexPhoneValidator);
        // A null entry counts as invalid and shows the phone error.
        if (num != null && re.IsMatch(num))
        {
            PhoneErrorVisibility = Visibility.Hidden;
            return true;
        }

        PhoneErrorVisibility = Visibility.Visible;

        return false;
    }

    public bool ValidateEmail(string email)
    {
        try
        {
            // MailAddress throws FormatException or ArgumentException for null, empty or malformed
            // input; only whether it throws matters, and the parsed address is discarded.
            var parsedEmail = new System.Net.Mail.MailAddress(email).Address;
        }
        catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
        {
            EmailErrorVisibility = Visibility.Visible;
            return false;
        }

        return true;
    }
}
