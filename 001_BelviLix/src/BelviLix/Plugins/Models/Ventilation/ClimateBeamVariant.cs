using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A climate beam variant with its cooling and heating systems and powers.
    /// </summary>
    public class ClimateBeamVariant : AirDeviceVariant
    {
        public BelviLixProjectSystem CoolingSystem { get; set; }
        public BelviLixProjectSystem HeatingSystem { get; set; }

        /// <summary>
        /// Cooling power in W.
        /// </summary>
        public double CoolingPower { get; set; }

        /// <summary>
        /// Heating power in W.
        /// </summary>
        public double HeatingPower { get; set; }
    }
}
