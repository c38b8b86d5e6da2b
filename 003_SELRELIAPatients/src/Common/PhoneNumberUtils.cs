/*
 * Static helpers that wrap libphonenumber to parse, validate and format patient phone numbers.
 * Each method gets the shared PhoneNumberUtil instance, parses the raw text against a default
 * region, and returns a formatted string. Most helpers turn parse failures and invalid numbers
 * into an empty string, so callers test for "" instead of catching. PhoneNumberConverter lets
 * parse errors reach the caller. CheckIfValidMobileNumber returns a bool instead of text.
 */
using System;
using PhoneNumbers;

namespace SELRELIA.Patients.Common
{
    public class PhoneNumberUtils
    {
        /// <summary>
        /// Parses with Switzerland as the default region, and a parse failure throws to the caller.
        /// Each later call replaces the string, so the value returned is the out-of-country format
        /// from the last call, with "0041" passed as the calling-from region.
        /// </summary>
        public static string PhoneNumberConverter(string unFormatedPhone)
        {
            PhoneNumber pn = PhoneNumberUtil.GetInstance().Parse(unFormatedPhone, "CH");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatOutOfCountryKeepingAlphaChars(pn, "CH");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNationalNumberWithCarrierCode(pn, "0041");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatInOriginalFormat(pn, "NATIONAL");
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(pn, PhoneNumberFormat.NATIONAL);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(pn, PhoneNumberFormat.INTERNATIONAL);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(pn, PhoneNumberFormat.RFC3966);
            unFormatedPhone = PhoneNumberUtil.GetInstance().Format(pn, PhoneNumberFormat.E164);
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNationalNumberWithPreferredCarrierCode(pn, "0041");
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNumberForMobileDialing(pn, "0041", true);
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatNumberForMobileDialing(pn, "0041", false);
            unFormatedPhone = PhoneNumberUtil.GetInstance().FormatOutOfCountryCallingNumber(pn, "0041");
            return unFormatedPhone;
        }

        /// <summary>
        /// Returns a dialable string for a valid number read with Switzerland as the default
        /// region, and "" for invalid or unparsable input.
        /// </summary>
        public static string FormatNumberForMobileDialing(string unFormatedPhone)
        {
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                PhoneNumber pn = phoneUtil.Parse(unFormatedPhone, "CH");
                if (phoneUtil.IsValidNumber(pn))
                {
                    // The true flag keeps formatting in the result, and "+41" is passed as the
                    // calling-from region.
                    unFormatedPhone = phoneUtil.FormatNumberForMobileDialing(pn, "+41", true);
                    return unFormatedPhone;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Picks the default region from the dialing prefix in Code, so a number without its own
        /// country code is read as Swiss, Bosnian or Serbian. For example, Code "+387" parses
        /// against BA. Returns the national format of a valid number, or "" on any failure.
        /// </summary>
        public static string PhoneNumberConverterNational(string unFormatedPhone, string Code)
        {
            try
            {
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

                PhoneNumber pn;
                switch (Code)
                {
                    case "0041":
                        pn = phoneUtil.Parse(unFormatedPhone, "CH");
                        break;
                    case "+41":
                        pn = phoneUtil.Parse(unFormatedPhone, "CH");
                        break;

                    //Bosnien-Herzegowina 00387
                    case "00387":
                        pn = phoneUtil.Parse(unFormatedPhone, "BA");
                        break;
                    case "+387":
                        pn = phoneUtil.Parse(unFormatedPhone, "BA");
                        break;

                    //Serbien 00381
                    case "00381":
                        pn = phoneUtil.Parse(unFormatedPhone, "RS");
                        break;
                    case "+381":
                        pn = phoneUtil.Parse(unFormatedPhone, "RS");
                        break;
                    // With no default region, only input that starts with + and a country code
                    // parses. Anything else throws and ends up as "".
                    default:
                        pn = phoneUtil.Parse(unFormatedPhone,null);
                        break;
                }

                return GetFormated(unFormatedPhone, phoneUtil, pn);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Last step shared by the converters: the national format for a valid number, otherwise an
        /// empty string.
        /// </summary>
        private static string GetFormated(string unFormatedPhone, PhoneNumberUtil PNU, PhoneNumber pn)
        {
            if (PNU.IsValidNumber(pn))
            {
                unFormatedPhone = PNU.Format(pn, PhoneNumberFormat.NATIONAL);
                return unFormatedPhone;
            }
            return "";
        }


        /// <summary>
        /// Parses without a default region, so a number that lacks a leading + and country code
        /// fails to parse and gives false. Only NumberParseException is caught, and any other
        /// exception reaches the caller.
        /// </summary>
        public static bool CheckIfValidMobileNumber(string unFormatedPhone)
        {
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            try
            {               
                PhoneNumber pn = phoneUtil.Parse(unFormatedPhone, null);
                return phoneUtil.IsValidNumber(pn);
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
                // Empty input returns "" without parsing. Null input throws on Length, and the
                // catch below also turns that into "".
                if (unFormatedPhone.Length > 0)
                {
                    PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

                    PhoneNumber pn = phoneUtil.Parse(unFormatedPhone, "CH");

                    if (phoneUtil.IsValidNumber(pn))
                    {
                        // A valid national number read as Swiss comes back with the +41 country
                        // code in international layout.
                        unFormatedPhone = phoneUtil.Format(pn, PhoneNumberFormat.INTERNATIONAL);
                        return unFormatedPhone;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
