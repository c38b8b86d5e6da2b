/*
 * XML-mapped mandatory flag: the element text holds the boolean, and an attribute holds a minimum
 * version string.
 */
using System.Xml.Serialization;

namespace SELRELIA.CommonViews.Classes
{
    public class Mandatory
    {
        [XmlText]
        public bool Value { get; set; }

        [XmlAttribute("minVersion")]
        public string MinimumVersion { get; set; }
    }
}
