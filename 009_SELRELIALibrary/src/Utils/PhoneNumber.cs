/*
 * Holds one phone number with its prefix and a label; GetPhoneNumbers puts the slot's remarks into
 * Type.
 */
using System;

namespace SELRELIA.Library.Utils
{
    public class PhoneNumber
    {
        public string Type { get; set; }
        public string Phone { get; set; }
        public string Prefix { get; set; }

        public PhoneNumber(string type, string phone, string prefix)
        {
            Type = type;
            Phone = phone;
            Prefix = prefix;
        }
    }
}
