/*
 * Wraps the libphonenumber library to validate phone numbers and reformat them as national,
 * international or mobile-dialing strings. Each method takes the shared PhoneNumberUtil instance,
 * parses the input against a default region (usually Switzerland) and checks validity before
 * formatting. Every method except PhoneNumberConverter turns a parse failure into an empty string
 * or false instead of throwing. The methods share no state beyond the library's singleton, so they
 * can be called in any order.
 */
using System;
using PhoneNumbers;

namespace SELRELIA.CommonViews.Classes
{
    public class PhoneNumberUtils
    {
        public static string PhoneNumberConverter(string unFormatedPhone)
        {
            // Input without a leading plus is read as a Swiss number, and because nothing here
            // catches a parse failure, it reaches the caller.
            PhoneNumber number = PhoneNumberUtil.GetInstance().Parse(unFormatedPhone, "CH");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatOutOfCountryKeepingAlphaChars(number, "CH");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNationalNumberWithCarrierCode(number, "0041");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatInOriginalFormat(number, "NATIONAL");

            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(number, PhoneNumberFormat.NATIONAL);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(number, PhoneNumberFormat.INTERNATIONAL);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(number, PhoneNumberFormat.RFC3966);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(number, PhoneNumberFormat.E164);

            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNationalNumberWithPreferredCarrierCode(number, "0041");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNumberForMobileDialing(number, "0041", true);
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNumberForMobileDialing(number, "0041", false);

            // The returned string is the result of this call.
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatOutOfCountryCallingNumber(number, "0041");

            return unFormatedPhone;
        }

        /// <summary>
        /// If number exists return number formatted for mobile dialing
        /// </summary>
        /// <param name="unFormatedPhone"></param>
        /// <returns></returns>
        public static string FormatNumberForMobileDialing(string unFormatedPhone)
        {
            // An empty string comes back both for any exception, including a parse failure, and
            // for a number that parses but is not valid.
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                PhoneNumber number = phoneUtil.Parse(unFormatedPhone, "CH");

                if (phoneUtil.IsValidNumber(number))
                {
                    return (phoneUtil.FormatNumberForMobileDialing(number, "+41", true));
                }

                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// If number exists return number in NATIONAL format i.e 033 123 45 67
        /// </summary>
        /// <param name="unFormatedPhone"></param>
        /// <returns></returns>
        public static string PhoneNumberConverterNational(string unFormatedPhone, string Code)
        {
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                PhoneNumber number;
                // Maps the dialing prefix to the default region used for parsing: the 00 and plus
                // forms of 41, 387 and 381 select CH, BA and RS. Any other code, null included,
                // passes a null region, so only input that starts with a plus and country code can
                // parse; anything else throws, and the catch returns an empty string.
                switch (Code)
                {
                    case "0041":
                        number = phoneUtil.Parse(unFormatedPhone, "CH");
                        break;
                    case "+41":
                        number = phoneUtil.Parse(unFormatedPhone, "CH");
                        break;
                    case "00387":
                        number = phoneUtil.Parse(unFormatedPhone, "BA");
                        break;
                    case "+387":
                        number = phoneUtil.Parse(unFormatedPhone, "BA");
                        break;
                    case "00381":
                        number = phoneUtil.Parse(unFormatedPhone, "RS");
                        break;
                    case "+381":
                        number = phoneUtil.Parse(unFormatedPhone, "RS");
                        break;
                    default:
                        number = phoneUtil.Parse(unFormatedPhone, null);
                        break;
                }
                // For example, Code "+387" parses the input as a BA number, and the result is that
                // number in national format, or empty if it is not valid.
                return GetFormated(unFormatedPhone, phoneUtil, number);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetFormated(string unFormatedPhone, PhoneNumberUtil PNU, PhoneNumber pn)
        {
            // The NATIONAL format is returned only for numbers the library judges valid; any other
            // number gives an empty string.
            if (PNU.IsValidNumber(pn))
                return PNU.Format(pn, PhoneNumberFormat.NATIONAL);
            else
                return "";
        }

        /// <summary>
        /// Validate Mobile number only for Swiss numbers
        /// </summary>
        /// <param name="unFormatedPhone"></param>
        /// <returns></returns>
        public static bool CheckIfValidMobileNumber(string unFormatedPhone)
        {
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // Validity here is general and the number type is never checked, so a valid
                // landline also returns true. Only NumberParseException is caught.
                PhoneNumber number = phoneUtil.Parse(unFormatedPhone, "CH");
                return (phoneUtil.IsValidNumber(number));
            }
            catch (NumberParseException)
            {
                return false;
            }
        }

        public static bool CheckIfValidMobileNumberWithCountryCode(string unFormatedPhone, string countryCode)
        {
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // countryCode becomes the default region for input without a leading plus; input
                // that starts with a plus keeps its own country code.
                PhoneNumber number = phoneUtil.Parse(unFormatedPhone, countryCode);
                return (phoneUtil.IsValidNumber(number));
            }
            catch (NumberParseException)
            {
                return false;
            }
        }

        public static string PhoneNumberConverterInternational(string unFormatedPhone)
        {
            try
            {
                // An empty string returns empty without parsing, while null throws on Length and
                // the catch then returns an empty string as well.
                if (unFormatedPhone.Length > 0)
                {
                    PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                    PhoneNumber number = phoneUtil.Parse(unFormatedPhone, "CH");

                    if (phoneUtil.IsValidNumber(number))
                    {
                        return (phoneUtil.Format(number, PhoneNumberFormat.INTERNATIONAL));
                    }

                    return "";
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
