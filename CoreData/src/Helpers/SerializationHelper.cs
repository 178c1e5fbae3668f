using System.IO;
using System.Xml.Serialization;

namespace Core.Data.Helpers
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Reads the object from its XML form as XmlSerializer writes it.
        /// </summary>
        public static T XmlToObject<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
