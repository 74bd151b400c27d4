using System;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// Writes and reads objects as XML text with XmlSerializer.
    /// </summary>
    public static class XmlSerializeUtils
    {
        public static string SerializeObject<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// extraTypes are the subclasses the text may hold besides T; null when there are none
        /// (then the serializer that .NET caches per type is used).
        /// </summary>
        public static T DeserializeObject<T>(string xml, Type[] extraTypes)
        {
            XmlSerializer serializer = extraTypes == null ? new XmlSerializer(typeof(T)) : new XmlSerializer(typeof(T), extraTypes);
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
