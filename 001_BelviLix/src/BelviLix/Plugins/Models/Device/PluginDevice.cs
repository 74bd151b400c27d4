using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelviLix.Plugins.Models.Device
{
    /// <summary>
    /// A device picked from the product selection; platforms derive from it to install it.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class PluginDevice
    {
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ClassName { get; set; }
        [DataMember]
        public string UserCode { get; set; }
        [DataMember]
        public string FamilyKey { get; set; }
        [DataMember]
        public string SystemID { get; set; }

        /// <summary>
        /// File name of the device's QPD database in the application temp folder.
        /// </summary>
        [DataMember]
        public string DatabaseFileName { get; set; }

        [DataMember]
        public PluginDeviceProperties Properties { get; set; } = new PluginDeviceProperties();

        /// <summary>
        /// Settings of the plug-in that inserts the device; not serialized.
        /// </summary>
        public CustomerData CustomerData { get; set; }

        /// <summary>
        /// Types the data contract serializer must know for devices; derived classes add their own.
        /// </summary>
        public static List<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(PluginDevice) };
        }

        /// <summary>
        /// Installs the device on the platform; the platform-neutral device installs nothing and returns false.
        /// </summary>
        public virtual bool Install()
        {
            return false;
        }

        /// <summary>
        /// Name of the platform; empty for the platform-neutral device.
        /// </summary>
        public virtual string GetPlatform()
        {
            return string.Empty;
        }

        /// <summary>
        /// Version of the platform; empty for the platform-neutral device.
        /// </summary>
        public virtual string GetPlatformVersion()
        {
            return string.Empty;
        }
    }
}
