using System;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    /// <summary>
    /// The update offered by the update feed: the &lt;item&gt; that AutoUpdaterCore reads, with the
    /// new version and the installer's download address.
    /// </summary>
    [XmlRoot("item")]
    public class UpdateInfoEventArgs : EventArgs
    {
        [XmlElement("version")]
        public string CurrentVersion { get; set; }

        [XmlElement("url")]
        public string DownloadURL { get; set; }
    }
}
