namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// A pressure unit: Value is its short symbol, Name its display label.
    /// </summary>
    public class PressureUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
