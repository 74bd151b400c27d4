namespace BelviLix.Plugins.Models.Device
{
    /// <summary>
    /// Shape of the duct a device is connected to; Round is 0 and Rectangular 1, as the BelviLix shape ids.
    /// </summary>
    public enum DeviceShape
    {
        Round = 0,
        Rectangular = 1,
        ElbowRectangular = 2
    }
}
