namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// The roof inlet of an air device package.
    /// </summary>
    public class RoofInlet : AirDevice
    {
        /// <summary>
        /// The selected variant of the inlet.
        /// </summary>
        public AirDeviceVariant Variant
        {
            get
            {
                return GetSelectedVariant();
            }
        }
    }
}
