/*
 * Holds the user interface language plus a flow, pressure and temperature unit for each of three
 * liquid system families (piping, water and sprinkler). The class has only plain settable
 * properties and no logic.
 */
namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// Language and units of the CAD platform, passed to the product views.
    /// </summary>
    public class PlatformSettings
    {
        public Language Language { get; set; }
        /// <summary>
        /// There are three properties per family, one per quantity; nothing here requires them to
        /// be set, so any of them may be null.
        /// </summary>
        public FlowUnit PipingLiquidFlowUnit { get; set; }
        public PressureUnit PipingLiquidPressureUnit { get; set; }
        public TemperatureUnit PipingLiquidTemperatureUnit { get; set; }
        public FlowUnit WaterLiquidFlowUnit { get; set; }
        public PressureUnit WaterLiquidPressureUnit { get; set; }
        public TemperatureUnit WaterLiquidTemperatureUnit { get; set; }
        public FlowUnit SprinklerLiquidFlowUnit { get; set; }
        public PressureUnit SprinklerLiquidPressureUnit { get; set; }
        public TemperatureUnit SprinklerLiquidTemperatureUnit { get; set; }
    }
}
