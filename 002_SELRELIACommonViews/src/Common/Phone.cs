/*
 * Builds phone numbers from a dialling prefix and a local number.
 */
using SELRELIA.Library.Classes;
using PhoneNumbers;
using System;
using System.Linq;

namespace SELRELIA.CommonViews.Common
{
    public static class Phone
    {
        /// <summary>
        /// Every leading zero is removed, so prefix "+99" and phone "00123" give "+99123".
        /// </summary>
        public static string JoinPhoneNumber(string prefix, string phone)
        {
            return prefix + phone.TrimStart('0');
        }
        /// <summary>
        /// Only one leading zero is dropped here. The prefix selects a country from
        /// SharedData.Countries, with region CH when none matches. libphonenumber then parses the
        /// number for that region and formats it for dialling from region CH; input it cannot parse
        /// makes Parse throw NumberParseException.
        /// </summary>
        public static string CreateFullPhoneNumber(string prefix, string phone)
        {
            if (!string.IsNullOrEmpty(phone) && phone.StartsWith("0"))
            {
                phone = phone.Substring(1);
            }

            // Get the country code from the prefix
            PelleZo.ApiResponse.Country country = SharedData.Countries.FirstOrDefault(x => x.PhonePrefix == prefix);

            // Use Libphonenumber to format the phone number
            PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            string countryCode = country == null ? "CH" : country.Code2Letters;
            PhoneNumber phoneNumberObject = phoneUtil.Parse(phone, countryCode);

            phone = phoneUtil.FormatNumberForMobileDialing(phoneNumberObject, "CH", false);

            return phone;
        }

    }
}
