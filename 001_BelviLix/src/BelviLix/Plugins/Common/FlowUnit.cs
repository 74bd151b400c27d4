namespace BelviLix.Plugins.Common
{
    /// <summary>
    /// A flow unit: Value is its short symbol, Name its display label.
    /// </summary>
    public class FlowUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
