namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Size, air flow and sound of the duct or bend a device is connected to.
    /// </summary>
    public class DuctData
    {
        /// <summary>
        /// The DeviceShape of the duct as int.
        /// </summary>
        public int DuctType { get; set; }
        public double Width_mm { get; set; }
        public double Height__mm { get; set; }
        public double Diameter_mm { get; set; }
        public double AirFlow_ls { get; set; }
        public string Sounds_dB { get; set; }
    }
}
