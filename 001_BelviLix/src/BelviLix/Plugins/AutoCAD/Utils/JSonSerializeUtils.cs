using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    public static class JSonSerializeUtils
    {
        /// <summary>
        /// Reads an object of type T from JSON text (data contract JSON serializer).
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
