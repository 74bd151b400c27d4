namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// Reference working point of a product's pressure drop curve.
    /// </summary>
    public class DpCurve
    {
        /// <summary>
        /// Air flow in l/s.
        /// </summary>
        public double FlowRef { get; set; }

        /// <summary>
        /// Pressure drop in Pa at FlowRef.
        /// </summary>
        public double DpRef { get; set; }
    }
}
