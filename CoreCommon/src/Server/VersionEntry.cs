using System;
using System.Xml.Serialization;

namespace Core.Common.Server
{
    /// <summary>
    /// An entry of the update list with a version, written in XML as its text, e.g. "4.8".
    /// </summary>
    public class VersionEntry
    {
        [XmlIgnore]
        public Version Version { get; set; }

        [XmlElement("Version")]
        public string VersionText
        {
            get => Version?.ToString();
            set => Version = string.IsNullOrEmpty(value) ? null : new Version(value);
        }
    }
}
