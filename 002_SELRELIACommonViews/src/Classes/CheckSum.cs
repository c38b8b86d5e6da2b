/*
 * XML-mapped checksum: the element text holds the value, and an attribute names the algorithm.
 */
using System.Xml.Serialization;

namespace SELRELIA.CommonViews.Classes
{
    public class CheckSum
    {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("algorithm")]
        public string HashingAlgorithm { get; set; }
    }
}
