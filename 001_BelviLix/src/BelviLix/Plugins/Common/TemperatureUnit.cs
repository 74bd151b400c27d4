namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// A temperature unit: Value is its short symbol, Name its display label.
    /// </summary>
    public class TemperatureUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
