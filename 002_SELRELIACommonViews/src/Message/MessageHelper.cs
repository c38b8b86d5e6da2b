/*
 * Sends SMS and e-mail messages through the messages endpoint of the given factory. TrySendSms
 * sets the selected clinic on the SMS and, when it has no recipient, uses the person's first phone
 * if it checks out as a mobile number. It then sends and shows a short success or warning message.
 * TrySendEmail sends directly when a recipient is already set; otherwise it opens the entry dialog
 * bound to the e-mail and returns that dialog's result. AskForPhoneAndSend opens the same dialog
 * for an SMS, and ValidateNumber tests a string against the shared phone pattern.
 */
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using PelleZo.ApiRequest;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LibraryApi = SELRELIA.Library.Api;
using static SELRELIA.CommonViews.Common.ExceptionHelper;
using SELRELIA.Translations;
using System;
using SELRELIA.Library.Classes;
using SELRELIA.CommonViews.Common;
using System.Text.RegularExpressions;
using SELRELIA.CommonViews.Classes;
using PelleZo.ApiResponse;
using Caliburn.Micro;

namespace SELRELIA.CommonViews.Message
{
    public static class MessageHelper
    {
        public static List<PersonContact> PersonContacts { get; set; }
        public static async Task<bool> TrySendSms(LibraryApi.EndpointFactory endpointFactory, PelleZo.ApiResponse.Person person, SmsMessage sms)
        {
            // The clinic id is always overwritten from SharedData.SelectedClinic, so a clinic must
            // be selected before calling.
            sms.IdClinic = SharedData.SelectedClinic.IdClinic;

            if (string.IsNullOrEmpty(sms.To))
            {
                string fullPhone = Phone.JoinPhoneNumber(person.PrefixPhone1, person.Phone1);
                Country country = SharedData.Countries.FirstOrDefault(x => x.PhonePrefix == person.PrefixPhone1);
                // The country is matched on the phone prefix alone. When no country has that
                // prefix, the number is checked as a "CH" number.
                string code = country != null ? country.Code2Letters : "CH";

                // If the number is not a valid mobile number, To stays empty and the send below is
                // still attempted.
                if (PhoneNumberUtils.CheckIfValidMobileNumberWithCountryCode(fullPhone, code))
                {
                    sms.To = fullPhone;
                }
               
            }

            try
            {
              // The endpoint's bool decides the outcome: true shows the success text, false shows
              // the failure text as a warning.
              bool result =  await endpointFactory.MessagesEndPoint.SendSms(sms);
                if (result)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.sendSMSsuccess, true, InfoType.Success);
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.sendSMSfailed, false, InfoType.Warning);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are handed to ErrorHandling with the failure text, and the method
                // then falls through to return false.
                ErrorHandling(ex, Resources.sendSMSfailed);
            }

            return false;
        }

        static bool AskForPhoneAndSend(LibraryApi.EndpointFactory endpointFactory, SmsMessage sms)
        {
            EnterPhoneNumberView view = new EnterPhoneNumberView();

            EnterPhoneNumberViewModel viewModel = new EnterPhoneNumberViewModel(endpointFactory, sms, null);

            ViewModelBinder.Bind(viewModel, view, null);

            // ShowDialog returns a nullable bool; a null result is treated the same as false.
            return view.ShowDialog() ?? false;
        }

        public static async Task<bool> TrySendEmail(LibraryApi.EndpointFactory endpointFactory, PelleZo.ApiResponse.Person person, EmailMessage email)
        {
            var sendSending = false;

            if (!string.IsNullOrEmpty(email.To))
            {
                sendSending = true;
                email.To = email.To;
                // Only this path sends without showing any info message and without a try block,
                // so endpoint exceptions reach the caller.
                return await endpointFactory.MessagesEndPoint.SendEmail(email);
            }
            else
            {
                if (!sendSending)
                {
                    EnterPhoneNumberView view = new EnterPhoneNumberView();

                    // The view model gets a null SMS and the e-mail. The method's result only says
                    // whether the dialog closed with true.
                    EnterPhoneNumberViewModel viewModel = new EnterPhoneNumberViewModel(endpointFactory, null, email);

                    ViewModelBinder.Bind(viewModel, view, null);

                    var result = view.ShowDialog();
                    if (result ?? false)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
        }

        public static bool ValidateNumber(string num)
        {
            // The pattern is built again on every call. Without anchors in
            // SharedData.RegexPhoneValidator, a match anywhere in num counts, and a null num
            // throws ArgumentNullException.
            Regex regex = new Regex(SharedData.RegexPhoneValidator);
            if (regex.IsMatch(num))
            {
                return true;
            }

            return false;
        }
    }
}
