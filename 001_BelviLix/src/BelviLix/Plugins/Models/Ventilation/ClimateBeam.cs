namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A climate beam; its variants are ClimateBeamVariants.
    /// </summary>
    public class ClimateBeam : AirDevice
    {
    }
}
