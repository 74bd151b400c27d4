using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A roof or wall cowl package: one device, or an exhaust and an outdoor device combined,
    /// optionally with a roof inlet.
    /// </summary>
    public class AirDevicePackage
    {
        public List<AirDevice> Devices { get; set; }
        public AirDevice ExhaustDevice { get; set; }
        public AirDevice OutdoorDevice { get; set; }
        public RoofInlet Inlet { get; set; }
        public string UserCode { get; set; }
        public string InletUserCode { get; set; }
        public string ExhaustSystemID { get; set; }
        public string OutdoorSystemID { get; set; }

        /// <summary>
        /// Height of the package above the UCS origin, in mm.
        /// </summary>
        public int HeightLevel { get; set; }

        /// <summary>
        /// Exhaust air flow in l/s.
        /// </summary>
        public double ExhaustAirflow { get; set; }

        /// <summary>
        /// Outdoor air flow in l/s.
        /// </summary>
        public double OutdoorAirflow { get; set; }

        public bool IncludesRoofInlet { get; set; }
        public bool IncludesExhaustDevice { get; set; }
        public bool IncludesOutdoorDevice { get; set; }
        public bool CreateInfoText { get; set; }
    }
}
