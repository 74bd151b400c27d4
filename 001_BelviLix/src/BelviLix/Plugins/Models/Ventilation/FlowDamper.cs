namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A flow damper, inserted by its own BelviLix command.
    /// </summary>
    public class FlowDamper : AirDevice
    {
    }
}
