namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// A product code valid in a market area; Area "ALL" is the code for every area.
    /// </summary>
    public class ProductCode
    {
        public string Area { get; set; }
        public string Value { get; set; }
    }
}
