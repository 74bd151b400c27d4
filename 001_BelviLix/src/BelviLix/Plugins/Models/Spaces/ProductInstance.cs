namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// A product placed in a room.
    /// </summary>
    public class ProductInstance
    {
    }
}
