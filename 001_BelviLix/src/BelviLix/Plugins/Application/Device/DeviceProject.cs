using System.Collections.Generic;
using BelviLix.Plugins.Models.Device;

namespace BelviLix.Plugins.Application.Device
{
    /// <summary>
    /// The devices of one insert command.
    /// </summary>
    public class DeviceProject
    {
        public List<PluginDevice> Devices { get; } = new List<PluginDevice>();
    }
}
