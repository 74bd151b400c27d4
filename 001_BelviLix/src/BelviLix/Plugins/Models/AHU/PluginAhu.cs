using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// An air handling unit with its connections and the input values for its configurator.
    /// </summary>
    [DataContract]
    public class PluginAhu
    {
        [DataMember]
        public List<AhuConnection> Connections { get; set; } = new List<AhuConnection>();

        /// <summary>
        /// Air flows and pressure drops read from the ductwork for the configurator.
        /// </summary>
        public AirSides AirSides { get; private set; }

        public void SetConfiguratorInputValues(AirSides airSides, bool separateInletAndOutlet)
        {
            AirSides = airSides;
        }
    }
}
