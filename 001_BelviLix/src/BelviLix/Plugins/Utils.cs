using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins
{
    public partial class Utils
    {
        /// <summary>
        /// Reads a product written by XmlSerializeUtils.SerializeObject: an AirDevice or one of its
        /// subclasses, told apart by the root element. Returns null for empty input or another root.
        /// </summary>
        public static AirDevice DeserializeToProduct(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;

            foreach (Type type in new Type[] { typeof(AirDevice), typeof(ClimateBeam), typeof(FlowDamper), typeof(Silencer) })
            {
                XmlSerializer serializer = new XmlSerializer(type);
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    if (serializer.CanDeserialize(reader))
                        return (AirDevice)serializer.Deserialize(reader);
                }
            }
            return null;
        }
    }
}
