/*
 * Reads a Person's contact fields. A person counts as a new patient when Address, City or PLC is
 * null or empty, or when IdCountry is null. The three phone slots are counted or collected,
 * skipping empty ones.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace SELRELIA.Library.Utils
{
    public static class PersonExtensions
    {
        public static bool IsNewPatient(this Person person)
        {
            return string.IsNullOrEmpty(person.Address) ||
                   string.IsNullOrEmpty(person.City) ||
                   string.IsNullOrEmpty(person.PLC) ||
                   person.IdCountry == null;
        }

        public static bool HasMultiplePhoneNumbers(this Person person)
        {
            int phoneNumberCount = 0;
            if (!string.IsNullOrEmpty(person.Phone1))
            {
                phoneNumberCount++;
            }
            if (!string.IsNullOrEmpty(person.Phone2))
            {
                phoneNumberCount++;
            }
            if (!string.IsNullOrEmpty(person.Phone3))
            {
                phoneNumberCount++;
            }
            // True only when at least two of the three phone slots are filled.
            return phoneNumberCount > 1;
        }
        
        /// <summary>
        /// The numbers keep slot order and skip empty slots, so a list index does not match the
        /// slot number: with only Phone2 and Phone3 set, Phone2 comes first.
        /// </summary>
        public static List<PhoneNumber> GetPhoneNumbers(this Person person)
        {
            var phoneNumbers = new List<PhoneNumber>();

            if (!string.IsNullOrEmpty(person.Phone1))
            {
                // The constructor takes (type, phone, prefix), so the slot's remarks become the
                // Type.
                phoneNumbers.Add(new PhoneNumber(person.RemarksPhone1, person.Phone1,person.PrefixPhone1));
            }

            if (!string.IsNullOrEmpty(person.Phone2))
            {
                phoneNumbers.Add(new PhoneNumber(person.RemarksPhone2, person.Phone2, person.PrefixPhone2));
            }

            if (!string.IsNullOrEmpty(person.Phone3))
            {
                phoneNumbers.Add(new PhoneNumber(person.RemarksPhone3, person.Phone3, person.PrefixPhone3));
            }

            return phoneNumbers;
        }
    }
}
