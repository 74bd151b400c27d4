using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Application.Ventilation
{
    /// <summary>
    /// Platform part of the ventilation commands: inserting air devices and reading them and the
    /// ducts back from the drawing.
    /// </summary>
    public abstract class VentilationService
    {
        /// <summary>
        /// Returns the product code of the inserted variant, or null.
        /// </summary>
        public abstract string InsertAirDevice(AirDevice airDevice, bool showInsertView, PlatformSettings settings, object viewConfig);

        public abstract string InsertAirDevicePackage(AirDevicePackage package);

        /// <summary>
        /// Returns the product of the selected part, or null.
        /// </summary>
        public abstract AirDevice GetAirDevice();

        public abstract string InsertSilencer(Silencer silencer);

        public abstract DuctData ReadDuctData(string applicationName);
    }
}
