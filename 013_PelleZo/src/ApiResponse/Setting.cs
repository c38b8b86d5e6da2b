/*
 * Stores a clinic setting as a key, a string value and a type tag. On read, GetDynamic turns the
 * string back into an int or bool when the tag says so. On write, SetValue stores the value as
 * text, derives the tag from the value's runtime type and marks the setting modified.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class Setting
    {
        public string IdClinic { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public bool IsNew { get; set; } = false;
        public bool IsModified { get; set; } = false;//wenn der Eintrag erstellt oder in DB vorhanden ist



        /// <summary>
        /// The stored Type tag picks the conversion. Example: "int" with Value "42" gives 42, "int"
        /// with "abc" throws inside the try and gives null, "int" with a null Value gives 0, "bool"
        /// with "True" gives true, and any other tag returns Value as text.
        /// </summary>
        public dynamic GetDynamic(Type type)
        {
            object converted;
            if (Type == "int")
            {
                try
                {
                    converted = Convert.ToInt32(Value);
                }
                catch (Exception)
                {
                    converted = null;
                }
            }
            else if (Type == "bool")
            {
                try
                {
                    converted = Convert.ToBoolean(Value);
                }
                catch (Exception)
                {
                    converted = null;
                }
            }
            else
            {
                return Value.ToString();
            }
            return converted;
        }
        public void SetValue(object value)
        {
            // value must not be null, because calling ToString on null throws before any type
            // check.
            this.Value = value.ToString();
            // Example: an int 5 stores "5" with the tag "int", a string stores the tag "string",
            // and a type outside the System namespace stores its full type name as the tag.
            if (value.GetType().ToString().StartsWith("System."))
            {
                if (value.GetType().ToString() == "System.Int32")
                    this.Type = "int";
                else if (value.GetType().ToString() == "System.String")
                    this.Type = "string";
            }
            else
            {
                this.Type = value.GetType().ToString();
            }
            this.IsModified = true;
        }
    }
}
