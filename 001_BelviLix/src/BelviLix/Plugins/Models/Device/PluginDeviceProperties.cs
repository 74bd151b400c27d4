using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Device
{
    /// <summary>
    /// Named values of a device, e.g. "Width_mm" of the duct it is connected to.
    /// </summary>
    public class PluginDeviceProperties : Dictionary<string, object>
    {
        /// <summary>
        /// Sets the value of the named property, adding it when missing.
        /// </summary>
        public void SetPropertyValue<T>(string name, T value)
        {
            this[name] = value;
        }
    }
}
