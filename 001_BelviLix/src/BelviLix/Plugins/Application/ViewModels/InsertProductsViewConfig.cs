namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// Options of the insert products view that the ventilation commands pass on; none are set yet.
    /// </summary>
    public class InsertProductsViewConfig
    {
    }
}
