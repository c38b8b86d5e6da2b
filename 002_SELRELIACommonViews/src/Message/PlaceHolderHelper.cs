/*
 * Fills "$name#" placeholders in message text with values read from the supplied objects.
 * ReplacePlaceHolders indexes the objects by runtime type name and cuts each '$' token out of the
 * text. It passes each token to ReplacePlaceHolderById, which finds it in
 * SharedData.TextPlaceHolders and dispatches on the data owner to the person, salutation or
 * appointment replacer. Each replacer reads the placeholder's column by reflection from the
 * matching object and replaces every occurrence of the token. Unknown tokens, unknown owners or
 * missing objects leave the text as it was.
 */
using PelleZo.ApiResponse;
using SELRELIA.Library.Utils;
using SELRELIA.Library.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELRELIA.CommonViews.Message
{
    public static class PlaceHolderHelper
    {
        /// <summary>
        /// Puts Values In Place Holders
        /// </summary>
        public static string ReplacePlaceHolders(string text, List<object> list)
        {
            // Keys are simple type names, so a Person and an Appointment give "Person" and
            // "Appointment". Two objects of the same type make Dictionary.Add throw
            // ArgumentException.
            Dictionary<string, object> hashMapList = CreateObjectHashmap(list);

            // Element 0 is the text before the first '$', which is why the loop starts at 1.
            var listPlaceHolder = text.Split('$');

            for (var i = 1; i < listPlaceHolder.Length; i++)
            {
                // The token runs to the first space. For "Dear $FirstName#, see you" the segment
                // "FirstName#, see you" gives "$FirstName#,", and the next line cuts it at '#' to
                // "$FirstName".
                string placeHolderString = '$' + listPlaceHolder[i].Split(' ')[0];
                placeHolderString = placeHolderString.Split("#")[0];
                // The '#' is appended again, so every lookup uses the "$name#" form. A token
                // written without '#' still becomes "$name#" for the lookup and so never matches
                // its text. The result is reassigned, so replacements build on each other.
                text = ReplacePlaceHolderById(placeHolderString + '#', text, hashMapList);

            }

            return text;
        }

        static Dictionary<string, object> CreateObjectHashmap(List<object> list)
        {
            Dictionary<string, object> hashMapList = new Dictionary<string, object>();
            foreach (var item in list)
            {
                // A null item throws NullReferenceException here.
                hashMapList.Add(item.GetType().Name.ToString(), item);
            }

            return hashMapList;
        }

        static string RemoveSpecialCharacters(string str)
        {
            str = str.Replace('\r', ' ');
            str = str.Replace('\n', ' ');
            str = str.Replace('\t', ' ');
            // After tabs and line breaks become spaces, all spaces are removed, so "$First\nName,"
            // becomes "$FirstName,".
            str = str.Replace(" ", string.Empty);

            // Only one trailing punctuation mark is trimmed: "$Name!!" becomes "$Name!".
            if (CheckUnexpectedChar(str))
                str = str.Substring(0, str.Length - 1);

            return str;
        }

        /// <summary>
        /// Only the last character is tested against '.', ',', '!' and '?'. An empty string throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static bool CheckUnexpectedChar(string s)
        {
            return s[s.Length - 1] == '.' || s[s.Length - 1] == ',' || s[s.Length - 1] == '!' || s[s.Length - 1] == '?';
        }

        /// <summary>
        /// Gets Column->Get DataOwner -> Put Value In Place Holder
        /// </summary>
        public static string ReplacePlaceHolderById(string placeHolderString, string text, Dictionary<string, object> parameters)
        {
            // The match is exact and case-sensitive, including the trailing '#'. If several
            // entries share the string, the first one wins.
            TextPlaceHolder chosenPlaceHolder = SharedData.TextPlaceHolders.Where(p => p.PlaceHolder == placeHolderString).FirstOrDefault();

            if (chosenPlaceHolder == null)
                return text;

            string columnName = chosenPlaceHolder.ColumnName;//get column name from chosen place holder
            int? idDataOwner = chosenPlaceHolder.IdDataOwner;//get id data owner from chosen place holder

            //every owner can contain more then one column

            if (idDataOwner != null)
            {
                // Owner ids other than these three cases leave the text untouched.
                switch (idDataOwner)
                {
                    case (int)Placeholders.Person://person contains more then one columns
                        {
                            text = ReplacePlaceHolderForPerson(placeHolderString, columnName, text, parameters);
                            break;
                        }
                    case (int)Placeholders.Salutation:
                        {
                            text = ReplacePlaceHolderForSalutation(placeHolderString, columnName, text, parameters);
                            break;
                        }
                    case (int)Placeholders.Appointment:
                        {
                            text = ReplacePlaceHolderForAppointment(placeHolderString, columnName, text, parameters);
                            break;
                        }
                }
            }

            return text;
        }

        public static string ReplacePlaceHolderForSalutation(string placeHolderString, string propertyName, string text, Dictionary<string, object> parameters)
        {
            if (parameters.ContainsKey("Person"))
            {
                // The salutation is found through the person's IdSalutation. If the "Person" entry
                // is not a Person, the as-cast yields null and this throws.
                Salutation result = SharedData.Salutations.Where(s => s.IdSalutation == (parameters["Person"] as Person).IdSalutation).FirstOrDefault();
                // With no matching salutation, or a null property value, the token becomes empty.
                // A column name that Salutation lacks makes GetRuntimeProperty return null and
                // GetValue throw.
                string value = result == null ? string.Empty : result.GetType().GetRuntimeProperty(propertyName).GetValue(result)?.ToString() ?? string.Empty;
                text = text.Replace(placeHolderString, value);
            }

            return text;
        }

        public static string ReplacePlaceHolderForPerson(string placeHolderString, string propertyName, string text, Dictionary<string, object> parameters)
        {
            if (parameters.ContainsKey("Person"))
            {
                // The property is looked up on the object's runtime type, and its ToString text
                // replaces every occurrence of the token.
                string value = parameters["Person"].GetType().GetRuntimeProperty(propertyName).GetValue(parameters["Person"])?.ToString() ?? string.Empty;
                text = text.Replace(placeHolderString, value);
            }
            return text;
        }

        public static string ReplacePlaceHolderForAppointment(string placeHolderString, string propertyName, string text, Dictionary<string, object> parameters)
        {
            // Both objects must be present, although only the appointment is read.
            if (parameters.ContainsKey("Person") && parameters.ContainsKey("Appointment"))
            {
                DateTime result;
                string val = string.Empty;

                // This is an unboxing cast, so the column must hold a DateTime. A non-date value
                // throws InvalidCastException and a null value throws NullReferenceException.
                result = (DateTime)parameters["Appointment"].GetType().GetRuntimeProperty(propertyName).GetValue(parameters["Appointment"]);

                if (propertyName.Equals("Date"))
                {
                    // This keeps whatever comes before the first space of the current culture's
                    // default DateTime text, which is the date part in cultures that put the date
                    // first.
                    val = result.ToString().Split(' ')[0];
                    text = text.Replace(placeHolderString, val);
                }

                else if (propertyName.Equals("TimeFrom"))
                {
                    // TimeFrom is formatted as 24-hour time, so a quarter past two in the
                    // afternoon becomes "14:15". Any other column name leaves the token in place.
                    val = result.ToString("HH:mm");
                    text = text.Replace(placeHolderString, val);
                }

            }
            return text;
        }
    }
}
