namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A silencer, found in the product database by its product codes.
    /// </summary>
    public class Silencer : AirDevice
    {
    }
}
