namespace BelviLix.Plugins.Models.Pump
{
    /// <summary>
    /// Duty point and temperatures read from the pipe a pump is sized for.
    /// </summary>
    public class PumpPipeworkData
    {
        /// <summary>
        /// Flow in l/s.
        /// </summary>
        public double Flow { get; set; }

        /// <summary>
        /// Pressure drop in mbar (sprinkler pipes).
        /// </summary>
        public double PressureDropMbar { get; set; }

        /// <summary>
        /// Pressure drop in Pa.
        /// </summary>
        public double PressureDrop { get; set; }

        /// <summary>
        /// Circulation flow of a hot water pipe in l/s.
        /// </summary>
        public double CirculationFlow { get; set; }

        /// <summary>
        /// Circulation pressure drop of a hot water pipe in Pa.
        /// </summary>
        public double CirculationPressureDrop { get; set; }

        /// <summary>
        /// Supply temperature of the system in C.
        /// </summary>
        public double SupplyTemp { get; set; }

        /// <summary>
        /// Circulation temperature of a hot water system in C.
        /// </summary>
        public double CirculationSupplyTemp { get; set; }

        public MagiDefines.EWA_SystemType PumpSystemType { get; set; }
    }
}
